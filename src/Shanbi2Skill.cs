/*
 * Passive skill that, at CalDamage, may void a Ranged hit on the owner by rolling against
 * triggerPer minus the hit's penPer. A voided hit becomes a Desc entry of value 0 that shows the
 * skill name in yellow. When penPer is at or above triggerPer, there is no chance at all.
 */
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 被动技能 c73 潇洒
/// </summary>
class Shanbi2Skill : Skill
{
	//每级属性
	private int[] triggerPer = { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50};

	public Shanbi2Skill(int level) : base(level)
	{
	}

	public override string Desc()
	{
		return string.Format(desc, triggerPer[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.CalDamage)
		{
			// 被远程攻击才会触发
			if (target.canTriggerSkill(owner, false, DamageTarget.Type.Ranged) && RandomUtil.Rand(0, 100) < triggerPer[level - 1] - target.penPer)
			{
				target.type = DamageTarget.Type.Desc;
				target.UpdateValue(0);
				target.desc = "<color=yellow>" + name + "</color>";

				Debug.Log(owner.name + " 施放技能 " + Title());
			}
		}
	}
}
