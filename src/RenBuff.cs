/*
 * A permanent Replace-type buff holding hpPer and apPer; round -1 is never counted down, and
 * Action does nothing. Desc adds a bracketed part only for values above 0, so apPer 15 on its own
 * yields one part.
 */
using System;

internal class RenBuff : Buff
{
    public override string Name()
    {
        return "耐力";
    }

    public override string Desc()
    {
        var desc = "增加";
        if (hpPer > 0)
        {
            desc += String.Format("【{0}%生命值】", hpPer);
        }
        if (apPer > 0)
        {
            desc += String.Format("【{0}%攻击力】", apPer);
        }
        return desc;
    }

    public override string GetEffectId()
    {
        return "";
    }

    public RenBuff(Role owner, int hpPer, int apPer)
    {
        this.owner = owner;
        this.hpPer = hpPer;
        this.apPer = apPer;
        type = AddType.Replace;
        round = -1;
    }

    public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (!isActive)
        {
            return;
        }
    }
}
