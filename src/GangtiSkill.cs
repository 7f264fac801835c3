/*
 * At the Gedang stage, scales every hit on the owner that passes the Gedang check through
 * UpdateValue with 100 minus a level percent.
 */
using System;
using UnityEngine;


/// <summary>
/// 钢体  受到的伤害降低N%
/// </summary>
class GangtiSkill : Skill
{
    int[] value = { 6, 12, 18, 24, 30, 36, 42, 48, 54, 60 };

    public GangtiSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, value[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.Gedang)
        {
            if (target.canTriggerSkill(owner, false, DamageTarget.Type.Gedang))
            {
                // Passes 82 at level 3. Unlike MoKangSkill and GedangSkill, this does not read
                // penPer.
                target.UpdateValue(100 - value[level - 1]);
                Debug.Log(owner.name + " 施放技能 " + Title());
            }
        }
    }
}
