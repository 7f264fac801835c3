/*
 * Counts the owner's attacks in a cycle of three. During crit checks on the third attack, it turns
 * an original hit, one that no other skill spawned, into true damage and adds a level percent of
 * the target's max HP. AttackCount advances the counter, and RoundEnd clears it once it has
 * reached three.
 */
using System;
using UnityEngine;

/// <summary>
/// 道击 第3轮攻击时将本次伤害转为真实伤害，并追加目标生命上限N%的伤害
/// </summary>
public class DaojiSkill : Skill
{
    int startAttack;
    /// <summary>
    /// Position in the three-attack cycle; Init copies startAttack into it.
    /// </summary>
    int attackTime;
    float[] hpPer = { 9, 10, 11, 12, 13, 14, 15, 16, 17, 18 };
    int countAttack = 3;

    public DaojiSkill(int level) : base (level)
    {
    }

    public override void Init()
    {
        attackTime = startAttack;
    }

    public override string Desc()
    {
        return string.Format(desc, attackTime, countAttack, hpPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.AttackCount)
        {
            // The counter wraps from 3 to 0 before the increment, so it runs 1, 2, 3, 1, and so
            // on, and equals countAttack on every third attack.
            if (attackTime == countAttack)
            {
                attackTime = 0;
            }
            attackTime++;
        }
        else if (actionTime == ActionTime.RoundEnd)
        {
            // After a third attack, the next round starts a fresh cycle: the counter is set to 0
            // here, and the next AttackCount makes it 1.
            if (attackTime == countAttack)
            {
                attackTime = 0;
            }
        }
        else if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit)
        {
            // deriveFrom == null restricts the effect to hits that no other skill created.
            if (target.deriveFrom == null && target.canTriggerSkill(owner, true, DamageTarget.Type.All))
            {
                if (attackTime == countAttack)
                {
                    target.type = DamageTarget.Type.Truth;
                    // Example: target max HP 5000 at level 1 (9) adds 5000 * 9 / 100 = 450,
                    // computed in float and truncated.
                    target.value += (int)(target.beCaster.GetTotalHpMax() * hpPer[level - 1] / 100);
                }
            }
        }
    }

}
