/*
 * At RoundStart or MouLue, if the owner has neither ChenMoBuff nor HunmiBuff, shields the allies
 * with the lowest HP ratio as returned by GetMinPerHpFriends. Each shield is a level percent of
 * the owner's total attack and carries a two-round HudunBuff using AddType.With. TryMouLue runs
 * afterwards.
 */
using System;
using UnityEngine;


/// <summary>
/// 护盾
/// 给己方生命比例最低的N个单位施盾，盾值为使用者攻击的N%，持续2回合
/// </summary>
class HudunSkill : Skill
{
    /// <summary>
    /// Count of allies to shield; it is 1 at every level.
    /// </summary>
    int[] nums = { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
    /// <summary>
    /// Shield as a percent of the caster's total attack.
    /// </summary>
    int[] values = { 40, 45, 50, 55, 60, 65, 70, 75, 80, 85 };

    public HudunSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, nums[level - 1], values[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.RoundStart || actionTime == ActionTime.MouLue)
        {
            // 未被陈默、魅惑
            if (owner.GetActiveBuff(typeof(ChenMoBuff)) == null && owner.GetActiveBuff(typeof(HunmiBuff)) == null)
            {
                Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
                var damage = battle.GetDamage(owner);
                foreach (var role in battle.GetMinPerHpFriends(owner, nums[level - 1]))
                {
                    // Example: total attack 1000 at level 1 gives 400 per shield.
                    var t = damage.AddTarget(role, DamageTarget.Type.Hudun, owner.GetTotalAp() * values[level - 1] / 100, name, "Heal");
                    // The buff reads t.value, the queued entry's value.
                    t.buff = new HudunBuff(role, t.value, 2, Buff.AddType.With);
                }

                TryMouLue(actionTime, owner, battle, target, null);
            }

        }

    }
}
