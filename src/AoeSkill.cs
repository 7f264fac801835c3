/// <summary>
/// Replaces the owner's attack targets with every enemy, each hit at a level-scaled percent of
/// attack power, and switches the attack to the Shoot type.
/// </summary>
public class AoeSkill: Skill
{
    private int[] damagePer = {25, 30, 35, 40, 45, 50, 55, 60, 65, 70};

    public AoeSkill(int level): base(level) {
    }

    public override string Desc() {
        return string.Format(desc, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.SetTarget) {
            battle.GetDamage(owner).targets.Clear();
            foreach (Role enemy in battle.GetAllEnemys(owner)) {
                // Multiplying before dividing keeps the percent from truncating to zero: attack
                // 101 at level 1 gives 101*25/100 = 25.
                int value = owner.GetTotalAp() * damagePer[level - 1] / 100;
                battle.GetDamage(owner).AddAttackTarget(enemy, value);
            }
        } else if (actionTime == ActionTime.SetAttackType) {
            battle.GetDamage(owner).attackType = DamageModel.AttackType.Shoot;
        }
    }
}
