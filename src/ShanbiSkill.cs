/*
 * Passive skill that acts at Gedang, not CalDamage. A physical hit on the owner may be voided by a
 * roll against triggerPer minus penPer, leaving a Desc entry of value 0 with a fixed yellow label
 * instead of the skill name.
 */
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 被动技能 c51 闪避
/// </summary>
class ShanbiSkill : Skill
{
	//每级属性
	private int[] triggerPer = { 7, 14, 21, 28, 35, 42, 49, 56, 63, 70};

	public ShanbiSkill(int level) : base(level)
	{
	}

	public override string Desc()
	{
		return string.Format(desc, triggerPer[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.Gedang)
		{
			// 被物理攻击才会触发
			if (target.canTriggerSkill(owner, false, DamageTarget.Type.Physic) && RandomUtil.Rand(0, 100) < triggerPer[level - 1] - target.penPer)
			{
				target.type = DamageTarget.Type.Desc;
				target.UpdateValue(0);
				target.desc = "<color=yellow>闪避</color>";

				Debug.Log(owner.name + " 施放技能 " + Title());
			}
		}
	}
}
