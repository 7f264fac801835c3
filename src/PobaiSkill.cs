using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 被动技能 c69 破摆
/// </summary>
public class PobaiSkill : Skill
{
	// 每级属性
	private int[] damagePer = new int[] { 9, 10, 11, 12, 13, 14, 15, 16, 17, 18};

	public PobaiSkill(int level) : base(level)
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
				// Bonus grows with current health, the mirror of PoMieSkill's missing-health bonus.
				target.value += target.beCaster.Hp * damagePer[level - 1]/100;

				Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
			}
		}
	}
}
