/*
 * At each round start, heals a living owner by a level percent of max HP when current HP is below
 * a separate, lower level percent.
 */
using System;
using UnityEngine;

/// <summary>
/// 复苏 自身生命值小于N.M%时恢复自身生命上限的P%
/// </summary>
class FuSuSkill : Skill
{
    /// <summary>
    /// Threshold as a percent of max HP.
    /// </summary>
    int[] minHpValue = { 24, 28, 32, 36, 40, 44, 48, 52, 56, 60 };
    /// <summary>
    /// Heal as a percent of max HP.
    /// </summary>
    int[] hpValue = { 32, 34, 36, 38, 40, 42, 44, 46, 48, 50 };

    public FuSuSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, minHpValue[level - 1], hpValue[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.RoundStart)
        {
            // Logged at every round start, even when no heal is queued.
            Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));

            if (owner.Hp > 0)
            {
                // Example: max HP 10000 at level 1 gives a threshold of 2400 and a heal of 3200.
                // The comparison is strict, so HP of exactly 2400 does not trigger it.
                if (owner.Hp < owner.GetTotalHpMax() * minHpValue[level - 1] / 100)
                {
                    battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Heal, owner.GetTotalHpMax() * hpValue[level - 1] / 100, name, "Heal");
                }
            }
        }
    }
}
