/*
 * A buff that carries only its owner, a fixed name and a fixed description, with no effect id.
 * round starts at -1, and Action only counts down positive rounds, so it never reaches 0 and stays
 * active until removed from the role's buff list.
 */
using System;

internal class BeiCiBuff : Buff
{
    private int perValue;

    public override string Name()
    {
        return "背刺";
    }

    public override string Desc()
    {
        return "优先攻击敌方后排。";
    }

    public override string GetEffectId()
    {
        return "";
    }

    public BeiCiBuff(Role owner)
    {
        this.owner = owner;
        round = -1;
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
