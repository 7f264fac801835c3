/*
 * At the DongCha stage, adds a follow-up hit of the opposite kind to an original hit: magic after
 * physical, physical after magic. The follow-up is worth a level percent of the hit and is marked
 * as derived.
 */
using System;
using UnityEngine;

/// <summary>
/// 太极  造成物理伤害时追加N%的法术伤害，造成法术伤害时追加N%的物理伤害
/// </summary>
class TaiJiSkill : Skill
{
    int[] perValue = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };

    public TaiJiSkill(int level) : base(level)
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
                // Physical is checked first, and the else keeps it to at most one follow-up per
                // hit.
                if (target.canTriggerSkill(owner, true, DamageTarget.Type.Physic))
                {
                    // Example: a 500-point hit at level 3 adds 150.
                    int value = target.value * perValue[level - 1] / 100;
                    // The effect string is copied from the original, so a magic follow-up to a
                    // physical hit still carries effect "Physical", which FanZhenSkill and
                    // FanjiSkill check.
                    battle.GetDamage(owner).AddTarget(target.beCaster, DamageTarget.Type.Magic, value, "", target.effect).deriveFrom = this;
                }
                else if (target.canTriggerSkill(owner, true, DamageTarget.Type.Magic))
                {
                    int value = target.value * perValue[level - 1] / 100;
                    battle.GetDamage(owner).AddTarget(target.beCaster, DamageTarget.Type.Physic, value, "", target.effect).deriveFrom = this;
                }
            }

        }
    }
}
