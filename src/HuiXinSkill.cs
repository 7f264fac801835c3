/*
 * During crit checks on the owner's original hits, rolls a level chance. On success it switches
 * the hit to true damage and passes 150 to UpdateValue.
 */
using System;
using UnityEngine;
/// <summary>
/// 会心
/// 暴击时N%几率将本次伤害转为真实伤害，伤害为原来的150.0%
/// </summary>
public class HuiXinSkill : Skill
{
    /// <summary>
    /// Trigger chance in percent, read at index level - 1.
    /// </summary>
    int[] triggerPer = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
    /// <summary>
    /// The same at every level, so only the trigger chance grows with level.
    /// </summary>
    int[] damagePer = { 150, 150, 150, 150, 150, 150, 150, 150, 150, 150 };

    public HuiXinSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, triggerPer[level - 1], damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit)
        {
            // deriveFrom == null excludes extra hits queued by other skills.
            if (target.deriveFrom == null && target.canTriggerSkill(owner, true, DamageTarget.Type.All))
            {
                // At level 4 the skill fires when the roll is below 40.
                if (RandomUtil.Rand(0, 100) < triggerPer[level - 1])
                {
                    // The type is changed before the value, and both edits land on the same entry.
                    target.type = DamageTarget.Type.Truth;
                    target.UpdateValue(damagePer[level - 1]);
                    Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name , target.beCaster.name, Title()));
                }
            }

        }
    }

}
