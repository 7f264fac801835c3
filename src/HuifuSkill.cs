/*
 * At every round start, with no silence check, heals the owner by a flat level amount plus a level
 * percent of max HP.
 */
using System;
using UnityEngine;

/// <summary>
/// 回复 回合开始时自己恢复N点加生命上限P%的生命值
/// </summary>
class HuifuSkill : Skill
{
    /// <summary>
    /// Flat heal amount by level.
    /// </summary>
    int[] value = { 50, 100, 150, 200, 250, 300, 350, 400, 450, 500 };
    /// <summary>
    /// Percent of max HP added on top of the flat amount.
    /// </summary>
    int[] perValue = { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50 };

    public HuifuSkill(int level) : base(level)
    {
    }

    public override string Desc()
    {
        return string.Format(desc, value[level - 1], perValue[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.RoundStart)
        {
            Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
            // Example: level 2 with max HP 8000 gives 100 + 800 = 900.
            battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Heal, value[level - 1] + owner.GetTotalHpMax() * perValue[level - 1] / 100, "", "Heal");
        }
    }
}
