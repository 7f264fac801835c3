/// <summary>
/// Overlap-type attack buff carrying a flat and a percent bonus. Desc shows both multiplied by
/// layerNum, and Action only returns when the buff is inactive.
/// </summary>
class ZhanYiBuff : Buff
{

    public override string Name()
    {
        return "战意";
    }

    public override string Desc()
    {
        return string.Format("累积增加{0}点及{1}%攻击力", this.ap * this.layerNum, this.apPer * this.layerNum);
    }

    public ZhanYiBuff(Role owner, int ap, int apPer = 0):base()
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
