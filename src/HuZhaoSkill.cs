/*
 * At every round start, with no silence check, shields the owner for a level percent of max HP. It
 * attaches a two-round HudunBuff using AddType.Replace, whereas HudunSkill uses AddType.With.
 */
using System;
using UnityEngine;
/// <summary>
/// 护罩
/// 回合开始时给自己施加自身生命上限N%的护盾值，持续2回合
/// </summary>
class HuZhaoSkill : Skill
{
    int[] values = { 10, 15, 20, 25, 30, 35, 40, 45, 50, 55 };

    public HuZhaoSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, values[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.RoundStart)
        {
            Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
            // Example: max HP 10000 at level 1 gives 1000.
            int value = owner.GetTotalHpMax() * values[level - 1] / 100;
            DamageTarget newTarget = battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Hudun, value, name, "Heal");
            // The buff is built from newTarget.value, the entry's value after AddTarget, not from
            // the local variable.
            newTarget.buff = new HudunBuff(owner, newTarget.value, 2, Buff.AddType.Replace);
        }
    }
}
