/*
 * Passive skill that may add one extra attack at each RoundStart, rolling against triggerPer for
 * the level. The HunmiBuff check comes before Rand in the && chain, so an owner with that buff
 * never rolls at all.
 */
using UnityEngine;

class LianjiSkill : Skill {
    int[] triggerPer = new int[]{
        10, 20, 30, 40, 50, 60, 70, 80, 90, 100
    };
    public LianjiSkill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, triggerPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.RoundStart && owner.GetActiveBuff(typeof(HunmiBuff)) == null &&
            RandomUtil.Rand(0, 100) < triggerPer[level - 1])
        {
            Debug.Log(owner.name + " 施放技能 " + Title());
            // Gives the battle one extra attack this turn.
            battle.attackTimes++;
        }
    }
}
