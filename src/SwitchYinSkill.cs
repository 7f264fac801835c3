/*
 * On CalDamage, cuts a qualifying magic hit by the level's percent. The amount cut moves into a
 * two-round LiuXueBuff on the struck role, attached to a tip entry on the owner.
 */
using System;

class SwitchYinSkill : Skill {
    int[] perValue = new int[] { 8, 16, 24, 32, 40, 48, 56, 64, 72, 80 };
    public SwitchYinSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, perValue[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.CalDamage) {
            if (target.canTriggerSkill(owner, false, DamageTarget.Type.Magic)) {
                var dt = battle.GetDamage(owner).AddTipTarget(owner, name);
                // Computed before UpdateValue reduces the hit; a 500 hit at level 5 gives
                // 500*40/100/2 = 100 per round, and UpdateValue receives 60.
                dt.buff = new LiuXueBuff("流血", target.beCaster, target.value * perValue[(level - 1)] / 100 / 2, 0, 2);
                target.UpdateValue(100 - perValue[(level - 1)]);
                UnityEngine.Debug.Log(owner.name + " 施放技能 " + Title());
            }
        }
    }
}
