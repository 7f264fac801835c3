/// <summary>
/// Debuff that lasts one round. Each BattleRoundEnd lowers round, and at zero the buff turns
/// inactive. While it is active, on ACrit or BCrit for a hit that canTriggerSkill accepts, a random
/// roll may turn the hit into a zero-value Desc entry shown as a miss.
/// </summary>
class MiYanBuff : Buff
{
    int missPer;

    public override string Name()
    {
        return "迷眼";
    }

    public override string Desc()
    {
        return string.Format("攻击时有{0}%机率无法命中目标。物穿或法穿可抵消此效果", this.missPer);
    }

    public override string GetEffectId()
    {
        return "MiYan";
    }

    public MiYanBuff(Role owner, int missPer):base()
    {
        this.owner = owner;
        this.missPer = missPer;
        this.isPositive = false;
        this.round = 1;
        this.type = AddType.Replace;
    }

    public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (!isActive) return;
        if (actionTime == Skill.ActionTime.BattleRoundEnd)
        {
            if (round > 0) round -= 1;
            if (round == 0)
            {
                this.isActive = false;
            }
        }
        else if (actionTime == Skill.ActionTime.ACrit || actionTime == Skill.ActionTime.BCrit)
        {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Truth))
            {
                int rand = RandomUtil.Rand(0, 100);
                // target.penPer is subtracted from missPer. With missPer 30 and penPer 10, only
                // rolls below 20 miss; a penPer of 30 or more leaves no chance to miss.
                if (rand < missPer - target.penPer)
                {
                    target.type = DamageTarget.Type.Desc;
                    target.UpdateValue(0);
                    target.desc = "<color=yellow>未命中</color>";
                }
            }
        }
    }
}
