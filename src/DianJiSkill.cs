/*
 * Uses a three-attack counter: AttackCount advances it and RoundEnd clears it after a third
 * attack. During a crit check on the third attack, it queues magic hits on up to four random
 * enemies. Each hit is a level percent of the owner's total attack and is marked as derived from
 * this skill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 电击第3轮攻击时先对目标发起攻击再对敌方随机4将造成自身攻击25%的法术伤害
/// </summary>
public class DianJiSkill : Skill
{
    int startAttack;
    int attackTime;
    /// <summary>
    /// Percent of total attack, read at index level - 1.
    /// </summary>
    int[] damagePer = { 25, 30, 35, 40, 45, 50, 55, 60, 65, 70 };
    int countAttack = 3;

    public DianJiSkill(int level) : base(level)
    {
    }

    public override void Init()
    {
        attackTime = startAttack;
    }

    public override string Desc()
    {
        return string.Format(desc, attackTime, countAttack, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.AttackCount)
        {
            // The counter wraps from 3 to 0 before the increment, so it equals countAttack on
            // every third attack.
            if (attackTime == countAttack)
            {
                attackTime = 0;
            }
            attackTime++;
        }
        else if (actionTime == ActionTime.RoundEnd)
        {
            // Clears a finished cycle at round end, so the next attack counts as 1.
            if (attackTime == countAttack)
            {
                attackTime = 0;
            }
        }
        else if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit)
        {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.All))
            {
                if (attackTime == countAttack)
                {
                    // The reset happens on firing, so a second crit check during the same third
                    // attack finds the counter at 0 and does not fire again.
                    attackTime = 0;
                    List<Role> roles = battle.GetRandomEnemys(owner, 4);
                    foreach (var e in roles)
                    {
                        // Example: total attack 800 at level 1 gives 800 * 25 / 100 = 200, using
                        // integer division.
                        int value = owner.GetTotalAp() * damagePer[level - 1] / 100;
                        // deriveFrom = this makes the skills that require deriveFrom == null
                        // ignore these extra hits.
                        battle.GetDamage(owner).AddTarget(e, DamageTarget.Type.Magic, value, name, "Magic").deriveFrom = this;
                    }
                    Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
                }
            }
        }
    }

}
