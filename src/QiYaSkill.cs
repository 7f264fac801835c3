/*
 * Passive skill that, at ACrit or BCrit, updates an attack hit with damagePer only when the
 * target's current Hp is strictly below the caster's. It compares absolute Hp, not percentages, so
 * equal Hp gives no bonus.
 */
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 被动技能 c75 气压
/// </summary>
public class QiYaSkill : Skill
{
	// 每级属性
	private int[] damagePer = new int[] { 110, 120, 130, 140, 150, 160, 170, 180, 190, 200};

	public QiYaSkill(int level) : base(level)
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
			if (target.canTriggerSkill(owner, true, DamageTarget.Type.Attack))
			{
				// 目标生命值低于自己的时候，会对目标增加伤害
				if (target.beCaster.Hp < target.caster.Hp)
				{
					target.UpdateValue(damagePer[level - 1]);
					Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
				}
			}
		}
	}
}
