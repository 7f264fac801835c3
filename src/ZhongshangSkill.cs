/*
 * On Xuruo, puts a ZhongshangBuff on a role struck by a qualifying physical hit. The buff carries
 * the level's heal percent negated and the level's damage percent; level 3 passes -50 and 15.
 */
using System;

public class ZhongshangSkill : Skill {
    private int[] healPer = new int[] { 40, 45, 50, 55, 60, 65, 70, 75, 80, 85 };
    private int[] damagePer = new int[] { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50 };
    public ZhongshangSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, healPer[(level - 1)], damagePer[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.Xuruo) {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Physic)) {
                UnityEngine.Debug.Log(String.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
                // Assigned straight to target.buff, which replaces any buff already set on this
                // target.
                target.buff = new ZhongshangBuff(target.beCaster, -healPer[(level - 1)], damagePer[(level - 1)]);
            }
        }
    }
}
