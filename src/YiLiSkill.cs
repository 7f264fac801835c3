/*
 * On YiLi, when the cooldown is full and a hit would drop the struck role to 0 HP or below, turns
 * that hit into a heal. It changes the type to Heal, renames it, passes the level's percent to
 * UpdateValue and restarts the cooldown. BattleRoundEnd refills startRound one step at a time, so
 * with Init's values it takes two round ends to recharge.
 */
using System;

public class YiLiSkill : Skill {
    private int startRound;
    private int countRound;
    private int[] per = new int[] { 50, 60, 70, 80, 90, 100, 110, 120, 130, 140 } ;
    public YiLiSkill(int level) : base(level) { }


    public override void Init() {
        this.startRound = 2;
        this.countRound = 2;
    }

    public override String Desc() {
        return String.Format(desc, startRound, countRound, per[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.BattleRoundEnd) {
            if (this.startRound < this.countRound) {
                this.startRound++;
            }
        }
        else if (actionTime == ActionTime.YiLi) {
            if (startRound == countRound) {
                if (target.canTriggerSkill(owner, false, DamageTarget.Type.Xuruo)) {
                    var value = target.beCaster.Hp - 1;
                    // A hit is lethal when its value exceeds HP minus 1; a 500 hit on 500 HP
                    // qualifies.
                    if (target.value > value) {
                        target.desc = name;
                        target.type = DamageTarget.Type.Heal;
                        target.UpdateValue(per[(level - 1)]);
                        startRound = 0;
                    }
                }
            }
        }
    }
}
