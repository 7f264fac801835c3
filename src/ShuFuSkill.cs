/*
 * Keeps a cooldown counter that climbs by one on each BattleRoundEnd, up to countRound. Only when
 * the counter equals countRound can a crit action time fire. Firing resets the counter to 0,
 * raises the hit and puts a one-round HunmiBuff on the struck role.
 */
using System;

public class ShuFuSkill : Skill {
    private int startRound;
    private int countRound;
    private BattleModel battle;
    private int[] damagePer = new int[] { 10, 15, 20, 25, 30, 35, 40, 45, 50, 55 };
    public ShuFuSkill(int level) : base(level) { }


    public override void Init() {
        // Both counters start at 3, so the skill is ready at battle start; after firing it needs
        // three round ends to recharge.
        startRound = 3;
        countRound = 3;
    }

    public override string Desc() {
        return String.Format(desc, startRound, countRound, damagePer[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        this.battle = battle;
        if (actionTime == ActionTime.BattleRoundEnd) {
            if (startRound < countRound) {
                startRound++;
            }
        }
        else if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit) {
            if (startRound == countRound) {
                // The reset comes before the trigger check, so a crit that fails canTriggerSkill
                // also restarts the wait.
                startRound = 0;
                if (target.canTriggerSkill(owner, true, DamageTarget.Type.Magic)) {
                    target.UpdateValue(100 + damagePer[(level - 1)]);
                    target.buff = new HunmiBuff(target.beCaster, 1);
                    UnityEngine.Debug.Log(String.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
                }
            }
        }
    }
}
