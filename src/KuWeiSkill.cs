/*
 * Skill that acts at each RoundStart, with no Mp or buff check. It queues DOT on every enemy equal
 * to perValues percent of that enemy's max HP. It heals every friend by the same percent of that
 * friend's own max HP. Then it adds one tip entry for the owner.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 怒技技能 c67 枯危
/// </summary>
public class KuWeiSkill : NuJiSkill
{
	// 每级属性
	private float[] perValues = new float[] { 5f, 5.5f, 6f, 6.5f, 7f, 7.5f, 8f, 8.5f, 9f, 9.5f};

	public KuWeiSkill(int level) : base(level)
	{
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, perValues[level - 1]);
	}

	/// <summary>
	/// 每轮开始触发
	/// </summary>
	/// <param name="actionTime"></param>
	/// <param name="owner"></param>
	/// <param name="battle"></param>
	/// <param name="target"></param>
	public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.RoundStart)
		{
			DamageModel damage = battle.GetDamage(owner);
			foreach (var role in battle.GetAllEnemys(owner))
			{
				// The percent is a float: level 2 on 1000 max HP gives (int)(1000 * 5.5 / 100) =
				// 55, and the cast truncates any fraction.
				int value = (int)(role.GetTotalHpMax(true) * perValues[level - 1]/100);
				DamageTarget drain = damage.AddTarget(role, DamageTarget.Type.DOT, value, "", "LiuXue", "Attack");
				// deriveFrom marks these entries as produced by this skill.
				drain.deriveFrom = this;
			}
			foreach (var role in battle.GetAllFriends(owner))
			{
				int value = (int)(role.GetTotalHpMax(true) * perValues[level - 1]/100);
				DamageTarget heal = damage.AddTarget(role, DamageTarget.Type.Heal, value, "", "Heal", "Attack");
				heal.deriveFrom = this;
			}
			damage.AddTipTarget(owner, name, "", "");
		}
	}
}
