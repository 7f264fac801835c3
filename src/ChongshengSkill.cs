/*
 * Each time a dying owner with a DyingBuff and no ChaoDuBuff reaches this check, the skill rolls
 * against a chance that drops by reducePerTime after every success. On success it queues a heal of
 * a share of max HP and sets HP to 1. Init resets the success count.
 */
using UnityEngine;

// 重生
public class ChongshengSkill: Skill
{
    private int[] triggerPer = { 30, 35, 40, 45, 50, 55, 60, 65, 70, 75 };
    private int[] hpPer = { 50, 55, 60, 65, 70, 75, 80, 85, 90, 100 };
    private int reducePerTime = 10; // 每次-10
    private int times;

    public ChongshengSkill(int level): base(level) {
    }

    public override void Init() {
        base.Init();
        times = 0;
    }

    public override string Desc() {
        // The chance shown is the one rolled: level 1 after two revivals gives 30 - 2*10 = 10.
        return string.Format(desc, triggerPer[level - 1] - times * reducePerTime, hpPer[level - 1], reducePerTime);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.Dying) {
            // 重新加血
            if (owner.GetActiveBuff(typeof(DyingBuff)) != null && owner.GetActiveBuff(typeof(ChaoDuBuff)) == null) {
                // The log line runs before the roll, so it also appears when the roll fails.
                Debug.Log(owner.name + " 施放技能 " + Title());
                if (RandomUtil.Rand(0, 100) < triggerPer[level - 1] - times * reducePerTime) { // 触发
                    times++;
                    // 回血
                    battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Heal, owner.GetTotalHpMax() * hpPer[level - 1] / 100, name, action: "Heal").deriveFrom = this;
                    owner.Hp = 1;
                }
            }
        }
    }
}
