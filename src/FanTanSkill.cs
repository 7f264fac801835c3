/*
 * When the owner, still alive at counter time, passes the FanJi trigger check, sends a level
 * percent of the incoming hit back to the attacker as magic damage. That return hit is marked as
 * derived from this skill.
 */
using System;
using UnityEngine;

/// <summary>
/// 反弹  受到伤害时将其N%以法术伤害反弹给攻击方
/// </summary>
class FanTanSkill : Skill
{
    /// <summary>
    /// Stored as float, so the product below is computed in float.
    /// </summary>
    float[] perValue = { 25, 30, 35, 40, 45, 50, 55, 60, 65, 70 };

    public FanTanSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, perValue[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.FanJi)
        {
            if (owner.Hp > 0)
            {
                if (target.canTriggerSkill(owner, false, DamageTarget.Type.FanJi))
                {
                    Debug.Log(owner.name + " 施放技能 " + Title());
                    // Example: a 1000-point hit at level 1 returns 1000 * 25 / 100 = 250,
                    // truncated to int.
                    battle.GetDamage(owner).AddTarget(target.caster, DamageTarget.Type.Magic, (int)(target.value * perValue[level - 1] / 100), name, "Magic").deriveFrom = this;
                }
            }

        }
    }
}
