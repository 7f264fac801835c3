/*
 * When a per-level chance roll succeeds at target-selection time, drops the targets already queued
 * for the owner's attack and queues every enemy that GetConeEnemys returns instead. Each of those
 * enemies is hit for the owner's full total attack.
 */
using System;
using UnityEngine;

/// <summary>
/// 寒光 攻击时N%几率对敌方全体发起攻击
/// </summary>
public class ConeSkill : Skill
{
    /// <summary>
    /// Trigger chance in percent, read at index level - 1, so level must be between 1 and 10.
    /// </summary>
    int[] triggerPer = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };

    public ConeSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, triggerPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.SetTarget)
        {
            Debug.Log(owner.name + " 施放技能 " + Title());
            // At level 3 the skill fires when the roll is below 30.
            if (RandomUtil.Rand(0, 100) < triggerPer[level - 1])
            {
                // Clearing first means only the cone enemies receive this attack, not the default
                // target as well.
                battle.GetDamage(owner).targets.Clear();
                foreach (var e in battle.GetConeEnemys(owner))
                {
                    int value = owner.GetTotalAp();
                    battle.GetDamage(owner).AddAttackTarget(e, value);
                }
            }
        }
    }
}
