/*
 * When its counter has reached countRound, the owner's next qualifying physical hit gains a share
 * of the caster's max HP as flat extra damage. That resets the counter, and each battle round end
 * adds one back.
 */
using UnityEngine;

public class ChuijiSkill: Skill
{
    private int[] damagePer = {12, 14, 16, 18, 20, 22, 24, 26, 28, 30};
    int startRound = 2; // 起始回合
    int countRound = 2; // 间隔回合数
    int curRound;

    public ChuijiSkill(int level): base(level) {
    }

    public override void Init() {
        curRound = startRound;
    }

    public override string Desc() {
        return string.Format(desc, curRound, countRound, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.BattleRoundEnd) {
            if (curRound < countRound) {
                curRound++;
            }
        } else if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit) {
            // Entries with deriveFrom set, such as revival heals, are skipped, and the counter is
            // spent only on a hit that passes the check.
            if (target.deriveFrom == null && target.canTriggerSkill(owner, roundCheck: true, DamageTarget.Type.Physic)) {
                if (curRound == countRound) {
                    curRound = 0;
                    // Caster max HP 3000 at level 1 adds 3000*12/100 = 360.
                    target.value += target.caster.GetTotalHpMax() * damagePer[level - 1] / 100;
                    Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
                }
            }
        }
    }
}
