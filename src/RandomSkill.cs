/*
 * Wrapper that draws a group skill from DataManager for its level when built and forwards Init,
 * SetLevel, Desc and Action to it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 技能c55 流连 人 c59 无双 天 c78 霸业 地
/// 随机技能
/// </summary>
public class RandomSkill : Skill
{
	/// <summary>
	/// Left out of JSON, so the drawn skill is not stored with this one.
	/// </summary>
	[JsonIgnore]
	public Skill targetSkill = null;
	public RandomSkill(int level) : base(level)
	{
		this.targetSkill = DataManager.Shared.RandomGroupSkill(level);
	}

	public override void Init()
	{
		if (targetSkill != null)
		{
			targetSkill.Init();
		}
	}

	public override void SetLevel(int level)
	{
		base.SetLevel(level);
		targetSkill.SetLevel(level);
	}

	// 技能描述
	public override string Desc()
	{
		return targetSkill.Desc() ?? "";
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		targetSkill.Action(actionTime, owner, battle, target);
	}
}
