/*
 * On either crit action time, a hit that passes the physical skill check is rolled against the
 * level's trigger percent. On success the hit is marked as a crit and passed to UpdateValue with
 * the level's damage value.
 */
using UnityEngine;

public class BaojiSkill: Skill
{
    private int[] triggerPer = {10, 20, 30, 40, 50, 60, 70, 80, 90, 100};
    /// <summary>
    /// Every level uses 200, so only the trigger chance grows with level.
    /// </summary>
    private int[] damagePer = {200 , 200, 200, 200, 200, 200, 200, 200, 200, 200};

    public BaojiSkill(int level): base(level) {
    }

    public override string Desc() {
        return string.Format(desc, triggerPer[level - 1], damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit) {
            if (target.canTriggerSkill(owner, roundCheck: true, DamageTarget.Type.Physic) && RandomUtil.Rand(0, 100) < triggerPer[level - 1]) {
                target.isCrit = true;
                target.UpdateValue(damagePer[level - 1]);
                Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
            }
        }
    }
}
