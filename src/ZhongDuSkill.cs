/*
 * Same logic as LiuXueSkill: on Xixue, the struck role receives a LiuXueBuff named after this
 * skill. The buff is worth the level's percent of the hit spread over countRound rounds, attached
 * to a tip entry on that role.
 */
using System;

class ZhongDuSkill : Skill {
    private int[] perValue = new int[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
    private int countRound = 2;
    public ZhongDuSkill(int level) : base(level) { }
    public override String Desc() {
        return String.Format(desc, perValue[(level - 1)], countRound);
    }
    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.Xixue) {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Magic)) {
                // Level 5 on a 400 hit gives 400*50/100/2 = 100 per round.
                var value = target.value * perValue[(level - 1)] / 100 / countRound;
                battle.GetDamage(target.beCaster).AddTipTarget(target.beCaster, name).buff = new LiuXueBuff(name, target.beCaster, value, 0, countRound);
                UnityEngine.Debug.Log(owner.name + " 施放技能 " + Title());
            }
        }
    }
}
