/*
 * During crit checks on the owner's magic hits, sets the hit's penPer to the level value. In this
 * code, the magic reductions in MoKangSkill and FanSheSkill shrink by (100 - penPer) / 100, so a
 * higher penPer weakens them.
 */
using System;
using UnityEngine;


/// <summary>
///  法穿 自己造成的法术暴击伤害额外降低目标28.0%的防御力
/// </summary>
public class FaChuanSkill : Skill
{
    int[] penPer = { 28, 36, 44, 52, 60, 68, 76, 84, 92, 100 };

    public FaChuanSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, penPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if(actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit)
        {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Magic))
            {
                // This assigns rather than adds, so it overwrites any earlier penPer on the hit.
                // At level 10 the value is 100, which turns MoKangSkill's reduction into 100 - 0.
                target.penPer = penPer[level - 1];
                Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name , target.beCaster.name, Title()));
            }
        }
    }
}
