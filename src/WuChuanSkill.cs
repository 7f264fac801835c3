/*
 * During crit checks on the owner's physical hits, sets the hit's penPer to a level value.
 * GedangSkill scales its block by (100 - penPer) / 100, so a higher penPer shrinks that block.
 */
using System;
using UnityEngine;


/// <summary>
///  无穿 自己造成的暴击伤害额外降低目标10.0%的防御力
/// </summary>
public class WuChuanSkill : Skill
{
    int[] penPer = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };

    public WuChuanSkill(int level) : base(level)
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
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Physic))
            {
                // This overwrites penPer rather than adding to it. At level 10 the value 100 makes
                // GedangSkill's block zero.
                target.penPer = penPer[level - 1];
                Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name , target.beCaster.name, Title()));
            }
        }
    }
}
