/*
 * When the owner casts magic, rolls a level chance and on success queues a tip entry on the owner,
 * marked as derived from this skill.
 */
using System;
using UnityEngine;

/// <summary>
/// 谋略
/// 施法时N%几率触发
/// </summary>
class MouLueSkill : Skill
{
    /// <summary>
    /// Trigger chance in percent, read at index level - 1.
    /// </summary>
    int[] triggerPer = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };

    public MouLueSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, triggerPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.CastMagic)
        {
            if (RandomUtil.Rand(0, 100) < triggerPer[level - 1])
            {

                // This tip entry is the skill's only effect here.
                battle.GetDamage(owner).AddTipTarget(owner, name).deriveFrom = this;
            }
        }
    }
}
