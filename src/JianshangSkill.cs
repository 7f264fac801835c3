/*
 * During damage calculation, when the hit passes a physical trigger check, curses that hit's
 * caster through the caster's own damage model; the curse value drops by 8 per level, down to 20
 * at level 10.
 */
using UnityEngine;

public class JianshangSkill : Skill {
    int[] damagePer = new int[]{
        8, 16, 24, 32, 40, 48, 56, 64, 72, 80
    };
    public JianshangSkill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (
            actionTime == ActionTime.CalDamage &&
            target.canTriggerSkill(owner, false, DamageTarget.Type.Physic)
        ) {
            // Puts a curse on the attacker. The value passed is 100 minus the level percent, e.g.
            // 92 at level 1.
            battle.GetDamage(target.caster).AddTipTarget(target.caster, name).buff = new ZuzhouBuff(target.caster, 100 - damagePer[level - 1]);
            Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", owner.name, target.caster.name, Title()));
        }
    }
}
