/*
 * When the round counter has reached countRound and a dying owner has a DyingBuff but no
 * ChaoDuBuff, the skill queues a heal of a share of max HP. It then sets HP to 1 and restarts the
 * counter. Each battle round end adds one back, up to countRound.
 */
using UnityEngine;

// 重生2
public class Chongsheng2Skill : Skill
{
    int startRound; // 起始回合
    int countRound; // 间隔回合数
    private BattleModel battle;
    private int[] hpPer = { 40, 45, 50, 55, 60, 65, 70, 75, 80, 85 };

    public Chongsheng2Skill(int level) : base(level)
    {
    }

    public override void Init()
    {
        // startRound serves as the running counter; setting both to 3 makes the first revival
        // available at once.
        startRound = 3;
        countRound = 3;
    }

    public override string Desc()
    {
        return string.Format(desc, hpPer[level - 1], startRound, countRound);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        this.battle = battle;

        if (actionTime == ActionTime.BattleRoundEnd)
        {
            if (startRound < countRound)
            {
                startRound++;
            }
        }
        else if (actionTime == ActionTime.Dying)
        {
            if (startRound == countRound && owner.GetActiveBuff(typeof(DyingBuff)) != null && owner.GetActiveBuff(typeof(ChaoDuBuff)) == null)
            {
                Debug.Log(owner.name + " 施放技能 " + Title());
                // Level 1 with max HP 2000 queues a 2000*40/100 = 800 heal. Setting deriveFrom
                // marks the entry as skill-derived, and ChuijiSkill skips entries with deriveFrom
                // set.
                battle.GetDamage(owner)
                    .AddTarget(owner, DamageTarget.Type.Heal, owner.GetTotalHpMax() * hpPer[level - 1] / 100, name, action: "Heal").deriveFrom = this;
                owner.Hp = 1;
                startRound = 0;
            }
        }
    }
}
