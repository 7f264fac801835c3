/*
 * On the Xuruo action time, raises a qualifying heal target's value by calling UpdateValue with
 * 100 plus the level's entry.
 */
using System;

class MiaoShouSkill : Skill {
    private int[] healPer = new int[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
    public MiaoShouSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, healPer[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.Xuruo) {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Heal)) {
                // Level 4 passes 140 and level 10 passes 200.
                target.UpdateValue(100 + healPer[(level - 1)]);
                UnityEngine.Debug.Log(String.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
            }
        }
    }
}
