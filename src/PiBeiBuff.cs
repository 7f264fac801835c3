/*
 * A negative buff with a caller-set length, counting down at BattleRoundEnd. At ACrit or BCrit,
 * when canTriggerSkill for this owner passes with type ChaoDu, it hands damagePer to UpdateValue.
 */
using System;

internal class PiBeiBuff : Buff
{
    private int damagePer;

    public override string Name()
    {
        return "疲惫";
    }

    public override string Desc()
    {
        // Shows the complement: damagePer 80 is described as 20.
        return String.Format("造成伤害减少{0}%。", 100 - damagePer);
    }

    public override string GetEffectId()
    {
        return "PiBei";
    }


    public PiBeiBuff(Role owner, int damagePer, int round)
    {
        this.owner = owner;
        this.damagePer = damagePer;
        isPositive = false;
        this.round = round;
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
