/*
 * On a crit action time, raises the hit when the struck role has more current HP than the
 * attacker, passing the level's entry of 110 to 200 to UpdateValue. When HP is equal, the hit does
 * not change.
 */
using System;

public class YongQiSkill : Skill {
    private int[] damagePer = new int[] { 110, 120, 130, 140, 150, 160, 170, 180, 190, 200 };
    public YongQiSkill(int level) : base(level) { }

    public override String Desc() {
        return String.Format(desc, damagePer[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit) {
            if (target.canTriggerSkill(owner, true, DamageTarget.Type.Magic)) {
                if (target.beCaster.Hp > target.caster.Hp) {
                    target.UpdateValue(damagePer[(level - 1)]);
                    UnityEngine.Debug.Log(String.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
                }
            }
        }
    }
}
