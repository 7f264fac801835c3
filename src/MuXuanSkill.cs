/*
 * Passive skill that, at CalDamage, rolls against triggerPer when canTriggerSkill accepts the
 * owner for a Shoot hit. On success the tip goes into the attacker's own damage model and carries
 * a HunmiBuff on the attacker. Unlike the dodge skills, the roll is not reduced by penPer.
 */
using UnityEngine;

public class MuXuanSkill : Skill {
    int[] triggerPer = new int[]{
        7, 14, 21, 28, 35, 42, 49, 56, 63, 70
    };
    public MuXuanSkill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, triggerPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (
            actionTime == ActionTime.CalDamage &&
            target.canTriggerSkill(owner, false, DamageTarget.Type.Shoot) &&
            RandomUtil.Rand(0, 100) < triggerPer[level - 1]
        ) {
            // The attacker is stunned for one round.
            battle.GetDamage(target.caster).AddTipTarget(target.caster, name).buff = new HunmiBuff(target.caster, 1);
            Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", owner.name, target.caster.name, Title()));
        }
    }
}
