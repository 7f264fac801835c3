/*
 * At target selection, a roll against the level's percent decides whether the normal targets are
 * replaced by the lowest-HP enemies, each hit at 180 percent of attack power.
 */
using UnityEngine;

public class BeiCiSkill: Skill
{
    private int[] triggerPer = {10, 20, 30, 40, 50, 60, 70, 80, 90, 100};
    private int[] damagePer = {180, 180, 180, 180, 180, 180, 180, 180, 180, 180};

    public BeiCiSkill(int level): base(level) {
    }

    public override string Desc() {
        return string.Format(desc, triggerPer[level - 1], damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.SetTarget) {
            if (RandomUtil.Rand(0, 100) < triggerPer[level - 1]) {
                // Targets are cleared only when the roll passes; on a miss the existing targets
                // stay as they are.
                battle.GetDamage(owner).targets.Clear();
                foreach (Role enemy in battle.GetMinHpEnemys(owner)) {
                    int value = owner.GetTotalAp() * damagePer[level - 1] / 100;
                    battle.GetDamage(owner).AddAttackTarget(enemy, value);
                }
            }
        }
    }
}
