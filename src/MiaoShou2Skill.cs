/*
 * On the Xuruo action time, a qualifying heal target may, on a level-based chance, get a value
 * boost, be flagged as a crit and receive a HuiFuBuff lasting two rounds.
 */
using System;

class MiaoShou2Skill : Skill {
    int[] triggerPer = new int[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
    int healPer = 100;
    int recoverPer = 20;

    public MiaoShou2Skill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, triggerPer[(level - 1)], healPer, recoverPer);
    }
    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.Xuruo) {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Heal)) {
                // Chance check is a roll below the level's entry, for example below 30 at level 3.
                if (RandomUtil.Rand(0, 100) < triggerPer[(level - 1)]) {
                    target.UpdateValue(100 + healPer);
                    target.isCrit = true;
                    // Computed after UpdateValue, so the buff uses the boosted value: 20 percent
                    // of it, split over 2 rounds.
                    target.buff = new HuiFuBuff(owner, target.value * recoverPer / 100 / 2, 0, 2);
                    UnityEngine.Debug.Log(String.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
                }
            }
        }
    }
}
