/*
 * During crit checks on the owner's magic hits, raises the hit through UpdateValue, passing 100
 * plus a level percent.
 */
using System;
using UnityEngine;


/// <summary>
///  法强 自己造成的法术暴击伤害提高N%
/// </summary>
public class FaQiangSkill : Skill
{
    /// <summary>
    /// Bonus percent, read at index level - 1.
    /// </summary>
    int[] damagePer = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };

    public FaQiangSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit)
        {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Magic))
            {
                // Passes 110 at level 1 and 200 at level 10.
                target.UpdateValue(100 + damagePer[level - 1]);
                Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
            }
        }
    }
}
