/*
 * A negative one-round buff. At ACrit or BCrit, when canTriggerSkill allows a ChaoDu trigger for
 * this owner, it hands damagePer to UpdateValue. At the first BattleRoundEnd, round drops from 1
 * to 0 and the buff goes inactive. EffectVC keeps it on a dying role while stripping most other
 * buffs.
 */
using System;

internal class ChaoDuBuff : Buff
{
    private int damagePer;

    public override string Name()
    {
        return "超度";
    }

    public override string Desc()
    {
        // The text shows the complement: damagePer 70 is described as 30.
        return String.Format("禁止重生或复活。造成伤害减少{0}%。", 100 - damagePer);
    }

    public override string GetEffectId()
    {
        return "ChaoDu";
    }

    public ChaoDuBuff(Role owner, int damagePer)
    {
        this.owner = owner;
        this.damagePer = damagePer;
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
                return;
            }
        }
        else if (actionTime == Skill.ActionTime.ACrit || actionTime == Skill.ActionTime.BCrit)
        {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.ChaoDu))
            {
                target.UpdateValue(damagePer);
            }
        }
    }
}
