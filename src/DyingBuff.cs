/*
 * A marker buff that EffectVC adds when a role's HP falls to 0 or below. With round -1 and an
 * Action that does nothing, it stays active, and EffectVC keeps it while removing most other
 * buffs.
 */
using System;

internal class DyingBuff : Buff
{
    public override string Name()
    {
        return "濒死";
    }

    public override string Desc()
    {
        return String.Format("濒死状态。");
    }

    public override string GetEffectId()
    {
        return "";
    }


    public DyingBuff(Role owner)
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
    }
}
