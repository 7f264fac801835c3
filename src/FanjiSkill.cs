/*
 * Counterattack skill. When a living owner that has no active HunmiBuff takes a hit whose effect
 * is "Physical" and passes the FanJi check, it rolls a level chance. On success it queues an
 * attack back on the attacker worth a level percent of total attack, plus a tip entry on the owner
 * that shows the skill name.
 */
using System;
using UnityEngine;


/// <summary>
/// 反击 面对敌将对己方发起的物理攻击时，N.M%的几率反击65.0%的攻击力
/// </summary>
class FanjiSkill : Skill
{
    /// <summary>
    /// Trigger chance in percent, read at index level - 1.
    /// </summary>
    int[] triggerPer = { 28, 36, 44, 52, 60, 68, 76, 84, 92, 100 };
    /// <summary>
    /// Counter damage as a percent of total attack; the last level exceeds 100.
    /// </summary>
    int[] damagePer = { 65, 70, 75, 80, 85, 90, 95, 100, 105, 110 };

    public FanjiSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, triggerPer[level - 1], damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.FanJi)
        {
            if (owner.Hp > 0)
            {
                // 魅惑无效
                if (owner.GetActiveBuff(typeof(HunmiBuff)) == null)
                {
                    if (target.effect == "Physical")
                    {
                        if (target.canTriggerSkill(owner, false, DamageTarget.Type.FanJi))
                        {
                            // At level 1 the skill fires when the roll is below 28.
                            if (RandomUtil.Rand(0, 100) < triggerPer[level - 1])
                            {
                                Debug.Log(owner.name + " 施放技能 " + Title());
                                DamageModel damage = battle.GetDamage(owner);
                                // Example: total attack 1000 at level 1 gives 650.
                                int value = owner.GetTotalAp() * damagePer[level - 1] / 100;
                                // Queued through AddAttackTarget as a regular attack, not as a
                                // typed magic entry.
                                damage.AddAttackTarget(target.caster, value);
                                damage.AddTipTarget(owner, name);


                            }
                        }
                    }
                }
           
            }

        }
    }
}
