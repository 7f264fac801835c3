/*
 * A negative buff with only a name, a description and an effect id. Its Action just counts round
 * down at each BattleRoundEnd, so with the starting round of 1 it goes inactive at the first one.
 */
using System;

internal class ChenMoBuff : Buff
{
    public override string Name()
    {
        return "沉默";
    }

    public override string Desc()
    {
        return String.Format("禁止施放法术。");
    }

    public override string GetEffectId()
    {
        return "ChenMo";
    }

    public ChenMoBuff(Role owner)
    {
        this.owner = owner;
        isPositive = false;
        round = 1;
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
