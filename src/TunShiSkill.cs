/*
 * While the owner is alive, on the Dying action time, checks the opposing side for roles with an
 * active DyingBuff. For each one, it queues a heal on the owner of max HP times the level's
 * percent, so two dying enemies give two heals; 1000 max HP at level 1 heals 200 each.
 */
using System;

class TunShiSkill : Skill {
    private int[] perValue = new int[] { 20, 25, 30, 35, 40, 45, 50, 55, 60, 65 };
    public TunShiSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, perValue[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.Dying && owner.Hp > 0) {
            // isFriend picks which list holds the owner's opponents; null slots in that list are
            // skipped.
            var enemys = battle.isFriend(owner) ? battle.enemys : battle.friends;
            foreach (var item in enemys) {
                if (item != null) {
                    if (item.GetActiveBuff(typeof(DyingBuff))!=null) {
                        battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Heal,
                            owner.GetTotalHpMax(true) * perValue[(level - 1)] / 100, name, "Heal", "");
                        UnityEngine.Debug.Log(String.Format("{0} 施放技能 {1}", owner.name, Title()));
                    }
                }
            }
        }
    }
}
