/*
 * Uses the same one-roll guard as Wudi2Skill, but on crit action times and with a larger chance
 * table. The first ACrit or BCrit call sets hadExecute and any non-crit action time clears it, so
 * back-to-back crit calls share a single roll for the WudiBuff.
 */
using System;

public class WudiSkill : Skill {
    private int[] triggerPer = new int[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
    private bool hadExecute;
    public WudiSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, triggerPer[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit) {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Magic)) {
                if (!hadExecute) {
                    hadExecute = true;
                    var rand = RandomUtil.Rand(0, 100);
                    // Level 4 succeeds on rolls below 40.
                    if (rand < triggerPer[(level - 1)]) {
                        UnityEngine.Debug.Log(String.Format("{0} 施放技能 {1}", owner.name, Title()));
                        battle.GetDamage(owner).AddTipTarget(owner, name).buff = new WudiBuff(owner);
                    }
                }
            }
        } else {
            this.hadExecute = false;
        }
    }
}
