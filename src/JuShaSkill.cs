/*
 * Passive skill that, at ACrit or BCrit, adds a true-damage hit on the same target, sized as a
 * float percent of that target's max health. The added hit gets deriveFrom set to this skill, and
 * the null deriveFrom check then keeps it from triggering the skill again.
 */
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 被动技能 c70 聚煞
/// </summary>
public class JuShaSkill : Skill
{
	//每级属性
	private float[] damagePer = new float[] { 3.2f, 3.4f, 3.6f, 3.8f, 4, 4.2f, 4.4f, 4.6f, 4.8f, 5};

	public JuShaSkill(int level) : base(level)
	{
	}

	public override string Desc()
	{
		return string.Format(desc, damagePer[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit)
		{
			// 伤害不具有技能衍生性
			if (target.deriveFrom == null && target.canTriggerSkill(owner, true, DamageTarget.Type.Attack))
			{
				// Float percentage; 5000 max health at 3.2% gives 160, truncated by the int cast.
				int value = (int)(target.beCaster.GetTotalHpMax(true) * damagePer[level - 1] / 100);
				// The extra hit keeps the original hit's effect but has an empty name.
				battle.GetDamage(owner).AddTarget(target.beCaster, DamageTarget.Type.Truth, value, "", target.effect, "Attack").deriveFrom = this;

				Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
			}
		}
	}
}
