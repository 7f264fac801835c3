/*
 * Rage skill that starts at 0 Mp and needs 200. Unlike the others, it adds startMp at the Init
 * action time, not at YeZhan. At an ACrit without ChenMoBuff or HunmiBuff, it boosts the current
 * hit, spends all Mp, adds a magic hit on every enemy from GetAllEnemys, and heals the owner by
 * its full max health.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 怒技技能 c73 炎灭
/// </summary>
public class YanMieSkill : NuJiSkill
{
	private Role owner;

	// 每级属性
	private int[] damagePer = new int[] { 250, 300, 350, 400, 450, 500, 550, 600, 650, 700 };

	public YanMieSkill(int level) : base(level)
	{
	}

	public override void Init()
	{
		base.Init();

		this.startMp = 0;
		this.requestMp = 200;
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, owner?.Mp ?? this.startMp, this.requestMp, damagePer[level - 1]);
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
				// The bonus of the target's max health comes only with the rage cast.
				if (target.canTriggerSkill(owner, true, DamageTarget.Type.Attack))
				{
					// The value is added directly, not through UpdateValue, so a 1000 hit on a
					// target with 3000 max health becomes 4000.
					target.value += target.beCaster.GetTotalHpMax(true);
				}
				owner.Mp = 0;
				List<Role> targets = battle.GetAllEnemys(owner);
				DamageModel dm = battle.GetDamage(owner);
				foreach (var role in targets)
				{
					// 伤害值随武力发展，武力越强，伤害越高
					int value = owner.GetTotalAp() * damagePer[level - 1] / 100;
					dm.AddTarget(role, DamageTarget.Type.Magic, value, name, "Magic", "Attack");
				}
				// 加回生命
				dm.AddTarget(owner, DamageTarget.Type.Heal, owner.GetTotalHpMax(true), "", "Heal", "Attack");
			}
		}
	}
}
