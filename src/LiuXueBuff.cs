/*
 * Damage over time with a caller-given name. At each RoundStart it adds a DOT target on the owner
 * to the record from battle.GetDamage, worth hpAdd plus hpPerAdd percent of max HP. It counts down
 * at RoundEnd and goes inactive at 0; a negative roundMax never expires.
 */
using System;

internal class LiuXueBuff : Buff
{
    private int hpAdd;
    private int hpPerAdd;
    private string name;

    public override string Name()
    {
        return name;
    }

    public override string Desc()
    {
        return String.Format("每回合失去{0}及{1}%点生命值", hpAdd, hpPerAdd);
    }

    public override string GetEffectId()
    {
        return "";
    }

    public LiuXueBuff(string name, Role owner, int hpAdd, int hpPerAdd, int roundMax)
    {
        this.owner = owner;
        this.hpAdd = hpAdd;
        this.hpPerAdd = hpPerAdd;
        type = AddType.With;
        round = roundMax;
        this.name = name;
        isPositive = false;
    }

    public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (!isActive)
        {
            return;
        }
        if (actionTime == Skill.ActionTime.RoundStart)
        {
             // Integer division: hpAdd 10 with 5% of 1000 max HP gives 60.
             battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.DOT, hpAdd + owner.GetTotalHpMax(true) * hpPerAdd / 100, "", "LiuXue", "");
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
