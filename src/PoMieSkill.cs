/*
 * Passive that, on ACrit or BCrit for an entry passing canTriggerSkill for Physic, adds a level
 * percentage of the target's missing health to the hit.
 */
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 被动技能 c69 破灭
/// </summary>
public class PoMieSkill : Skill
{
	// 每级属性
	private int[] damagePer = new int[] { 9, 10, 11, 12, 13, 14, 15, 16, 17, 18};

	public PoMieSkill(int level) : base(level)
	{
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, damagePer[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit)
		{
			if (target.canTriggerSkill(owner, true, DamageTarget.Type.Physic))
			{
				// With max 1000 and Hp 400 at level 1, the bonus is 600 * 9 / 100 = 54.
				target.value += (target.beCaster.GetTotalHpMax(true) - target.beCaster.Hp) * damagePer[level - 1]/100;

				Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
			}
		}
	}
}
