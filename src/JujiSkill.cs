/// <summary>
/// Passive skill that replaces the owner's targets at SetTarget. It clears the damage model's
/// target list and adds one attack target for each enemy GetMinHpEnemys returns, each worth
/// damagePer percent of the owner's total AP.
/// </summary>
public class JujiSkill : Skill {
    int[] damagePer = new int[]{
        99, 108, 117, 126, 135, 144, 153, 162, 171, 180
    };

    public JujiSkill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.SetTarget)
        {
            var dms = battle.GetDamage(owner);
            // Drops the normal targets, then attacks every lowest-HP enemy instead.
            dms.targets.Clear();
            foreach (var enemy in battle.GetMinHpEnemys(owner))
            {
                // With 200 AP at level 1, 200*99/100 gives 198.
                var value = owner.GetTotalAp() * damagePer[level - 1] / 100;
                // Every new target is marked with effect Shoot, which checks on shots in other
                // skills can then see.
                dms.AddAttackTarget(enemy, value).effect = "Shoot";
            }
        }
    }
}
