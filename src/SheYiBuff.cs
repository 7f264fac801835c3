using UnityEngine;

/// <summary>
/// Absorbs exactly one damage event, then deactivates; round -1 means it never expires by round
/// count.
/// </summary>
class WudiBuff : Buff
{

    public override string Name()
    {
        return "无敌";
    }

    public override string Desc()
    {
        return string.Format("抵抗一次伤害。");
    }

    public override string GetEffectId()
    {
        return "Wudi";
    }

    public WudiBuff(Role owner):base()
    {
        this.owner = owner;
        this.round = -1;
    }

    public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (!isActive) return;
        // Only the Gedang step is handled, so the hit is cancelled before it is applied rather
        // than reduced afterwards.
        if (actionTime == Skill.ActionTime.Gedang)
        {
            if (target.canTriggerSkill(owner, false, DamageTarget.Type.Truth))
            {
                // Turning the target into Desc with value 0 makes the hit show as the text "抵抗"
                // instead of a damage number.
                target.type = DamageTarget.Type.Desc;
                target.UpdateValue(0);
                target.desc = "抵抗";
                this.isActive = false;
            }
        }
    }
}

/// <summary>
/// Stacking attack buff: Overlap raises layerNum, and the description multiplies ap and apPer by
/// it, e.g. ap 5 with 3 layers shows 15.
/// </summary>
class ZhanYiBuff : Buff
{

    public override string Name()
    {
        return "战意";
    }

    public override string Desc()
    {
        return string.Format("累积增加{0}点及{1}%攻击力", this.ap * this.layerNum, this.apPer * this.layerNum);
    }

    public ZhanYiBuff(Role owner, int ap, int apPer = 0):base()
    {
        this.owner = owner;
        this.ap = ap;
        this.apPer = apPer;
        this.type = AddType.Overlap;
    }

    /// <summary>
    /// The attack bonus is not applied here; this only keeps the inactive check so the buff takes
    /// part in the action loop.
    /// </summary>
    public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (!isActive) return;
    }
}

/// <summary>
/// Same stacking rule as ZhanYiBuff, with its own name so the two stack separately.
/// </summary>
class ShengNuBuff : Buff
{

    public override string Name()
    {
        return "圣怒";
    }

    public override string Desc()
    {
        return string.Format("累积增加{0}点及{1}%攻击力", this.ap * this.layerNum, this.apPer * this.layerNum);
    }

    public ShengNuBuff(Role owner, int ap, int apPer = 0):base()
    {
        this.owner = owner;
        this.ap = ap;
        this.apPer = apPer;
        this.type = AddType.Overlap;
    }

    public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (!isActive) return;
    }
}

class ZhongshangBuff : Buff
{
    int addDamagePer;
    int addHealPer;

    public override string Name()
    {
        return "重伤";
    }

    /// <summary>
    /// addHealPer is expected to be negative; it is negated so the text reads as a reduction, e.g.
    /// -50 shows "减少50%".
    /// </summary>
    public override string Desc()
    {
        return string.Format("受到的物理伤害增加{0}%，受到的治疗效果减少{1}%", this.addDamagePer, -this.addHealPer);
    }

    public override string GetEffectId()
    {
        return "Zhongshang";
    }

    /// <summary>
    /// Argument order is heal first, then damage, which is the reverse of the field order.
    /// </summary>
    public ZhongshangBuff(Role owner, int addHealPer, int addDamagePer):base()
    {
        this.owner = owner;
        this.addHealPer = addHealPer;
        this.addDamagePer = addDamagePer;
        this.isPositive = false;
        this.round = 1;
    }

    public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (!isActive) return;
        if (actionTime == Skill.ActionTime.BattleRoundEnd)
        {
            // A negative round never reaches 0 here, so such a buff would only end some other way.
            if (round > 0) round -= 1;
            if (round == 0)
            {
                this.isActive = false;
            }

        }
        else if (actionTime == Skill.ActionTime.CalDamage)
        {
            if (target.beCaster == this.owner && target.type == DamageTarget.Type.Heal)
            {
                // Scales heals received by the owner as a percentage, e.g. addHealPer -50 gives
                // 50, halving the heal.
                target.UpdateValue(100 + addHealPer);
            }
        }
        else if (actionTime == Skill.ActionTime.Gedang)
        {
            if (target.beCaster == this.owner && (target.type == DamageTarget.Type.Physic || target.type == DamageTarget.Type.Truth))
            {
                // Raises physical and true damage taken by the owner, e.g. addDamagePer 30 gives
                // 130%.
                target.UpdateValue(100 + addDamagePer);
            }
        }
    }
}

class MiYanBuff : Buff
{
    int missPer;

    public override string Name()
    {
        return "迷眼";
    }

    public override string Desc()
    {
        return string.Format("攻击时有{0}%机率无法命中目标。物穿或法穿可抵消此效果", this.missPer);
    }

    public override string GetEffectId()
    {
        return "MiYan";
    }

    public MiYanBuff(Role owner, int missPer):base()
    {
        this.owner = owner;
        this.missPer = missPer;
        this.isPositive = false;
        this.round = 1;
        // Replace keeps a reapplied blind as a single instance instead of stacking.
        this.type = AddType.Replace;
    }

    public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (!isActive) return;
        if (actionTime == Skill.ActionTime.BattleRoundEnd)
        {
            if (round > 0) round -= 1;
            if (round == 0)
            {
                this.isActive = false;
            }
        }
        else if (actionTime == Skill.ActionTime.ACrit || actionTime == Skill.ActionTime.BCrit)
        {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Truth))
            {
                int rand = RandomUtil.Rand(0, 100);
                // Penetration lowers the miss chance, e.g. missPer 40 and penPer 15 gives a 25%
                // miss; at or below zero it never misses.
                if (rand < missPer - target.penPer)
                {
                    target.type = DamageTarget.Type.Desc;
                    target.UpdateValue(0);
                    target.desc = "<color=yellow>未命中</color>";
                }
            }
        }
    }
}

/// <summary>
/// Cuts the owner's next attack to damagePer percent, then deactivates at the first later action
/// time.
/// </summary>
class ZuzhouBuff : Buff
{
    int damagePer;
    bool hadTrigger;

    public override string Name()
    {
        return "诅咒";
    }

    public override string Desc()
    {
        // damagePer is the share that remains, so 70 is shown as a 30% reduction.
        return string.Format("下一次攻击时， 造成伤害减少{0}%", 100 - this.damagePer);
    }

    public override string GetEffectId()
    {
        return "Zuzhou";
    }

    public ZuzhouBuff(Role owner, int damagePer):base()
    {
        this.owner = owner;
        this.damagePer = damagePer;
        this.isPositive = false;
        this.round = -1;
    }

    public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (!isActive) return;
        if (actionTime == Skill.ActionTime.ACrit || actionTime == Skill.ActionTime.BCrit)
        {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Truth))
            {
                target.UpdateValue(this.damagePer);
                this.hadTrigger = true;
            }
        }
        else if (this.hadTrigger)
        {
            this.hadTrigger = false;
            this.isActive = false;
        }
    }
}
