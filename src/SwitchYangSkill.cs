/*
 * On CalDamage, cuts a qualifying magic hit by the level's percent. The struck role gets a
 * two-round HuiFuBuff worth the amount that was cut, attached to a tip entry on the owner.
 */
using System;

class SwitchYangSkill : Skill {
    int[] perValue = new int[] { 4, 8, 12, 16, 20, 24, 28, 32, 36, 40 };
    public SwitchYangSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, perValue[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.CalDamage) {
            if (target.canTriggerSkill(owner, false, DamageTarget.Type.Magic)) {
                var dt = battle.GetDamage(owner).AddTipTarget(owner, name);
                // Uses the value before the cut: a 500 hit at level 5 gives 500*20/100/2 = 50 per
                // round, and UpdateValue then receives 80.
                dt.buff = new HuiFuBuff(target.beCaster, target.value * perValue[(level - 1)] / 100 / 2, 0, 2);
                target.UpdateValue(100 - perValue[(level - 1)]);
                UnityEngine.Debug.Log(owner.name + " 施放技能 " + Title());
            }
        }
    }
}
