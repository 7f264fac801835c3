/*
 * At round start the owner gets a passive BeiCiBuff through a tip entry on its own damage model.
 * On ACrit, hits that pass the crit check go through UpdateValue with the level's percent, from
 * 110 up to 200.
 */
using UnityEngine;

public class BeiCi2Skill: Skill
{
    private int[] damagePer = {110 , 120, 130, 140, 150, 160, 170, 180, 190, 200};

    public BeiCi2Skill(int level): base(level) {
    }

    public override string Desc() {
        return string.Format(desc, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.RoundStart) {
            Debug.Log(owner.name + " 施放技能 " + Title());
            // The tip target is the owner itself, so the buff lands on the caster.
            DamageTarget dt = battle.GetDamage(owner).AddTipTarget(owner, name);
            dt.buff = new BeiCiBuff(owner);
            dt.buff.isPassiv = true;
        } else if (actionTime == ActionTime.ACrit) {
            if (target.canTriggerSkill(owner, roundCheck: true, DamageTarget.Type.Crit)) {
                target.UpdateValue(damagePer[level - 1]);
            }
        }
    }
}
