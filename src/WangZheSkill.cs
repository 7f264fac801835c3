/*
 * Rage skill. Init grants startMp rage. At RoundStart, with rage at requestMp and neither
 * ChenMoBuff nor HunmiBuff, it spends all rage, and every friend from GetAllFriends gets a heal
 * sized on the owner's max health plus a WudiBuff.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 怒技技能 c64 王者光辉
/// </summary>
public class WangZheSkill : NuJiSkill
{
	private Role owner;
	// 每级属性
	private int[] perValues = new int[] { 30, 35, 40, 45, 50, 55, 60, 65, 70, 75 };

	public WangZheSkill(int level) : base(level)
	{
	}

	public override void Init()
	{
		base.Init();

		this.startMp = 50;
		// This equals startMp, so the Init grant alone reaches the threshold.
		this.requestMp = 50;
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, owner?.Mp ?? this.startMp, this.requestMp, perValues[level - 1]);
	}

	public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		this.owner = owner;
		if (actionTime == ActionTime.Init)
		{
			owner.Mp += startMp;
			battle.vc.FindRoleNode(owner).GetComponent<BattleRoleVC>().Refresh();
		}
		else if (actionTime == ActionTime.RoundStart)
		{
			if (owner.GetActiveBuff(typeof(ChenMoBuff)) == null && owner.GetActiveBuff(typeof(HunmiBuff)) == null && owner.Mp >= requestMp)
			{
				owner.Mp = 0;
				// Max health 4000 at level 1 heals 4000 * 30 / 100 = 1200 per friend.
				int healValue = owner.GetTotalHpMax(true) * perValues[level - 1] / 100;
				List<Role> targets = battle.GetAllFriends(owner);
				foreach (var role in targets)
				{
					battle.GetDamage(owner).AddTarget(role, DamageTarget.Type.Heal, healValue, name, "Heal", "Attack").buff = new WudiBuff(role);
				}
			}
		}
	}
}
