/*
 * Caps one incoming hit per battle round at a level-scaled share of the defender's max HP. The use
 * counter goes back to zero on Init and at each battle round end.
 */
using UnityEngine;


// 不屈
class BuquSkill: Skill
{
    private int[] value = { 60, 55, 50, 45, 40, 35, 30, 25, 20, 15 };
    private int maxTimes = 1; // 最多失效的次数
    private int curTimes;

    public BuquSkill(int level): base(level) {
    }

    public override string Desc() {
        return string.Format(desc, value[level - 1], maxTimes);
    }

    public override void Init() {
        curTimes = 0;
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.BattleRoundEnd) {
            curTimes = 0;
        } else if (actionTime == ActionTime.CalDamage) {
            if (target.canTriggerSkill(owner, roundCheck: false, DamageTarget.Type.Crit)) {
                // Higher levels cap lower. Max HP 1000 at level 1 gives a cap of 600, so an 800
                // hit becomes 600 and uses up the round's single cap; a later hit in that round is
                // not capped.
                int maxValue = target.beCaster.GetTotalHpMax() * value[level - 1] / 100;
                if (target.value > maxValue && curTimes < maxTimes) {
                    curTimes++;
                    target.value = maxValue;
                }
            }
        }
    }
}
