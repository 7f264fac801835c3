/*
 * Passive that, on Dying when its own owner carries a DyingBuff, deals Magic damage to each enemy
 * from GetCrossEnemys scaled on the owner's max health, then adds a tip entry for the skill.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 被动技能 c61 陷阵
/// </summary>
public class ShijieSkill : Skill
{
	// 每级属性
	private int[] damagePer = new int[] { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50};

	public ShijieSkill(int level) : base(level)
	{
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, damagePer[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		// 濒死触发时候的逻辑
		if (actionTime == ActionTime.Dying)
		{
			// 自身濒死时攻击十字范围内的敌人
			if (owner.GetActiveBuff(typeof(DyingBuff)) != null)
			{
				Debug.Log(owner.name + " 施放技能 " + Title());

				DamageModel dm = battle.GetDamage(owner);
				List<Role> targets = battle.GetCrossEnemys(owner);
				// 造成伤害
				foreach (var role in targets)
				{
					// Max health 3000 at level 2 gives 3000 * 10 / 100 = 300 to each target.
					int value = owner.GetTotalHpMax(true) * damagePer[level - 1] / 100;
					dm.AddTarget(role, DamageTarget.Type.Magic, value, "", "Magic", "");
				}
				// 技能触发
				dm.AddTipTarget(owner, name, "", "");
			}
		}
	}
}
