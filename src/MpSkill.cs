/// <summary>
/// Fills the owner's Mp only when its talent is a NuJiSkill, and does nothing for any other talent.
/// Each AttackCount adds attack (10). Each YiLi event that canTriggerSkill accepts adds the hit's
/// share of max HP in percent, clamped to 4..50. Both paths cap Mp at the talent's requestMp.
/// </summary>
public class MpSkill : Skill {
    int attack = 10;
    int beAttackMin = 4, beAttackMax = 50;

    public MpSkill(int level) : base(level) { }

    public override void Init()
    {

    }

    public override string Desc() {
        return string.Format(desc, attack, beAttackMin, beAttackMax);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (owner.talentSkill == null || !(owner.talentSkill is NuJiSkill))
        {
            return;
        }
        var nuji = owner.talentSkill as NuJiSkill;
        if (actionTime == ActionTime.AttackCount) {
            owner.Mp += attack;
            if (owner.Mp > nuji.requestMp) owner.Mp = nuji.requestMp;
        }
        else if (actionTime == ActionTime.YiLi && target.canTriggerSkill(owner, false, DamageTarget.Type.YiLi))
        {
            // A 150 hit on 1000 max HP gives 15 Mp; a 20 hit gives 2, which is raised to 4.
            var percent = target.value * 100 / owner.GetTotalHpMax(true);
            if (percent < beAttackMin)
            {
                owner.Mp += beAttackMin;
            }
            else if (percent > beAttackMax)
            {
                owner.Mp += beAttackMax;
            }
            else
            {
                owner.Mp += percent;
            }
            if (owner.Mp > nuji.requestMp)
            {
                owner.Mp = nuji.requestMp;
            }
        }
    }
}
