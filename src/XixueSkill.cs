/*
 * On Xixue, while the owner lives, queues a heal on the owner equal to the hit value times the
 * level's percent. From level 6 on, the heal exceeds the hit; a 300 hit at level 2 heals 120.
 */
using System;

class XixueSkill : Skill {
    private int[] percent = new int[] { 20, 40, 60, 80, 100, 120, 140, 160, 180, 200 };
    public XixueSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, percent[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.Xixue) {
            if (owner.Hp > 0) {
                if (target.canTriggerSkill(owner, true, DamageTarget.Type.Magic)) {
                    UnityEngine.Debug.Log(String.Format("{0} 施放技能 {1}", owner.name, Title()));
                    // Tagging deriveFrom lets ShengNuSkill skip this heal when adding layers.
                    battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Heal,
                        target.value * percent[(level - 1)] / 100).deriveFrom = this;
                }
            }
        }
    }
}
