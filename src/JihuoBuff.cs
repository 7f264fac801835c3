/*
 * A one-round buff that counts down at BattleRoundEnd. At Gedang, when canTriggerSkill for this
 * owner passes with type ChaoDu, it hands 100 + perValue to UpdateValue: 30 gives 130, and -20
 * gives 80.
 */
using System;

internal class JihuoBuff : Buff
{
    private int perValue;

    public override string Name()
    {
        return "集火";
    }

    public override string Desc()
    {
        var changeText = perValue >= 0 ? String.Format("增加{0}%", perValue) : String.Format("减少{0}%", -perValue);
        return "敌方攻击时，会优先攻击此角色！同时，角色受到的伤害" + changeText + "。";
    }

    public override string GetEffectId()
    {
        return "Jihuo";
    }

    public JihuoBuff(Role owner, int perValue)
    {
        this.owner = owner;
        this.perValue = perValue;
        // A negative perValue makes the buff count as positive, and Desc then prints its magnitude
        // with the other wording.
        isPositive = perValue < 0;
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
        else if (actionTime == Skill.ActionTime.Gedang)
        {
            if (target.canTriggerSkill(owner, false, DamageTarget.Type.ChaoDu))
            {
                target.UpdateValue(100 + perValue);
            }
        }
    }
}
