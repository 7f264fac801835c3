/*
 * Passive that, on Dying while its owner lives, scans the opposing side. For each role holding an
 * active DyingBuff it heals the owner by a level percentage of max health and adds a ShiXueBuff,
 * unless the owner's ShiXueBuff already has maxValue layers.
 */
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 被动技能 c55 逝血
/// </summary>
class ShiXueSkill : Skill
{
	//每级属性
	private int[] value = { 15, 17, 18, 20, 21, 23, 24, 26, 28, 30};
	private int[] maxValue = { 5, 5, 5, 5, 5, 5, 5, 5, 5, 5};

	public ShiXueSkill(int level) : base(level)
	{
	}

	public override string Desc()
	{
		return string.Format(desc, value[level - 1], maxValue[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.Dying)
		{
			// 技能发动者还没有死亡的情况下
			if (owner.Hp > 0)
			{
				// 当敌军出现濒死状态时
				foreach (Role role in battle.isFriend(owner) ? battle.enemys : battle.friends)
				{
					if (role != null)
					{
						// 这个说明存在濒死的目标
						if (role.GetActiveBuff(typeof(DyingBuff)) != null)
						{
							Buff buff = owner.GetActiveBuff(typeof(ShiXueBuff));
							// 当没有技能buff或者还没有到达限制的层数时
							if (buff == null || buff.layerNum < maxValue[level - 1])
							{
								// Max health 1000 at level 1 heals 150, and each dying enemy found
								// in one pass adds its own entry.
								battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Heal, owner.GetTotalHpMax() * value[level - 1] / 100, name, "Heal", "").buff = new ShiXueBuff(owner, value[level - 1], value[level - 1]);

								Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
							}
						}
					}
				}
			}
		}
	}
}
