/*
 * A permanent Overlap-type buff holding hpPer and apPer; round -1 is never counted down, and
 * Action does nothing. Desc prints both values even when either is 0.
 */
using System;

internal class ShiXueBuff : Buff
{
    public override string Name()
    {
        return "嗜血";
    }

    public override string Desc()
    {
        return String.Format("增加{0}%生命值及{1}%攻击力", hpPer, apPer);
    }

    public override string GetEffectId()
    {
        return "";
    }

    public ShiXueBuff(Role owner, int hpPer, int apPer)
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
