/*
 * On SetTarget, replaces the owner's attack targets with every enemy from GetRowEnemys. Each is
 * dealt the owner's total AP scaled by the level's percent; level 1 with 200 AP gives 120 per
 * enemy.
 */
using System;

public class SweepSkill : Skill {
    private int[] damagePer = new int[] { 60, 65, 70, 75, 80, 85, 90, 95, 100, 105 };
    public SweepSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, damagePer[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.SetTarget) {
            // Cleared first so that only the row's enemies remain as targets.
            battle.GetDamage(owner).targets.Clear();
            foreach (var item in battle.GetRowEnemys(owner)) {
                int damage = owner.GetTotalAp() * this.damagePer[(level - 1)] / 100;
                battle.GetDamage(owner).AddAttackTarget(item, damage);
            }
        }
    }
}
