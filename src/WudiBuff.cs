/// <summary>
/// One-hit guard buff with no round limit (round -1). On Gedang, an entry passing canTriggerSkill
/// becomes a Desc-type entry shown as 抵抗 and gets 0 passed to UpdateValue. The buff then
/// deactivates, so every later Action returns at once.
/// </summary>
class WudiBuff : Buff
{

    public override string Name()
    {
        return "无敌";
    }

    public override string Desc()
    {
        return string.Format("抵抗一次伤害。");
    }

    public override string GetEffectId()
    {
        return "Wudi";
    }

    public WudiBuff(Role owner):base()
    {
        this.owner = owner;
        this.round = -1;
    }

    public override void Action(Skill.ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (!isActive) return;
        if (actionTime == Skill.ActionTime.Gedang)
        {
            if (target.canTriggerSkill(owner, false, DamageTarget.Type.Truth))
            {
                target.type = DamageTarget.Type.Desc;
                target.UpdateValue(0);
                target.desc = "抵抗";
                this.isActive = false;
            }
        }
    }
}
