/*
 * Rage skill. Init grants startMp rage. At RoundStart, with rage at requestMp and neither
 * ChenMoBuff nor HunmiBuff, it spends all rage. Every friend from GetAllFriends then has its
 * active HunmiBuffs finished and gets a Hudun entry, sized on the owner's attack, that carries a
 * HudunBuff.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 怒技技能 c60 倾鼎
/// </summary>
public class QiongDingSkill : NuJiSkill
{
	/// <summary>
	/// Set on each Action so Desc reports live rage, with startMp shown before the first call.
	/// </summary>
	private Role owner;

	// 每级属性
	private int[] perValues = new int[] { 80, 90, 100, 110, 120, 130, 140, 150, 160, 170 };

	public QiongDingSkill(int level) : base(level)
	{
	}

	public override void Init()
	{
		base.Init();

		this.startMp = 80;
		this.requestMp = 100;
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
				// Rage is set to zero rather than reduced by requestMp, so any surplus is lost.
				owner.Mp = 0;
				List<Role> friends = battle.GetAllFriends(owner);
				// Computed once and shared by all friends; attack 500 at level 1 gives 500 * 80 /
				// 100 = 400.
				int value = owner.GetTotalAp() * perValues[level - 1] / 100;
				foreach (Role role in friends)
				{
					// 清除魂迷debuff
					foreach (Buff buff in role.buffs)
					{
						if (buff.isActive && buff.GetType() == typeof(HunmiBuff))
						{
							buff.Finish();
						}
					}

					DamageTarget shieldTarget = battle.GetDamage(owner).AddTarget(role, DamageTarget.Type.Hudun, value, name, "Heal", "Attack");
					// The shield buff takes shieldTarget.value, the value as stored on the returned
					// target, rather than the local value, and lasts two rounds.
					shieldTarget.buff = new HudunBuff(role, shieldTarget.value, 2);
				}
			}
		}
	}
}
