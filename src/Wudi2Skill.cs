/*
 * On the Gedang action time, rolls once for a WudiBuff on the owner, attached to a tip entry.
 * hadExecute blocks further rolls until any other action time arrives and resets it, so repeated
 * Gedang calls in a row share one roll.
 */
using System;

public class Wudi2Skill : Skill {
    private bool hadExecute;
    int[] triggerPer = new int[] { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50 };

    public Wudi2Skill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, triggerPer[(level - 1)]);
    }
    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.Gedang) {
            if (target.canTriggerSkill(owner, false, DamageTarget.Type.Magic)) {
                if (!hadExecute) {
                    hadExecute = true;
                    var rand = RandomUtil.Rand(0, 100);
                    // Level 2 needs a roll below 10.
                    if (rand < this.triggerPer[(level - 1)]) {
                        UnityEngine.Debug.Log(String.Format("{0} 施放技能 {1}", owner.name, Title()));
                        battle.GetDamage(owner).AddTipTarget(owner, name).buff = new WudiBuff(owner);
                    }
                }
            }
        }
        else {
            this.hadExecute = false;
        }
    }
}
