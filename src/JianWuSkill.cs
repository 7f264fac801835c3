/*
 * Skill that acts on ACrit or BCrit. The owner must have no ChenMoBuff or HunmiBuff and hold at
 * least requestMp. The hit must have no deriveFrom and pass canTriggerSkill as an attack. If so,
 * it spends all Mp and turns that hit into a Truth hit rescaled by a level-based value.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 怒技技能 c69 剑舞
/// </summary>
public class JianWuSkill : NuJiSkill
{
	private Role owner;

	// 每级属性
	private int[] perValues = new int[] { 110, 120, 130, 140, 150, 160, 170, 180, 190, 200 };

	// 攻击次数的机率
	private int attackTimePer = 50;

	public JianWuSkill(int level) : base(level)
	{
	}

	public override void Init()
	{
		base.Init();

		this.startMp = 0;
		this.requestMp = 30;
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, owner?.Mp ?? this.startMp, this.requestMp, perValues[level - 1], attackTimePer);
	}

	public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		this.owner = owner;
		if (actionTime == ActionTime.Init)
		{
			owner.Mp += startMp;
			battle.vc.FindRoleNode(owner).GetComponent<BattleRoleVC>().Refresh();
		}
		else if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit)
		{
			if (owner.GetActiveBuff(typeof(ChenMoBuff)) == null && owner.GetActiveBuff(typeof(HunmiBuff)) == null && target.deriveFrom == null && target.canTriggerSkill(owner, true, DamageTarget.Type.Attack) && owner.Mp >= requestMp)
			{
				owner.Mp = 0;
				target.type = DamageTarget.Type.Truth;
				target.UpdateValue(perValues[level - 1]);
				// Only on ACrit, a RandomUtil.Rand(0, 100) result below attackTimePer (50) adds
				// one to battle.attackTimes.
				if (actionTime == ActionTime.ACrit && RandomUtil.Rand(0, 100) < attackTimePer)
				{
					battle.attackTimes++;
				}
			}
		}
	}
}
