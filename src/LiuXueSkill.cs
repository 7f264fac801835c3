/*
 * On the Xixue action time, queues a LiuXueBuff on the struck role that spreads part of the hit
 * over countRound rounds. The buff is attached to a tip entry in that role's own damage record.
 */
using System;

class LiuXueSkill : Skill {
    private int[] perValue = new int[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
    private int countRound = 2;
    public LiuXueSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, perValue[(level - 1)], countRound);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.Xixue) {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Magic)) {
                // Per-round amount is the hit value times the level's percent, then divided across
                // the rounds; a 300 hit at level 3 gives 300*30/100/2 = 45.
                var value = target.value * perValue[(level - 1)] / 100 / countRound;
                battle.GetDamage(target.beCaster).AddTipTarget(target.beCaster, name).buff = new LiuXueBuff(name, target.beCaster, value, 0, countRound);
                UnityEngine.Debug.Log(owner.name + " 施放技能 " + Title());
            }
        }
    }
}
