/*
 * At the DongCha stage, for an original hit the owner lands, queues an extra magic hit on the same
 * target worth a level percent of that hit. The extra hit is marked as derived, so it fails this
 * skill's own null check and cannot chain.
 */
using System;
using UnityEngine;

/// <summary>
/// 洞察 攻击时对目标追加本次伤害N%的法术伤害
/// </summary>
class DongChaSkill : Skill
{
    int[] perValue = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };

    public DongChaSkill(int level) : base(level)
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
                    // Example: a 600-point hit at level 2 (20) adds 120, using integer division.
                    int value = target.value * perValue[level - 1] / 100;
                    battle.GetDamage(owner).AddTarget(target.beCaster, DamageTarget.Type.Magic, value, name, "Magic").deriveFrom = this;

                    Debug.Log(owner.name + " 施放技能 " + Title());
                }
            }

        }
    }
}
