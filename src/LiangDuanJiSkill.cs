/*
 * At the DongCha stage, scales an original hit by a level percent, then queues a second hit with
 * the same type, value and effect on the same target. The second hit is marked as derived, so it
 * is neither scaled again nor copied again.
 */
using System;
using UnityEngine;


/// <summary>
/// 两端击 攻击时将本次伤害调整为N%，并对目标再造成一次同等伤害
/// </summary>
class LiangDuanJiSkill : Skill
{
    int[] perValue = { 55, 60, 65, 70, 75, 80, 85, 90, 95, 100 };

    public LiangDuanJiSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, perValue[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.DongCha)
        {
            if (target.deriveFrom == null)
            {
                if (target.canTriggerSkill(owner, true, DamageTarget.Type.All))
                {
                    // The scaling runs first, so the copy reads the adjusted value and both hits
                    // match.
                    target.UpdateValue(perValue[level - 1]);
                    // The description is left empty, and the effect is copied from the original.
                    battle.GetDamage(owner).AddTarget(target.beCaster, target.type, target.value, "", target.effect).deriveFrom = this;
                    Debug.Log(owner.name + " 施放技能 " + Title());

                }
            }

        }
    }
}
