/*
 * Adds flat ap and percent apPer as a With-type buff. round starts at 2 and drops by one at each
 * BattleRoundEnd, so the buff goes inactive at the second one; its Action does nothing else.
 */
using System;

internal class GuwuBuff : Buff
{
    public override string Name()
    {
        return "鼓舞";
    }

    public override string Desc()
    {
        return String.Format("增加{0}点及{1}%攻击力", ap, apPer);
    }

    public override string GetEffectId()
    {
        return "";
    }

    public GuwuBuff(Role owner, int ap, int apPer)
    {
        this.owner = owner;
        this.ap = ap;
        this.apPer = apPer;
        type = AddType.With;
        round = 2;
    }

    public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (!isActive)
        {
            return;
        }
        if (actionTime == Skill.ActionTime.BattleRoundEnd)
        {
            if (round > 0)
            {
                round--;
            }
            if (round == 0)
            {
                isActive = false;
            }
        }
    }
}
