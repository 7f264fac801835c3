/*
 * At RoundStart or MouLue, if the owner has neither ChenMoBuff nor HunmiBuff, gives one random
 * ally an attack GuwuBuff worth a level percent. If no ally is returned, the owner gets it
 * instead. The buff travels on a zero-value Desc entry, and TryMouLue runs afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 鼓舞 回合开始时随机提升1名己方武将攻击力N%，无可选武将时提升自己
/// </summary>
class GuwuSkill : Skill
{
    /// <summary>
    /// Attack bonus percent, read at index level - 1.
    /// </summary>
    int[] perValue = { 7, 14, 21, 28, 35, 42, 49, 56, 63, 70 };

    public GuwuSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, perValue[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.RoundStart || actionTime == ActionTime.MouLue)
        {
            // 未被陈默、魅惑
            if (owner.GetActiveBuff(typeof(ChenMoBuff)) == null && owner.GetActiveBuff(typeof(HunmiBuff)) == null)
            {
                Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
                DamageModel damage = battle.GetDamage(owner);
                List<Role> roles = battle.GetRandomFriends(owner, 1);
                // 如果没有己方存活的将领则将技能指向自己
                if (roles.Count == 0) roles.Add(owner);
                foreach (var n in roles)
                {
                    // The buff is attached to the queued entry. At level 2 it carries 14.
                    damage.AddTarget(n, DamageTarget.Type.Desc, 0, name, "Heal").buff = new GuwuBuff(n, 0, perValue[level - 1]);
                }

                TryMouLue(actionTime, owner, battle, target, null);
            }
        }
    }
}
