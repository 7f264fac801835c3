/*
 * Skill that, at Init, adds startMp to the owner's Mp and refreshes its BattleRoleVC. On ACrit,
 * when the owner has no active ChenMoBuff or HunmiBuff and Mp is at least requestMp, it spends all
 * Mp and puts a level-scaled magic hit on every role that battle.GetConeEnemys returns, attaching
 * a new MiYanBuff to each hit. At SetAttackType it marks the owner's damage as magic.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 怒技技能 c71 凤卷
/// </summary>
public class FengJuanSkill : NuJiSkill
{
	/// <summary>
	/// Set on every Action call, so Desc can show live Mp; until then it is null and Desc shows
	/// startMp instead.
	/// </summary>
	private Role owner;

	// 每级属性
	private int[] damagePer = new int[] { 70, 80, 90, 100, 110, 120, 130, 140, 150, 160 };
	// 迷雾的机率
	private int missPer = 30;
	// 增加伤害的比例
	private int damagePerBuff = 50;

	public FengJuanSkill(int level) : base(level)
	{
	}

	public override void Init()
	{
		base.Init();

		this.startMp = 50;
		this.requestMp = 50;
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, owner?.Mp ?? this.startMp, this.requestMp, damagePer[level - 1], missPer, damagePerBuff);
	}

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
				List<Role> targets = battle.GetConeEnemys(owner);
				foreach (var role in targets)
				{
					Buff buff = role.GetActiveBuff(typeof(MiYanBuff));
					int value = owner.GetTotalAp() * damagePer[level - 1] / 100;
					// 已有迷雾debuff时增加伤害
					if (buff != null)
					{
						// Example at level 1 with 200 total AP: 200 * 70 / 100 = 140, raised to
						// 140 * 150 / 100 = 210 when the role already has an active MiYanBuff.
						value = value * (100 + damagePerBuff) / 100;
					}
					DamageTarget damageTarget = battle.GetDamage(owner).AddTarget(role, DamageTarget.Type.Magic, value, "", "Magic", "Attack");
					damageTarget.buff = new MiYanBuff(role, missPer);
				}
			}
		}
		else if (actionTime == ActionTime.SetAttackType)
		{
			battle.GetDamage(owner).attackType = DamageModel.AttackType.Magic;
		}
	}
}
