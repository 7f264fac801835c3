/*
 * Passive skill that, at CalDamage, may void a hit that canTriggerSkill accepts for the owner.
 * Hits with effect Physical roll against triggerPer and hits with effect Shoot roll against
 * shootTriggerPer, each less the hit's penPer. A voided hit becomes a Desc entry with value 0 that
 * shows the skill name in yellow.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 被动技能 妇孔 c52
/// </summary>
class FuKongSkill : Skill
{
	//每级属性
	private int[] triggerPer = { 8, 16, 24, 32, 40, 48, 56, 64, 72, 80};
	/// <summary>
	/// At level 3 a shot is voided on a roll under 18, or under 8 when penPer is 10; hits with any
	/// other effect are never voided.
	/// </summary>
	private int[] shootTriggerPer = { 6, 12, 18, 24, 30, 36, 42, 48, 54, 60};

	public FuKongSkill(int level) : base(level)
	{
	}

	public override string Desc()
	{
		return string.Format(desc, triggerPer[level - 1], shootTriggerPer[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.CalDamage)
		{
			// 被物理攻击才会触发
			if (target.canTriggerSkill(owner, false, DamageTarget.Type.Physic))
			{
				// Melee and ranged hits roll against separate chances, both reduced by
				// penetration.
				if (target.effect == "Physical" && RandomUtil.Rand(0, 100) < triggerPer[level - 1] - target.penPer)
				{
					// Setting the type to Desc and the value to 0 is what turns the damage into a
					// plain label.
					target.type = DamageTarget.Type.Desc;
					target.UpdateValue(0);
					target.desc = "<color=yellow>" + name + "</color>";
				}
				else if (target.effect == "Shoot" && RandomUtil.Rand(0, 100) < shootTriggerPer[level - 1] - target.penPer)
				{
					target.type = DamageTarget.Type.Desc;
					target.UpdateValue(0);
					target.desc = "<color=yellow>" + name + "</color>";
				}
			}
		}
	}
}
