/*
 * At the Gedang stage, subtracts a flat block from physical hits on the owner. The block is a
 * level percent of the owner's max HP, shrunk by the attacker's penPer, and the result is floored
 * at zero.
 */
using System;
using UnityEngine;
/// <summary>
/// 格挡  受到物理伤害时减免相当于自身生命上限N%的伤害
/// </summary>
class GedangSkill : Skill
{
    int[] perValue = { 6, 8, 10, 12, 14, 16, 18, 20, 22, 24 };

    public GedangSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, perValue[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.Gedang)
        {
            if (target.canTriggerSkill(owner, false, DamageTarget.Type.Physic))
            {
                // Integer steps run left to right. Example: max HP 10000 at level 1 blocks 600
                // when penPer is 0, and 300 when penPer is 50.
                target.value = target.value - owner.GetTotalHpMax() * perValue[level - 1] / 100 * (100 - target.penPer) / 100;
                // Keeps a block larger than the hit from producing negative damage.
                if (target.value < 0) target.value = 0;
                Debug.Log(owner.name + " 施放技能 " + Title());
            }
        }
    }
}
