/// <summary>
/// Stacking attack buff of Overlap type holding a flat and a percent bonus. Desc multiplies both by
/// layerNum, and Action does nothing past its active check.
/// </summary>
class ShengNuBuff : Buff
{

    public override string Name()
    {
        return "圣怒";
    }

    public override string Desc()
    {
        return string.Format("累积增加{0}点及{1}%攻击力", this.ap * this.layerNum, this.apPer * this.layerNum);
    }

    public ShengNuBuff(Role owner, int ap, int apPer = 0):base()
    {
        this.owner = owner;
        this.ap = ap;
        this.apPer = apPer;
        this.type = AddType.Overlap;
    }

    public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (!isActive) return;
    }
}
