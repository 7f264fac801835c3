/*
 * Rage skill. Init grants startMp rage. On ACrit, with rage at requestMp and neither ChenMoBuff
 * nor HunmiBuff, it spends all rage to hit each enemy from GetColEnemys with a Physic entry sized
 * on attack that carries a HunmiBuff. On Xixue, a hit at least equal to the target's health
 * refunds 30 rage.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 怒技技能 c65 迁军
/// </summary>
public class QianJunSkill : NuJiSkill
{
	/// <summary>
	/// Each Action call caches the owner here so Desc can show current rage; until the first call
	/// it is null and Desc falls back to startMp.
	/// </summary>
	private Role owner;

	// 每级属性
	private int[] perValues = new int[] { 100, 120, 140, 160, 180, 200, 220, 240, 260, 280 };

	public QianJunSkill(int level) : base(level)
	{
	}

	public override void Init()
	{
		base.Init();

		this.startMp = 40;
		this.requestMp = 60;
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, owner?.Mp ?? this.startMp, this.requestMp, perValues[level - 1]);
	}

	/// <summary>
	/// 迁军在英雄主动攻击时暴击后触发
	/// </summary>
	/// <param name="actionTime"></param>
	/// <param name="owner"></param>
	/// <param name="battle"></param>
	/// <param name="target"></param>
	public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		this.owner = owner;
		if (actionTime == ActionTime.Init)
		{
			owner.Mp += startMp;
			battle.vc.FindRoleNode(owner).GetComponent<BattleRoleVC>().Refresh();
		}
		else if (actionTime == ActionTime.ACrit)
		{
			if (owner.GetActiveBuff(typeof(ChenMoBuff)) == null && owner.GetActiveBuff(typeof(HunmiBuff)) == null && owner.Mp >= requestMp)
			{
				owner.Mp = 0;
				List<Role> targets = battle.GetColEnemys(owner);
				foreach (var role in targets)
				{
					// The value is the same for every target; attack 500 at level 2 gives 500 *
					// 120 / 100 = 600.
					int value = owner.GetTotalAp() * perValues[level - 1] / 100;
					battle.GetDamage(owner).AddTarget(role, DamageTarget.Type.Physic, value, "", "Physical", "Attack").buff = new HunmiBuff(role, 1);
				}
			}
		}
		else if (actionTime == ActionTime.Xixue)
		{
			if (target.beCaster.Hp <= target.value)
			{
				// 如果伤害不小于生命
				// 则恢复30点怒气
				owner.Mp += 30;
			}
		}
	}
}
