/*
 * A negative buff whose round counts down at HunmiEnd rather than BattleRoundEnd, starting at one
 * by default. At 0 it calls Finish, which, like the base version, only sets isActive to false.
 */
using System;

internal class HunmiBuff : Buff
{
    public override string Name()
    {
        return "昏迷";
    }

    public override string Desc()
    {
        return String.Format("昏迷时不能进行攻击或者反击。");
    }

    public override string GetEffectId()
    {
        return "Hunmi";
    }

    public HunmiBuff(Role owner, int round = 1)
    {
        this.owner = owner;
        isPositive = false;
        this.round = round;
    }

    public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (!isActive)
        {
            return;
        }
        if (actionTime == Skill.ActionTime.HunmiEnd)
        {
            if (round > 0)
            {
                round--;
            }
            if (round == 0)
            {
                Finish();
            }
        }
    }

    public override void Finish()
    {
        isActive = false;
    }
}
