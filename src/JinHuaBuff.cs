/*
 * A permanent Overlap-type buff holding hpPer and apPer; round -1 is never counted down, and
 * Action does nothing. Desc joins a bracketed part for each value above 0, so with both at 0 it is
 * just the opening word.
 */
using System;

internal class JinHuaBuff : Buff
{
    public override string Name()
    {
        return "进化";
    }

    public override string Desc()
    {
        var text = "增加";
        if (hpPer > 0)
        {
            text += String.Format("【{0}%生命值】", hpPer);
        }
        if (apPer > 0)
        {
            text += String.Format("【{0}%攻击力】", apPer);
        }
        return text;
    }

    public override string GetEffectId()
    {
        return "";
    }

    public JinHuaBuff(Role owner, int hpPer, int apPer)
    {
        this.owner = owner;
        this.hpPer = hpPer;
        this.apPer = apPer;
        type = AddType.Overlap;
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
