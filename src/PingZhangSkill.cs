/*
 * Passive that, on the Xixue step for an entry passing canTriggerSkill for Attack, adds a shield
 * entry on the owner worth a level percentage of the damage.
 */
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 被动技能 c11 平章
/// </summary>
class PingZhangSkill : Skill
{
	//每级属性
	private int[] perValue = { 20, 25, 30, 35, 40, 45, 50, 55, 60, 65};

	public PingZhangSkill(int level) : base(level)
	{
	}

	public override string Desc()
	{
		return string.Format(desc, perValue[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.Xixue)
		{
			// 受到物理攻击才会产生效果
			if (target.canTriggerSkill(owner, true, DamageTarget.Type.Attack))
			{
				// With integer math, level 3 and 200 damage give 200 * 30 / 100 = 60.
				int value = target.value * perValue[level - 1] / 100;
				battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Hudun, value, name, "Heal", "Attack").buff = new HudunBuff(owner, value, 2);

				Debug.Log(owner.name + " 施放技能 " + Title());
			}
		}
	}
}
