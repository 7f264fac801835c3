/*
 * Passive skill that, at ACrit or BCrit, boosts a physical hit the owner makes while its Hp, as a
 * whole percent of max health, is at or under hpPer for the level.
 */
using UnityEngine;

public class JiNuSkill : Skill {
    int[] hpPer = new int[]{
        35, 40, 45, 50, 55, 60, 65, 70, 75, 80
    };
    int[] damagePer = new int[]{
        30, 35, 40, 45, 50, 55, 60, 65, 70, 75
    };
    public JiNuSkill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, hpPer[level - 1], damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit)
        {
            // Integer division truncates, so 349 of 1000 Hp counts as 34 and passes the level 1
            // limit of 35.
            if (
                target.canTriggerSkill(owner, true, DamageTarget.Type.Physic) &&
                owner.Hp*100/owner.GetTotalHpMax(true) <= hpPer[level - 1]
            ) {
                // Base 100 plus the bonus, e.g. level 1 gives 130.
                target.UpdateValue(100 + damagePer[level - 1]);

                Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
            }
        }
    }
}
