/*
 * At target selection, with no chance roll, replaces the owner's queued targets with the enemies
 * that GetRandomEnemys returns for a count of 3. Each is hit for a level percent of the owner's
 * total attack.
 */
using System;
using UnityEngine;

/// <summary>
/// 多重 攻击时随机攻击敌方3将，伤害为攻击力的N%
/// </summary>
public class DuochongSkill : Skill
{
    int[] damagePer = { 45, 50, 55, 60, 65, 70, 75, 80, 85, 90 };

    public DuochongSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.SetTarget)
        {
            // Discards the targets already queued, so only the random picks receive the attack.
            battle.GetDamage(owner).targets.Clear();
            foreach (var e in battle.GetRandomEnemys(owner, 3))
            {
                // Example: total attack 1000 at level 1 gives 450.
                int value = owner.GetTotalAp() * damagePer[level - 1] / 100;
                battle.GetDamage(owner).AddAttackTarget(e, value);
            }
        }
    }
}
