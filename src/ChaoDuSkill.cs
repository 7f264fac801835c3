/*
 * At round start, once its counter has reached countRound and the owner has no active ChenMoBuff
 * or HunmiBuff, puts a ChaoDuBuff on each of the lowest-HP enemies and resets the counter to zero.
 * Each battle round end then adds one, up to countRound.
 */
using UnityEngine;

class ChaoDuSkill: Skill
{
    private int[] perValue = { 7, 14, 21, 28, 35, 42, 49, 56, 63, 70 };
    int startRound = 2; // 起始回合
    int countRound = 2; // 间隔回合数
    int curRound;

    public ChaoDuSkill(int level): base(level) {
    }

    public override void Init() {
        // Starting at countRound makes the skill ready on the first round start.
        curRound = startRound;  // 默认计数回合
    }

    public override string Desc() {
        return string.Format(desc, curRound, countRound, perValue[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.BattleRoundEnd) {
            if (curRound < countRound) {
                curRound++;
            }
        } else if (actionTime == ActionTime.RoundStart) {
            if (curRound == countRound && owner.GetActiveBuff(typeof(ChenMoBuff)) == null && owner.GetActiveBuff(typeof(HunmiBuff)) == null) {
                Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
                DamageModel damage = battle.GetDamage(owner);
                foreach (Role beTarget in battle.GetMinHpEnemys(owner)) {
                    // Each buff gets 100 minus the level's percent, for example 93 at level 1 and
                    // 30 at level 10; the damage entry itself carries a value of 0.
                    damage.AddTarget(beTarget, DamageTarget.Type.Desc, 0, name, "LiuXue").buff = new ChaoDuBuff(beTarget, 100 - perValue[level - 1]);
                }
                TryMouLue(actionTime, owner, battle, target);
                // From 0, two battle round ends bring the counter back to 2, so it is ready again
                // two rounds later.
                curRound = 0;
            }
        }
    }
}
