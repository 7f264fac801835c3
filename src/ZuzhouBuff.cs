/// <summary>
/// Curse with no round limit. On ACrit or BCrit, an entry passing canTriggerSkill gets damagePer
/// passed to UpdateValue and hadTrigger is set. The next Action at any other step then deactivates
/// the buff. Desc shows 100 - damagePer, so a damagePer of 70 reads as a 30% cut.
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
