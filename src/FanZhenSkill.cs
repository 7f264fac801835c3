/*
 * When a living owner takes a hit whose effect is "Physical", deals magic damage at counter time
 * to each role that GetNeighborFriends returns for the attacker. Each of those hits is a level
 * percent of the owner's own max HP and is marked as derived.
 */
using System;
using UnityEngine;


/// <summary>
/// 反震 受到物理攻击时对攻击方相邻的将领造成自身生命上限N%的法术伤害
/// </summary>
class FanZhenSkill : Skill
{
    /// <summary>
    /// Steps of half a percent, which is why the array is float.
    /// </summary>
    float[] hpPer = { 5, 5.5f, 6, 6.5f, 7, 7.5f, 8, 8.5f, 9, 9.5f };

    public FanZhenSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, hpPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.FanJi)
        {
            if (owner.Hp > 0 && target.effect == "Physical")
            {
                if (target.canTriggerSkill(owner, false, DamageTarget.Type.FanJi))
                {
                    Debug.Log(owner.name + " 施放技能 " + Title());
                    DamageModel damage = battle.GetDamage(owner);
                    // The neighbours are looked up around the attacker, target.caster, not around
                    // the owner.
                    foreach (var e in battle.GetNeighborFriends(target.caster))
                    {
                        // Example: owner max HP 8000 at level 2 (5.5) gives 440 per neighbour, the
                        // same amount for each.
                        damage.AddTarget(e, DamageTarget.Type.Magic, (int)(owner.GetTotalHpMax() * hpPer[level - 1] / 100), name, "Magic").deriveFrom = this;
                    }
                }
            }
        }
    }
}
