/*
 * Skill that adds startMp, here zero, at Init and refreshes the owner's BattleRoleVC. On ACrit or
 * MouLue, when the owner has no ChenMoBuff or HunmiBuff and holds at least requestMp (100), it
 * queues a level-scaled magic hit on every role from battle.GetAllEnemys in one DamageModel. It
 * then calls TryMouLue and resets Mp.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 怒技技能 c72 火烧
/// </summary>
public class HuoShaoSkill : NuJiSkill
{
	private Role owner;

	// 每级属性
	private int[] damagePer = new int[] { 50, 60, 70, 80, 90, 100, 110, 120, 130, 140};

	public HuoShaoSkill(int level) : base(level)
	{
	}

	public override void Init()
	{
		base.Init();

		this.startMp = 0;
		this.requestMp = 100;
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
		else if (actionTime == ActionTime.ACrit || actionTime == ActionTime.MouLue)
		{
			if (owner.GetActiveBuff(typeof(ChenMoBuff)) == null && owner.GetActiveBuff(typeof(HunmiBuff)) == null && owner.Mp >= requestMp)
			{
				List<Role> targets = battle.GetAllEnemys(owner);
				DamageModel dm = battle.GetDamage(owner);
				foreach (var role in targets)
				{
					// 伤害值随武力发展，武力越强，伤害越高
					int value = owner.GetTotalAp() * damagePer[level - 1] / 100;
					dm.AddTarget(role, DamageTarget.Type.Magic, value, name, "Magic", "Attack");
				}
				TryMouLue(actionTime, owner, battle, target);
				// Mp is cleared only after TryMouLue, so owner.Mp still holds its full value
				// during that call.
				owner.Mp = 0;
			}
		}
	}
}
