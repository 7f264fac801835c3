/*
 * Rage skill driven by YiLi. With rage at requestMp, neither ChenMoBuff nor HunmiBuff, and an
 * entry passing canTriggerSkill for Attack, it spends all rage and hits each enemy from
 * GetRowEnemys for a share of the owner's max health. That also opens a parry window in which
 * Shoot hits may be zeroed, until BattleRoundEnd closes it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 怒技技能 c70 心月
/// </summary>
public class XinYueSkill : NuJiSkill
{
	private Role owner;
	/// <summary>
	/// True from a rage burst until BattleRoundEnd; Init clears it as well.
	/// </summary>
	private bool hadTrigger;

	// 每级属性
	private int[] damagePer = new int[] { 12, 14, 16, 18, 20, 22, 24, 26, 28, 30 };

	// 招架的机率
	private int triggerPer = 70;

	public XinYueSkill(int level) : base(level)
	{
	}

	public override void Init()
	{
		base.Init();

		this.startMp = 50;
		this.requestMp = 100;
		hadTrigger = false;
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, owner?.Mp ?? this.startMp, this.requestMp, damagePer[level - 1], triggerPer);
	}

	public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		this.owner = owner;
		if (actionTime == ActionTime.Init)
		{
			owner.Mp += startMp;
			battle.vc.FindRoleNode(owner).GetComponent<BattleRoleVC>().Refresh();
		}
		else if (actionTime == ActionTime.YiLi)
		{
			// 被物理攻击后
			if (owner.GetActiveBuff(typeof(ChenMoBuff)) == null && owner.GetActiveBuff(typeof(HunmiBuff)) == null && target.canTriggerSkill(owner, false, DamageTarget.Type.Attack) && owner.Mp >= requestMp)
			{
				// This runs before the parry check, so the hit that spends the rage may itself be
				// parried.
				owner.Mp = 0;
				hadTrigger = true;
				List<Role> targets = battle.GetRowEnemys(owner);
				// Max health 2000 at level 1 gives 240 per enemy.
				int damage = owner.GetTotalHpMax(true) * damagePer[level - 1] / 100;
				foreach (var role in targets)
				{
					battle.GetDamage(owner).AddTarget(role, DamageTarget.Type.Physic, damage, "", "Physical", "Attack");
				}
			}

			// 一轮内被远程攻击后可以产生招架效果
			if (hadTrigger && target.effect == "Shoot" && target.canTriggerSkill(owner, false, DamageTarget.Type.Shoot) && RandomUtil.Rand(0,100) < triggerPer)
			{
				// Reached only for entries whose effect is Shoot, as ZhuanZhuSkill sets, and when
				// the draw is below triggerPer (70).
				target.type = DamageTarget.Type.Desc;
				target.UpdateValue(0);
				target.desc = "<color=yellow>招架</color>";
			}
		}
		else if (actionTime == ActionTime.BattleRoundEnd)
		{
			hadTrigger = false;
		}
	}
}
