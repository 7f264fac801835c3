/*
 * When the Xuruo action time passes the weak skill check and the level's roll, puts a ChenMoBuff
 * on the defender through a tip entry on the owner's damage model.
 */
using UnityEngine;


public class ChenMoSkill: Skill
{
    private int[] triggerPer = { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50 };

    public ChenMoSkill(int level): base(level) {
    }

    public override string Desc() {
        return string.Format(desc, triggerPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.Xuruo && target.canTriggerSkill(owner, roundCheck: true, DamageTarget.Type.Weak) && RandomUtil.Rand(0, 100) < triggerPer[level - 1]) {
            // The buff goes on beCaster, not on the owner.
            battle.GetDamage(owner).AddTipTarget(target.beCaster, name).buff = new ChenMoBuff(target.beCaster);
            Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
        }
    }
}
