/*
 * At the Gedang stage, reduces magic hits on the owner by a level percent, which the attacker's
 * penPer weakens.
 */
using System;
using UnityEngine;


/// <summary>
/// 抗魔, 受到法术伤害降低
/// </summary>
class MoKangSkill : Skill
{
    int[] value = { 8, 16, 24, 32, 40, 48, 56, 64, 72, 80 };

    public MoKangSkill(int level) : base(level)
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
            if (target.canTriggerSkill(owner, false, DamageTarget.Type.Magic))
            {
                // Example at level 5 (40): penPer 0 passes 60, penPer 50 passes 80, and penPer 100
                // passes 100.
                target.UpdateValue(100 - value[level - 1] * (100 - target.penPer) / 100);
                Debug.Log(owner.name + " 施放技能 " + Title());
            }
        }
    }
}
