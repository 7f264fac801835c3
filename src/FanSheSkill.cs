/*
 * Works in two phases. While damage is calculated, each magic hit on the owner is cut by a level
 * percent, weakened by the attacker's penPer, and the removed amount is banked. At counter time,
 * if the owner is alive and the check passes, the banked total is sent back to the attacker as
 * magic damage and the bank is emptied.
 */
using System;
using UnityEngine;

/// <summary>
/// 反射 受到法术伤害时减免N%并累积，反击时对目标造成累积的法术伤害 计算伤害时执行
/// </summary>
class FanSheSkill : Skill
{
    /// <summary>
    /// Banked damage; it is only cleared after it has been sent back.
    /// </summary>
    int reducedValue;
    int[] damagePer = { 6, 12, 18, 24, 30, 36, 42, 48, 54, 60 };

    public FanSheSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.CalDamage)
        {
            if (target.beCaster == owner)
            {
                if (target.type == DamageTarget.Type.Magic)
                {
                    // Example: a 1000-point hit at level 5 (30) with penPer 20 gives 30 * 80 / 100
                    // = 24, so 240 is banked. The bank reads the value before the next line scales
                    // the hit by 76.
                    reducedValue += target.value * (damagePer[level - 1] * (100 - target.penPer) / 100) / 100;
                    target.UpdateValue(100 - damagePer[level - 1] * (100 - target.penPer) / 100);
                    Debug.Log(owner.name + " 施放技能 " + Title());
                }
            }
        }
        else if (actionTime == ActionTime.FanJi)
        {
            if (owner.Hp > 0 && target.canTriggerSkill(owner, false, DamageTarget.Type.Magic))
            {
                // Nothing is queued when the bank is empty.
                if (reducedValue > 0)
                {
                    Debug.Log(owner.name + " 施放技能 " + Title());
                    battle.GetDamage(owner).AddTarget(target.caster, DamageTarget.Type.Magic, reducedValue, "", "Magic");

                    reducedValue = 0;
                }
            }
        }

    }
}
