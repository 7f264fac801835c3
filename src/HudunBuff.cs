/*
 * A shield that soaks damage at CalDamage when canTriggerSkill allows HudunAbsorb for its owner,
 * and counts round down at BattleRoundEnd. The add type defaults to Replace.
 */
using System;

internal class HudunBuff : Buff
{
    public int value = 0;

    public override string Name()
    {
        return "护盾";
    }

    public override string Desc()
    {
        return String.Format("增加{0}点护盾", value);
    }

    public override string GetEffectId()
    {
        return "";
    }

    public HudunBuff(Role owner, int value, int round, AddType type = AddType.Replace)
    {
        this.owner = owner;
        this.value = value;
        this.type = type;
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
        else if (actionTime == Skill.ActionTime.CalDamage)
        {
            if (target.canTriggerSkill(owner, false, DamageTarget.Type.HudunAbsorb))
            {
                // A shield of 100 against 30 damage leaves 70, adds 30 to hudunValue and zeroes
                // the damage. A shield of 20 against 30 adds 20, leaves 10 damage and deactivates.
                // An exact match also takes the second branch, emptying the shield.
                if (value > target.value)
                {
                    value -= target.value;
                    target.hudunValue += target.value;
                    target.value = 0;
                }
                else
                {
                    target.hudunValue += value;
                    target.value -= value;
                    value = 0;
                    isActive = false;
                }
            }
        }
    }
}
