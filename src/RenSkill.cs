/*
 * Passive that, at Init, heals its owner by a level percentage of max health and attaches a
 * passive RenBuff to that heal entry, linked back to this skill.
 */
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 被动技能 c12 仁义
/// </summary>
class RenSkill : Skill
{
	//每级属性
	private int[] perValue = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100};

	public RenSkill(int level) : base(level)
	{
	}

	public override string Desc()
	{
		return string.Format(desc, perValue[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.Init)
		{
			Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
			DamageModel dm = battle.GetDamage(owner);
			// Max health 2000 at level 2 heals 2000 * 20 / 100 = 400, and the RenBuff gets the raw
			// 20.
			int value = owner.GetTotalHpMax() * perValue[level - 1] / 100;
			DamageTarget item = dm.AddTarget(owner, DamageTarget.Type.Heal, value, name, "Heal", "");
			item.buff = new RenBuff(owner, perValue[level - 1], 0);
			// 设置为被动技能的buff,清除buff时会删除这些buff
			item.buff.isPassiv = true;
			item.deriveFrom = this;
		}
	}
}
