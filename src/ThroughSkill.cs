/*
 * Column counterpart of SweepSkill: on SetTarget, clears the owner's attack targets and adds every
 * enemy from GetColEnemys. Each is dealt total AP times the level's percent; 200 AP at level 7
 * gives 200 per enemy.
 */
using System;

public class ThroughSkill : Skill {
    private int[] damagePer = new int[] { 70, 75, 80, 85, 90, 95, 100, 105, 110, 115 };
    public ThroughSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, damagePer[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.SetTarget) {
            battle.GetDamage(owner).targets.Clear();
            foreach (var item in battle.GetColEnemys(owner)) {
                int damage = owner.GetTotalAp() * this.damagePer[(level - 1)] / 100;
                battle.GetDamage(owner).AddAttackTarget(item, damage);
            }
        }
    }
}
