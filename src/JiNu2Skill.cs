/*
 * On ACrit or BCrit, when the hit passes a physical trigger check, raises its value by an amount
 * that grows with the owner's missing health times the level factor; nothing is kept between
 * calls.
 */
using UnityEngine;

public class JiNu2Skill : Skill {
    float[] addPer = new float[]{
        0.2f, 0.4f, 0.6f, 0.8f, 1f, 1.2f, 1.4f, 1.6f, 1.8f, 2f
    };

    public JiNu2Skill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, addPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit)
        {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Physic))
            {
                // The current HP percent. The bonus grows with missing HP.
                int hpPer = owner.Hp*100/owner.GetTotalHpMax(true);
                // At 40% HP and level 5 (1.0), this gives (100-40)*1 = 60, so the hit becomes 160.
                int moreAttack = (int)((100-hpPer) * addPer[level-1]);
                // At full health moreAttack is 0, so the hit stays at 100 percent; at level 10 and
                // 1% health it reaches 100 + 99 * 2 = 298.
                target.UpdateValue(100 + moreAttack);

                Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
            }
        }
    }
}
