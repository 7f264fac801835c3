using UnityEngine;
using System.Collections.Generic;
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
				// Shield equals a share of damage dealt; a 500 hit at level 1 gives 500 * 20 / 100
				// = 100 shield for two rounds.
				int value = target.value * perValue[level - 1] / 100;
				battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Hudun, value, name, "Heal", "Attack").buff = new HudunBuff(owner, value, 2);

				Debug.Log(owner.name + " 施放技能 " + Title());
			}
		}
	}
}
/// <summary>
/// 被动技能 c69 破灭
/// </summary>
public class PoMieSkill : Skill
{
	// 每级属性
	private int[] damagePer = new int[] { 9, 10, 11, 12, 13, 14, 15, 16, 17, 18};

	public PoMieSkill(int level) : base(level)
	{
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, damagePer[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit)
		{
			if (target.canTriggerSkill(owner, true, DamageTarget.Type.Physic))
			{
				// Bonus grows with missing health; a target at 1000 of 3000 at level 1 takes an
				// extra 2000 * 9 / 100 = 180.
				target.value += (target.beCaster.GetTotalHpMax(true) - target.beCaster.Hp) * damagePer[level - 1]/100;

				Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
			}
		}
	}
}

/// <summary>
/// 被动技能 c69 破摆
/// </summary>
public class PobaiSkill : Skill
{
	// 每级属性
	private int[] damagePer = new int[] { 9, 10, 11, 12, 13, 14, 15, 16, 17, 18};

	public PobaiSkill(int level) : base(level)
	{
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, damagePer[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit)
		{
			if (target.canTriggerSkill(owner, true, DamageTarget.Type.Physic))
			{
				// Bonus grows with current health, the mirror of the missing-health version above
				// it.
				target.value += target.beCaster.Hp * damagePer[level - 1]/100;

				Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
			}
		}
	}
}

/// <summary>
/// 被动技能 c70 聚煞
/// </summary>
public class JuShaSkill : Skill
{
	//每级属性
	private float[] damagePer = new float[] { 3.2f, 3.4f, 3.6f, 3.8f, 4, 4.2f, 4.4f, 4.6f, 4.8f, 5};

	public JuShaSkill(int level) : base(level)
	{
	}

	public override string Desc()
	{
		return string.Format(desc, damagePer[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit)
		{
			// 伤害不具有技能衍生性
			if (target.deriveFrom == null && target.canTriggerSkill(owner, true, DamageTarget.Type.Attack))
			{
				// Float percentage; 5000 max health at 3.2% gives 160, truncated by the int cast.
				int value = (int)(target.beCaster.GetTotalHpMax(true) * damagePer[level - 1] / 100);
				battle.GetDamage(owner).AddTarget(target.beCaster, DamageTarget.Type.Truth, value, "", target.effect, "Attack").deriveFrom = this;

				Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
			}
		}
	}
}

/// <summary>
/// 被动技能 c75 气压
/// </summary>
public class QiYaSkill : Skill
{
	// 每级属性
	private int[] damagePer = new int[] { 110, 120, 130, 140, 150, 160, 170, 180, 190, 200};

	public QiYaSkill(int level) : base(level)
	{
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, damagePer[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit)
		{
			if (target.canTriggerSkill(owner, true, DamageTarget.Type.Attack))
			{
				// 目标生命值低于自己的时候，会对目标增加伤害
				if (target.beCaster.Hp < target.caster.Hp)
				{
					target.UpdateValue(damagePer[level - 1]);
					Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
				}
			}
		}
	}
}

/// <summary>
/// 被动技能 c76 燃烧
/// </summary>
class RanShaoSkill : Skill
{
	//每级属性
	private int[] perValue = { 5, 6, 7, 8, 9, 10, 11, 12, 13, 14};

	// 持续回合数
	private int countRound = 2;

	public RanShaoSkill(int level) : base(level)
	{
	}

	public override string Desc()
	{
		return string.Format(desc, perValue[level - 1], countRound);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.Xixue)
		{
			// 受到物理攻击才会产生效果
			if (target.canTriggerSkill(owner, true, DamageTarget.Type.Attack))
			{
				// The total burn is split over the rounds by integer division, so at level 1, 5 /
				// 2 gives 2 per round and the remainder is lost.
				battle.GetDamage(target.beCaster).AddTipTarget(target.beCaster, name, "", "").buff = new LiuXueBuff(name, target.beCaster, 0, perValue[level - 1] / countRound, countRound);

				Debug.Log(owner.name + " 施放技能 " + Title());
			}
		}
	}
}

/// <summary>
/// 技能c55 流连 人 c59 无双 天 c78 霸业 地
/// 随机技能
/// </summary>
public class RandomSkill : Skill
{
	[JsonIgnore]
	public Skill targetSkill = null;
	public RandomSkill(int level) : base(level)
	{
		// The wrapped skill is rolled once at construction and not saved with the object; Desc,
		// SetLevel and Action all use it without a null check, while Init does check.
		this.targetSkill = DataManager.Shared.RandomGroupSkill(level);
	}

	public override void Init()
	{
		if (targetSkill != null)
		{
			targetSkill.Init();
		}
	}

	public override void SetLevel(int level)
	{
		base.SetLevel(level);
		targetSkill.SetLevel(level);
	}

	// 技能描述
	public override string Desc()
	{
		return targetSkill.Desc() ?? "";
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		targetSkill.Action(actionTime, owner, battle, target);
	}
}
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
			// Heal and buff share the same percentage; 2000 max health at level 2 heals 400.
			int value = owner.GetTotalHpMax() * perValue[level - 1] / 100;
			DamageTarget item = dm.AddTarget(owner, DamageTarget.Type.Heal, value, name, "Heal", "");
			item.buff = new RenBuff(owner, perValue[level - 1], 0);
			// 设置为被动技能的buff,清除buff时会删除这些buff
			item.buff.isPassiv = true;
			item.deriveFrom = this;
		}
	}
}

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
			DamageModel dm = battle.GetDamage(owner);
			int value = owner.GetTotalHpMax() * perValue[level - 1] / 100;
			// A Desc entry only carries the buff; the computed value is not applied as a heal.
			DamageTarget item = dm.AddTarget(owner, DamageTarget.Type.Desc, value, name, "Heal", "");
			item.buff = new ForceBuff(owner, 0, perValue[level - 1]);
			// 设置为被动技能的buff,清除buff时会删除这些buff
			item.buff.isPassiv = true;
		}
	}
}

/// <summary>
/// 被动技能 c51 闪避
/// </summary>
class ShanbiSkill : Skill
{
	//每级属性
	private int[] triggerPer = { 7, 14, 21, 28, 35, 42, 49, 56, 63, 70};

	public ShanbiSkill(int level) : base(level)
	{
	}

	public override string Desc()
	{
		return string.Format(desc, triggerPer[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.Gedang)
		{
			// 被物理攻击才会触发
			if (target.canTriggerSkill(owner, false, DamageTarget.Type.Physic) && RandomUtil.Rand(0, 100) < triggerPer[level - 1] - target.penPer)
			{
				target.type = DamageTarget.Type.Desc;
				target.UpdateValue(0);
				target.desc = "<color=yellow>闪避</color>";

				Debug.Log(owner.name + " 施放技能 " + Title());
			}
		}
	}
}

/// <summary>
/// 被动技能 c73 潇洒
/// </summary>
class Shanbi2Skill : Skill
{
	//每级属性
	private int[] triggerPer = { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50};

	public Shanbi2Skill(int level) : base(level)
	{
	}

	public override string Desc()
	{
		return string.Format(desc, triggerPer[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.CalDamage)
		{
			// 被远程攻击才会触发
			if (target.canTriggerSkill(owner, false, DamageTarget.Type.Ranged) && RandomUtil.Rand(0, 100) < triggerPer[level - 1] - target.penPer)
			{
				target.type = DamageTarget.Type.Desc;
				target.UpdateValue(0);
				target.desc = "<color=yellow>" + name + "</color>";

				Debug.Log(owner.name + " 施放技能 " + Title());
			}
		}
	}
}

/// <summary>
/// 被动技能 妇孔 c52
/// </summary>
class FuKongSkill : Skill
{
	//每级属性
	private int[] triggerPer = { 8, 16, 24, 32, 40, 48, 56, 64, 72, 80};
	private int[] triggerPer2 = { 6, 12, 18, 24, 30, 36, 42, 48, 54, 60};

	public FuKongSkill(int level) : base(level)
	{
	}

	public override string Desc()
	{
		return string.Format(desc, triggerPer[level - 1], triggerPer2[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.CalDamage)
		{
			// 被物理攻击才会触发
			if (target.canTriggerSkill(owner, false, DamageTarget.Type.Physic))
			{
				// Melee and ranged hits roll against separate chances, both reduced by
				// penetration.
				if (target.effect == "Physical" && RandomUtil.Rand(0, 100) < triggerPer[level - 1] - target.penPer)
				{
					target.type = DamageTarget.Type.Desc;
					target.UpdateValue(0);
					target.desc = "<color=yellow>" + name + "</color>";
				}
				else if (target.effect == "Shoot" && RandomUtil.Rand(0, 100) < triggerPer2[level - 1] - target.penPer)
				{
					target.type = DamageTarget.Type.Desc;
					target.UpdateValue(0);
					target.desc = "<color=yellow>" + name + "</color>";
				}
			}
		}
	}
}

/// <summary>
/// 被动技能 c55 逝血
/// </summary>
class ShiXueSkill : Skill
{
	//每级属性
	private int[] value = { 15, 17, 18, 20, 21, 23, 24, 26, 28, 30};
	/// <summary>
	/// The stack cap is 5 at every level.
	/// </summary>
	private int[] maxValue = { 5, 5, 5, 5, 5, 5, 5, 5, 5, 5};

	public ShiXueSkill(int level) : base(level)
	{
	}

	public override string Desc()
	{
		return string.Format(desc, value[level - 1], maxValue[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.Dying)
		{
			// 技能发动者还没有死亡的情况下
			if (owner.Hp > 0)
			{
				// 当敌军出现濒死状态时
				foreach (Role role in battle.isFriend(owner) ? battle.enemys : battle.friends)
				{
					if (role != null)
					{
						// 这个说明存在濒死的目标
						if (role.GetActiveBuff(typeof(DyingBuff)) != null)
						{
							// The stack count is read before the new buff is added, so later roles
							// in the same pass still see the old count.
							Buff buff = owner.GetActiveBuff(typeof(ShiXueBuff));
							// 当没有技能buff或者还没有到达限制的层数时
							if (buff == null || buff.layerNum < maxValue[level - 1])
							{
								battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Heal, owner.GetTotalHpMax() * value[level - 1] / 100, name, "Heal", "").buff = new ShiXueBuff(owner, value[level - 1], value[level - 1]);

								Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
							}
						}
					}
				}
			}
		}
	}
}

/// <summary>
/// 被动技能 c56 振作
/// </summary>
class ZhenZuoSkill : Skill
{
	//每级属性
	private int[] value = { 15, 17, 18, 20, 21, 23, 24, 26, 28, 30};
	private int[] maxValue = { 5, 5, 5, 5, 5, 5, 5, 5, 5, 5};

	public ZhenZuoSkill(int level) : base(level)
	{
	}

	public override string Desc()
	{
		return string.Format(desc, value[level - 1], maxValue[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.Dying)
		{
			// 技能发动者还没有死亡的情况下
			if (owner.Hp > 0)
			{
				// 当友军出现濒死状态时
				foreach (Role role in battle.isFriend(owner) ? battle.friends : battle.enemys)
				{
					if (role != null)
					{
						// 这个说明存在濒死的目标
						if (role.GetActiveBuff(typeof(DyingBuff)) != null)
						{
							Buff buff = owner.GetActiveBuff(typeof(ZhenZuoBuff));
							// 当没有技能buff或者还没有到达限制的层数时
							if (buff == null || buff.layerNum < maxValue[level - 1])
							{
								battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Heal, owner.GetTotalHpMax() * value[level - 1] / 100, name, "Heal", "").buff = new ZhenZuoBuff(owner, value[level - 1], value[level - 1]);

								Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
							}
						}
					}
				}
			}
		}
	}
}

/// <summary>
/// 被动技能 c61 陷阵
/// </summary>
public class ShijieSkill : Skill
{
	// 每级属性
	private int[] damagePer = new int[] { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50};

	public ShijieSkill(int level) : base(level)
	{
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, damagePer[level - 1]);
	}

	public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		// 濒死触发时候的逻辑
		if (actionTime == ActionTime.Dying)
		{
			// 自身濒死时攻击十字范围内的敌人
			if (owner.GetActiveBuff(typeof(DyingBuff)) != null)
			{
				Debug.Log(owner.name + " 施放技能 " + Title());

				DamageModel dm = battle.GetDamage(owner);
				List<Role> targets = battle.GetCrossEnemys(owner);
				// 造成伤害
				foreach (var role in targets)
				{
					// Damage scales with the owner's max health; 4000 at level 2 gives 400 to each
					// enemy in the cross.
					int value = owner.GetTotalHpMax(true) * damagePer[level - 1] / 100;
					dm.AddTarget(role, DamageTarget.Type.Magic, value, "", "Magic", "");
				}
				// 技能触发
				dm.AddTipTarget(owner, name, "", "");
			}
		}
	}
}
