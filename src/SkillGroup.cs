using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 怒技技能 c60 倾鼎
/// </summary>
public class QiongDingSkill : NuJiSkill
{
	/// <summary>
	/// Cached on every Action call so Desc can show the live rage value; until the first call Desc
	/// falls back to startMp.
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
		// Level is 1-based and indexes a ten-entry table, so only levels 1 to 10 are valid;
		// anything else throws.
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
			// Silence and the soul-daze debuff both block the skill; rage is only spent when
			// neither is active and the meter is full.
			if (owner.GetActiveBuff(typeof(ChenMoBuff)) == null && owner.GetActiveBuff(typeof(HunmiBuff)) == null && owner.Mp >= requestMp)
			{
				// Rage is zeroed before the effect runs, so any surplus above requestMp is lost
				// rather than carried over.
				owner.Mp = 0;
				List<Role> friends = battle.GetAllFriends(owner);
				// Shield is a percentage of total attack, with integer division truncating; at
				// level 3 with 450 attack, 450 * 100 / 100 = 450.
				int value = owner.GetTotalAp() * perValues[level - 1] / 100;
				foreach (Role role in friends)
				{
					// 清除魂迷debuff
					foreach (Buff buff in role.buffs)
					{
						// Finish is called inside the enumeration of role.buffs, so it must not
						// add or remove entries from that list or the foreach throws.
						if (buff.isActive && buff.GetType() == typeof(HunmiBuff))
						{
							buff.Finish();
						}
					}

					DamageTarget targ = battle.GetDamage(owner).AddTarget(role, DamageTarget.Type.Hudun, value, name, "Heal", "Attack");
					// The shield buff takes targ.value, the value as stored on the returned
					// target, rather than the local value, and lasts two rounds.
					targ.buff = new HudunBuff(role, targ.value, 2);
				}
			}
		}
	}
}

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
				// Amount is a share of the owner's max health; at level 1 with 2000 max health,
				// 2000 * 30 / 100 = 600 healed on every ally.
				int hudunValue = owner.GetTotalHpMax(true) * perValues[level - 1] / 100;
				List<Role> targets = battle.GetAllFriends(owner);
				foreach (var role in targets)
				{
					// Every ally also receives an invincibility buff with the heal.
					battle.GetDamage(owner).AddTarget(role, DamageTarget.Type.Heal, hudunValue, name, "Heal", "Attack").buff = new WudiBuff(role);
				}
			}
		}
	}
}

/// <summary>
/// 怒技技能 c65 迁军
/// </summary>
public class QianJunSkill : NuJiSkill
{
	private Role owner;

	// 每级属性
	private int[] perValues = new int[] { 100, 120, 140, 160, 180, 200, 220, 240, 260, 280 };

	public QianJunSkill(int level) : base(level)
	{
	}

	public override void Init()
	{
		base.Init();

		this.startMp = 40;
		this.requestMp = 60;
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, owner?.Mp ?? this.startMp, this.requestMp, perValues[level - 1]);
	}

	/// <summary>
	/// 迁军在英雄主动攻击时暴击后触发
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
				List<Role> targets = battle.GetColEnemys(owner);
				foreach (var role in targets)
				{
					// At level 2 with 300 attack, 300 * 120 / 100 = 360 physical damage to each
					// enemy in the column, plus a one-round soul-daze.
					int value = owner.GetTotalAp() * perValues[level - 1] / 100;
					battle.GetDamage(owner).AddTarget(role, DamageTarget.Type.Physic, value, "", "Physical", "Attack").buff = new HunmiBuff(role, 1);
				}
			}
		}
		else if (actionTime == ActionTime.Xixue)
		{
			// A hit that reaches or exceeds the target's remaining health refunds 30 rage, which
			// can refill the meter for a follow-up.
			if (target.beCaster.Hp <= target.value)
			{
				// 如果伤害不小于生命
				// 则恢复30点怒气
				owner.Mp += 30;
			}
		}
	}
}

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
				// One random ally is the centre of the cross; when the ally list is empty nothing
				// is hit, but the rage has already been spent.
				List<Role> targets = battle.GetRandomFriends(owner, 1);
				if (targets.Count > 0)
				{
					targets = battle.GetCrossEnemys(targets[0]);
					foreach (var role in targets)
					{
						int value = owner.GetTotalAp() * perValues[level - 1] / 100;
						DamageTarget t = battle.GetDamage(owner).AddTarget(role, DamageTarget.Type.Magic, value, "", "Magic", "Attack");
						// The burn ticks for half the hit; 60 damage gives a 30-per-round burn
						// over two rounds.
						t.buff = new LiuXueBuff("燃烧", role, value/2, 0, 2);
						// Marking the damage as derived keeps it from setting off skills that
						// ignore derived damage.
						t.deriveFrom = this;
					}
				}
			}
		}
	}
}

/// <summary>
/// 怒技技能 c67 枯危
/// </summary>
public class KuWeiSkill : NuJiSkill
{
	// 每级属性
	private float[] perValues = new float[] { 5f, 5.5f, 6f, 6.5f, 7f, 7.5f, 8f, 8.5f, 9f, 9.5f};

	public KuWeiSkill(int level) : base(level)
	{
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, perValues[level - 1]);
	}

	/// <summary>
	/// 每轮开始触发
	/// </summary>
	/// <param name="actionTime"></param>
	/// <param name="owner"></param>
	/// <param name="battle"></param>
	/// <param name="target"></param>
	public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
	{
		if (actionTime == ActionTime.RoundStart)
		{
			DamageModel targets = battle.GetDamage(owner);
			foreach (var role in battle.GetAllEnemys(owner))
			{
				// Drain and heal both scale with each role's own max health; at 5% of 4000, each
				// enemy loses 200 and a friend of equal size gains 200.
				int value = (int)(role.GetTotalHpMax(true) * perValues[level - 1]/100);
				DamageTarget s = targets.AddTarget(role, DamageTarget.Type.DOT, value, "", "LiuXue", "Attack");
				s.deriveFrom = this;
			}
			foreach (var role in battle.GetAllFriends(owner))
			{
				int value = (int)(role.GetTotalHpMax(true) * perValues[level - 1]/100);
				DamageTarget s = targets.AddTarget(role, DamageTarget.Type.Heal, value, "", "Heal", "Attack");
				s.deriveFrom = this;
			}
			// Tip-only entry that shows the skill name over the owner.
			targets.AddTipTarget(owner, name, "", "");
		}
	}
}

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
			// Only direct attacks count: derived damage is excluded so this cannot chain from its
			// own or other skill effects.
			if (owner.GetActiveBuff(typeof(ChenMoBuff)) == null && owner.GetActiveBuff(typeof(HunmiBuff)) == null && target.deriveFrom == null && target.canTriggerSkill(owner, true, DamageTarget.Type.Attack) && owner.Mp >= requestMp)
			{
				owner.Mp = 0;
				// Converts the existing hit to true damage and scales it by the level percentage
				// instead of adding a new hit.
				target.type = DamageTarget.Type.Truth;
				target.UpdateValue(perValues[level - 1]);
				// The extra-attack roll only happens on ACrit, not BCrit; 50 means an even chance
				// of one more attack this turn.
				if (actionTime == ActionTime.ACrit && RandomUtil.Rand(0, 100) < attackTimePer)
				{
					battle.attackTimes++;
				}
			}
		}
	}
}

/// <summary>
/// 怒技技能 c70 心月
/// </summary>
public class XinYueSkill : NuJiSkill
{
	private Role owner;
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
		// Reset here so the parry window never survives into a fresh battle.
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
				owner.Mp = 0;
				// Opens the parry window for the rest of the round; BattleRoundEnd closes it
				// again.
				hadTrigger = true;
				List<Role> targets = battle.GetRowEnemys(owner);
				// At level 5 with 3000 max health, 3000 * 20 / 100 = 600 damage to each enemy in
				// the owner's row.
				int damage = owner.GetTotalHpMax(true) * damagePer[level - 1] / 100;
				foreach (var role in targets)
				{
					battle.GetDamage(owner).AddTarget(role, DamageTarget.Type.Physic, damage, "", "Physical", "Attack");
				}
			}

			// 一轮内被远程攻击后可以产生招架效果
			if (hadTrigger && target.effect == "Shoot" && target.canTriggerSkill(owner, false, DamageTarget.Type.Shoot) && RandomUtil.Rand(0,100) < triggerPer)
			{
				target.type = DamageTarget.Type.Desc;
				// The hit becomes a text-only entry with zero damage.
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

/// <summary>
/// 怒技技能 c71 凤卷
/// </summary>
public class FengJuanSkill : NuJiSkill
{
	private Role owner;

	// 每级属性
	private int[] damagePer = new int[] { 70, 80, 90, 100, 110, 120, 130, 140, 150, 160 };
	// 迷雾的机率
	private int missPer = 30;
	// 增加伤害的比例
	private int damagerPerBuff = 50;

	public FengJuanSkill(int level) : base(level)
	{
	}

	public override void Init()
	{
		base.Init();

		this.startMp = 50;
		this.requestMp = 50;
	}

	// 技能描述
	public override string Desc()
	{
		return string.Format(desc, owner?.Mp ?? this.startMp, this.requestMp, damagePer[level - 1], missPer, damagerPerBuff);
	}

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
				List<Role> targets = battle.GetConeEnemys(owner);
				foreach (var role in targets)
				{
					Buff buff = role.GetActiveBuff(typeof(MiYanBuff));
					int value = owner.GetTotalAp() * damagePer[level - 1] / 100;
					// 已有迷雾debuff时增加伤害
					if (buff != null)
					{
						// Enemies already fogged take 50% more; 200 base becomes 200 * 150 / 100 =
						// 300.
						value = value * (100 + damagerPerBuff) / 100;
					}
					DamageTarget target1 = battle.GetDamage(owner).AddTarget(role, DamageTarget.Type.Magic, value, "", "Magic", "Attack");
					// The fog is reapplied on every hit, so the next cast gets the bonus against
					// the same targets.
					target1.buff = new MiYanBuff(role, missPer);
				}
			}
		}
		else if (actionTime == ActionTime.SetAttackType)
		{
			// Marks this owner's attacks as magic whenever the attack type is set.
			battle.GetDamage(owner).attackType = DamageModel.AttackType.Magic;
		}
	}
}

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
				// Fires on an active attack or on the MouLue stage.
				List<Role> targets = battle.GetAllEnemys(owner);
				DamageModel dm = battle.GetDamage(owner);
				foreach (var role in targets)
				{
					// 伤害值随武力发展，武力越强，伤害越高
					int value = owner.GetTotalAp() * damagePer[level - 1] / 100;
					dm.AddTarget(role, DamageTarget.Type.Magic, value, name, "Magic", "Attack");
				}
				// TryMouLue runs before rage is cleared, so it still sees the full meter.
				TryMouLue(actionTime, owner, battle, target);
				owner.Mp = 0;
			}
		}
	}
}

/// <summary>
/// 怒技技能 c73 炎灭
/// </summary>
public class YanMieSkill : NuJiSkill
{
	private Role owner;

	// 每级属性
	private int[] damagePer = new int[] { 250, 300, 350, 400, 450, 500, 550, 600, 650, 700 };

	public YanMieSkill(int level) : base(level)
	{
	}

	public override void Init()
	{
		base.Init();

		this.startMp = 0;
		this.requestMp = 200;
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
		else if (actionTime == ActionTime.ACrit)
		{
			if (owner.GetActiveBuff(typeof(ChenMoBuff)) == null && owner.GetActiveBuff(typeof(HunmiBuff)) == null && owner.Mp >= requestMp)
			{
				// The bonus of the target's max health comes only with the rage cast.
				if (target.canTriggerSkill(owner, true, DamageTarget.Type.Attack))
				{
					target.value += target.beCaster.GetTotalHpMax(true);
				}
				owner.Mp = 0;
				List<Role> targets = battle.GetAllEnemys(owner);
				DamageModel dm = battle.GetDamage(owner);
				foreach (var role in targets)
				{
					// 伤害值随武力发展，武力越强，伤害越高
					int value = owner.GetTotalAp() * damagePer[level - 1] / 100;
					dm.AddTarget(role, DamageTarget.Type.Magic, value, name, "Magic", "Attack");
				}
				// 加回生命
				dm.AddTarget(owner, DamageTarget.Type.Heal, owner.GetTotalHpMax(true), "", "Heal", "Attack");
			}
		}
	}
}
