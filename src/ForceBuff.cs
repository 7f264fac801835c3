/*
 * A permanent Replace-type buff holding hpPer and apPer in the base stat fields; its Action does
 * nothing. Desc adds a bracketed part only for values above 0, so hpPer 10 with apPer 0 gives one
 * part, and both at 0 leave just the opening word.
 */
using System;

internal class ForceBuff : Buff
{
    public override string Name()
    {
        return "力量";
    }

    public override string Desc()
    {
        var descStr = "增加";
        if (hpPer > 0)
        {
            descStr += String.Format("【{0}%生命值】", hpPer);
        }
        if (apPer > 0)
        {
            descStr += String.Format("【{0}%攻击力】", apPer);
        }
        return descStr;
    }

    public override string GetEffectId()
    {
        return "";
    }

    public ForceBuff(Role owner, int hpPer, int apPer)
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
