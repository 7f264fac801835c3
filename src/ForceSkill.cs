/*
 * Passive skill that acts only at Init. It adds a Desc-type entry on the owner worth perValue
 * percent of its total max HP and attaches a ForceBuff that carries the same percentage.
 */
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 被动技能 c21 武力
/// </summary>
class ForceSkill : Skill
{
	//每级属性
	private int[] perValue = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100};

	public ForceSkill(int level) : base(level)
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
			DamageModel damage = battle.GetDamage(owner);
			// Level 3 with 1000 max HP gives 1000 * 30 / 100 = 300; integer division drops any
			// fraction.
			int value = owner.GetTotalHpMax() * perValue[level - 1] / 100;
			DamageTarget item = damage.AddTarget(owner, DamageTarget.Type.Desc, value, name, "Heal", "");
			item.buff = new ForceBuff(owner, 0, perValue[level - 1]);
			// 设置为被动技能的buff,清除buff时会删除这些buff
			item.buff.isPassiv = true;
		}
	}
}
