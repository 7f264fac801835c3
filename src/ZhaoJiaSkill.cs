/*
 * On Gedang, lowers a qualifying physical hit by a flat amount: the owner's total AP times the
 * level's percent. 300 AP at level 2 removes 72.
 */
using System;

class ZhaoJiaSkill : Skill {
    private int[] perValue = new int[] { 18, 24, 30, 36, 42, 48, 54, 60, 66, 72 };
    public ZhaoJiaSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, perValue[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.Gedang) {
            if (target.canTriggerSkill(owner, false, DamageTarget.Type.Physic)) {
                target.value -= (owner.GetTotalAp() * perValue[(level - 1)] / 100);
                // The clamp keeps a large reduction from making the hit negative.
                if (target.value < 0) {
                    target.value = 0;
                }
                UnityEngine.Debug.Log(owner.name + " 施放技能 " + Title());
            }
        }
    }
}
