/*
 * At the Xuruo stage, the owner's physical hits roll a level chance to apply HunmiBuff to the
 * target, attached to a tip entry. Fanji, FenShen, Fuhuo, Guwu and Hudun skip their effects for a
 * role under this buff.
 */
using System;
using UnityEngine;

/// <summary>
/// 魅惑
/// 物理攻击时N%的几率对目标附加魅惑
/// </summary>
public class HunmiSkill : Skill
{
    /// <summary>
    /// Trigger chance in percent, read at index level - 1.
    /// </summary>
    int[] triggerPer = { 4, 8, 12, 16, 20, 24, 28, 32, 36, 40 };

    public HunmiSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, triggerPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.Xuruo)
        {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Physic))
            {
                // At level 1 the skill fires when the roll is below 4.
                if (RandomUtil.Rand(0, 100) < triggerPer[level - 1])
                {
                    // The buff's second argument is 1.
                    battle.GetDamage(owner).AddTipTarget(target.beCaster, name).buff = new HunmiBuff(target.beCaster, 1);
                    Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name , target.beCaster.name, Title()));
                }
            }

        }
    }
}
