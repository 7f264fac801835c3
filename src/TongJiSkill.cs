/*
 * On a crit action time, raises the hit by the level's percent for each active negative buff on
 * the struck role, with the bonus capped at 100 percent. With no such buffs, the hit is left
 * unchanged.
 */
using System;

public class TongJiSkill : Skill {
    private int[] damagePer = new int[] { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50 };
    public TongJiSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, damagePer[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit) {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Magic)) {
                int debuffCount = 0;
                foreach (var item in target.beCaster.buffs) {
                    if (item.isActive && !item.isPositive) {
                        debuffCount++;
                    }
                }
                if (debuffCount > 0) {
                    // Level 5 gives 25 per debuff, so three debuffs give 75. Five would give 125,
                    // which is clamped to 100, so 200 is passed.
                    int per = Math.Min(damagePer[(level - 1)] * debuffCount, 100);
                    target.UpdateValue(100 + per);
                    UnityEngine.Debug.Log(String.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
                }
            }
        }
    }
}
