/*
 * At the DongCha stage, rolls a level chance for each original hit and queues an exact duplicate
 * on the same target, copying type, value, desc and effect. The duplicate is marked as derived.
 */
using System;
using UnityEngine;

/// <summary>
/// 诉疾 攻击时N%几率对目标追加一次同等伤害
/// </summary>
class SuJiSkill : Skill
{
    /// <summary>
    /// Trigger chance in percent, read at index level - 1.
    /// </summary>
    int[] triggerPer = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };

    public SuJiSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, triggerPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.DongCha)
        {
            if (target.deriveFrom == null)
            {
                if (target.canTriggerSkill(owner, true, DamageTarget.Type.All))
                {
                    if (RandomUtil.Rand(0, 100) < triggerPer[level - 1])
                    {
                        // deriveFrom = this makes the duplicate fail the null check above, so it
                        // cannot spawn a further copy.
                        battle.GetDamage(owner).AddTarget(target.beCaster, target.type, target.value, target.desc, target.effect).deriveFrom = this;
                        Debug.Log(owner.name + " 施放技能 " + Title());
                    }

                }
            }

        }
    }
}
