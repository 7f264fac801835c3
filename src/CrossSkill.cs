/// <summary>
/// Replaces the owner's targets with the enemies from GetCrossEnemys, each hit at a level-scaled
/// percent of attack power, from 60 at level 1 to 105 at level 10.
/// </summary>
public class CrossSkill: Skill
{
    private int[] damagePer = {60, 65, 70, 75, 80, 85, 90, 95, 100, 105};

    public CrossSkill(int level): base(level) {
    }

    public override string Desc() {
        return string.Format(desc, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.SetTarget) {
            battle.GetDamage(owner).targets.Clear();
            foreach (Role enemy in battle.GetCrossEnemys(owner)) {
                // The value is worked out inside the loop but is the same for each enemy.
                int value = owner.GetTotalAp() * damagePer[level - 1] / 100;
                battle.GetDamage(owner).AddAttackTarget(enemy, value);
            }
        }
    }
}
