/*
 * On CalDamage, boosts a qualifying heal by the level's percent. On a separate roll, it ends every
 * active negative buff on the owner and labels the heal's tip with this skill's name when any buff
 * was ended.
 */
using System;

class ZiRunSkill : Skill {
    private int[] healPer = new int[] { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50 };
    private int[] removePer = new int[] { 7, 14, 21, 28, 35, 42, 49, 56, 63, 70 };
    public ZiRunSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, healPer[(level - 1)], removePer[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.CalDamage) {
            if (target.canTriggerSkill(owner, false, DamageTarget.Type.Heal)) {
                // Level 2 passes 110.
                target.UpdateValue(100 + healPer[(level - 1)]);
                // This roll is independent of the heal boost; level 4 clears debuffs on rolls
                // below 28.
                var rand = RandomUtil.Rand(0, 100);
                if (rand < removePer[(level - 1)]) {
                    foreach (var item in owner.buffs) {
                        if (item.isActive && !item.isPositive) {
                            item.Finish();
                            target.tip = name;
                        }
                    }
                }
                UnityEngine.Debug.Log(String.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
            }
        }
    }
}
