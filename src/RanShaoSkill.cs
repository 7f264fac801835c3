/*
 * Passive that, on Xixue for an entry passing canTriggerSkill for Attack, puts a LiuXueBuff on the
 * hit role through a tip entry in that role's damage model.
 */
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 被动技能 c76 燃烧
/// </summary>
class RanShaoSkill : Skill
{
	//每级属性
	private int[] perValue = { 5, 6, 7, 8, 9, 10, 11, 12, 13, 14};

	// 持续回合数
	private int countRound = 2;

	public RanShaoSkill(int level) : base(level)
	{
	}

	public override string Desc()
	{
		return string.Format(desc, perValue[level - 1], countRound);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.Xixue)
		{
			// 受到物理攻击才会产生效果
			if (target.canTriggerSkill(owner, true, DamageTarget.Type.Attack))
			{
				// The per-round figure uses integer division, so level 1 passes 5 / 2 = 2 and the
				// remainder is dropped.
				battle.GetDamage(target.beCaster).AddTipTarget(target.beCaster, name, "", "").buff = new LiuXueBuff(name, target.beCaster, 0, perValue[level - 1] / countRound, countRound);

				Debug.Log(owner.name + " 施放技能 " + Title());
			}
		}
	}
}
