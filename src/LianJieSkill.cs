/*
 * Skill that acts at CalDamage on a hit that canTriggerSkill accepts as physical. It shares part
 * of the damage among up to two random friends as DOT and scales the original hit by selfValue.
 */
using UnityEngine;

class LianJieSkill : Skill {
    int[] selfValue = new int[]{
        75, 70, 65, 60, 55, 50, 45, 40, 35, 30
    };
    int[] otherValue = new int[]{
        20, 20, 20, 20, 20, 20, 20, 20, 20, 20
    };
    public LianJieSkill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, selfValue[level - 1], otherValue[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (
            actionTime == ActionTime.CalDamage &&
            target.deriveFrom?.GetType() != GetType() &&
            target.canTriggerSkill(owner, false, DamageTarget.Type.Physic)
        ) {
            var friends = battle.GetRandomFriends(owner, 2);
            if (friends.Count > 0) {
                var dms = battle.GetDamage(target.caster);
                foreach (var friend in friends) {
                    // Level 1 on a 300 hit with two friends: 300 * 20 / 100 / 2 = 30 each.
                    dms.AddTarget(friend, DamageTarget.Type.DOT, target.value * otherValue[level - 1] / 100 / friends.Count, name, "LiuXue", "Attack").deriveFrom = this;
                }
                target.UpdateValue(selfValue[level - 1]);
            } else {
                // With no friend returned, level 1 passes 75 + 20 = 95.
                target.UpdateValue(selfValue[level - 1] + otherValue[level - 1]);
            }
            Debug.Log(owner.name + " 施放技能 " + Title());
        }
    }
}
