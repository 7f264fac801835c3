/*
 * Passive skill that acts at Dying while the owner still has Hp. It scans the owner's side,
 * choosing friends or enemys by battle.isFriend. For each role with DyingBuff, it heals the owner
 * by value percent of max health and adds a ZhenZuoBuff, as long as the owner's ZhenZuoBuff has
 * fewer than maxValue layers.
 */
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 被动技能 c56 振作
/// </summary>
class ZhenZuoSkill : Skill
{
	//每级属性
	private int[] value = { 15, 17, 18, 20, 21, 23, 24, 26, 28, 30};
	private int[] maxValue = { 5, 5, 5, 5, 5, 5, 5, 5, 5, 5};

	public ZhenZuoSkill(int level) : base(level)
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
				// 当友军出现濒死状态时
				foreach (Role role in battle.isFriend(owner) ? battle.friends : battle.enemys)
				{
					// Null slots in the side's list are skipped.
					if (role != null)
					{
						// 这个说明存在濒死的目标
						if (role.GetActiveBuff(typeof(DyingBuff)) != null)
						{
							Buff buff = owner.GetActiveBuff(typeof(ZhenZuoBuff));
							// 当没有技能buff或者还没有到达限制的层数时
							if (buff == null || buff.layerNum < maxValue[level - 1])
							{
								// At level 1, 2000 max health gives a heal of 300. Unlike most
								// skills here, this one calls GetTotalHpMax with no argument.
								battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Heal, owner.GetTotalHpMax() * value[level - 1] / 100, name, "Heal", "").buff = new ZhenZuoBuff(owner, value[level - 1], value[level - 1]);

								Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
							}
						}
					}
				}
			}
		}
	}
}
