/// <summary>
/// Debuff lasting one battle round: at BattleRoundEnd it counts round down and deactivates at zero.
/// While active, on CalDamage it passes 100 + addHealPer to UpdateValue for heals on its owner, and
/// on Gedang it passes 100 + addDamagePer for Physic or Truth damage on its owner. Desc negates the
/// heal figure, so it is given negative: -40 passes 60 and reads as a 40% cut. The constructor
/// takes the heal figure first.
/// </summary>
class ZhongshangBuff : Buff
{
    int addDamagePer;
    int addHealPer;

    public override string Name()
    {
        return "重伤";
    }

    public override string Desc()
    {
        return string.Format("受到的物理伤害增加{0}%，受到的治疗效果减少{1}%", this.addDamagePer, -this.addHealPer);
    }

    public override string GetEffectId()
    {
        return "Zhongshang";
    }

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
                target.UpdateValue(100 + addHealPer);
            }
        }
        else if (actionTime == Skill.ActionTime.Gedang)
        {
            if (target.beCaster == this.owner && (target.type == DamageTarget.Type.Physic || target.type == DamageTarget.Type.Truth))
            {
                target.UpdateValue(100 + addDamagePer);
            }
        }
    }
}
