/*
 * Skill that adds startMp, here zero, at Init. On ACrit, when the owner has no ChenMoBuff or
 * HunmiBuff and holds at least requestMp, it spends all Mp and picks one random friend. It then
 * puts a level-scaled magic hit on every role that battle.GetCrossEnemys returns for that friend.
 * Each hit carries a LiuXueBuff and is tagged with this skill through deriveFrom.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 怒技技能 c66 哄炸
/// </summary>
public class HongZhaSkill : NuJiSkill
{
	private Role owner;

	// 每级属性
	private int[] perValues = new int[] { 50, 55, 60, 65, 70, 75, 80, 85, 90, 95 };

	public HongZhaSkill(int level) : base(level)
	{
	}

	public override void Init()
	{
		base.Init();

		this.startMp = 0;
		this.requestMp = 35;
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, owner?.Mp ?? this.startMp, this.requestMp, perValues[level - 1]);
	}

	/// <summary>
	/// 哄炸暴击后触发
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
				List<Role> targets = battle.GetRandomFriends(owner, 1);
				// With no friend returned, the Mp has already been spent and nothing is hit.
				if (targets.Count > 0)
				{
					targets = battle.GetCrossEnemys(targets[0]);
					foreach (var role in targets)
					{
						int value = owner.GetTotalAp() * perValues[level - 1] / 100;
						DamageTarget t = battle.GetDamage(owner).AddTarget(role, DamageTarget.Type.Magic, value, "", "Magic", "Attack");
						// The LiuXueBuff gets half the hit value by integer division, e.g. 45 for
						// a hit of 90 or of 91.
						t.buff = new LiuXueBuff("燃烧", role, value/2, 0, 2);
						t.deriveFrom = this;
					}
				}
			}
		}
	}
}
