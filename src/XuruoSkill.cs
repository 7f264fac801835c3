/*
 * On Xuruo, puts a one-round PiBeiBuff on the struck role through a tip entry in that role's own
 * damage record.
 */
using System;

public class XuruoSkill : Skill {
    private int[] damagePer = new int[] { 6, 12, 18, 24, 30, 36, 42, 48, 54, 60 };
    public XuruoSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(this.desc, this.damagePer[(this.level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.Xuruo) {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Magic)) {
                // The buff receives 100 minus the level's percent, so level 3 passes 82 and level
                // 10 passes 40.
                battle.GetDamage(target.beCaster).AddTipTarget(target.beCaster, "疲惫").buff = new PiBeiBuff(target.beCaster, 100 - this.damagePer[(level - 1)], 1);
                UnityEngine.Debug.Log(String.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
            }
        }
    }
}
