/*
 * Heals over time: at each RoundStart it adds a Heal target on its owner to the record
 * battle.GetDamage returns, worth hpAdd plus hpPerAdd percent of max HP. Unlike most buffs here,
 * it counts down at RoundEnd, not BattleRoundEnd.
 */
using System;

internal class HuiFuBuff : Buff
{
    private int hpAdd;
    private int hpPerAdd;

    public override string Name()
    {
        return "恢复";
    }

    public override string Desc()
    {
        return String.Format("每回合回复{0}及{1}%点生命值", hpAdd, hpPerAdd);
    }

    public override string GetEffectId()
    {
        return "";
    }

    public HuiFuBuff(Role owner, int hpAdd, int hpPerAdd, int roundMax)
    {
        this.owner = owner;
        this.hpAdd = hpAdd;
        this.hpPerAdd = hpPerAdd;
        type = AddType.With;
        round = roundMax;
    }

    public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (!isActive)
        {
            return;
        }
        if (actionTime == Skill.ActionTime.RoundStart)
        {
             // Integer division: hpAdd 50 with 5% of 1000 max HP gives 100, while 3% of 150 adds
             // only 4.
             battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Heal, hpAdd + owner.GetTotalHpMax(true) * hpPerAdd / 100, "", "Heal", "Attack");
        }
        if (actionTime == Skill.ActionTime.RoundEnd)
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
