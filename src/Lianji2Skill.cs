/*
 * Passive skill with two effects. At RoundStart it always adds one attack unless the owner has
 * HunmiBuff. At ACrit it updates every underived hit it may trigger on with damagePer and turns
 * that hit into a shot.
 */
using UnityEngine;

class Lianji2Skill : Skill {
    int[] damagePer = new int[]{
        55, 60, 65, 70, 75, 80, 85, 90, 95, 100
    };
    public Lianji2Skill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.RoundStart)
        {
            if(owner.GetActiveBuff(typeof(HunmiBuff)) == null)
            {
                Debug.Log(owner.name + " 施放技能 " + Title());
                battle.attackTimes++;
            }
        }
        else if (actionTime == ActionTime.ACrit)
        {
            if (
                target.deriveFrom == null &&
                target.canTriggerSkill(owner, true, DamageTarget.Type.Shoot)
            ) {
                // Every attack becomes a shot at a reduced percent, e.g. 55% at level 1.
                target.UpdateValue(damagePer[level - 1]);
                // The effect is set after the value update, so handlers that run later see a Shoot
                // hit.
                target.effect = "Shoot";
            }
        }
    }
}
