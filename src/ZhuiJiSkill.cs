/*
 * On Xixue, when a hit would bring the struck role to 0 HP or below, rolls for an extra attack by
 * incrementing battle.attackTimes. hadTrigger blocks further rolls until the next ACrit. ACrit
 * clears it and adds a tip entry for the owner, so at most one extra attack is granted per cycle.
 */
using System;

class ZhuiJiSkill : Skill {
    private int[] perValue = new int[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
    private bool hadTrigger;

    public ZhuiJiSkill(int level) : base(level) { }

    public override void Init() {
        this.hadTrigger = false;
    }
    public override String Desc() {
        return String.Format(desc, perValue[(level - 1)]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.Xixue) {
            if (!hadTrigger) {
                if (target.canTriggerSkill(owner, true, DamageTarget.Type.Magic)) {
                    // The lethal check uses current HP, so a 200 hit against 200 HP passes.
                    if (target.beCaster.Hp <= target.value) {
                        if (RandomUtil.Rand(0, 100) < perValue[(level - 1)]) {
                            battle.attackTimes++;
                            hadTrigger = true;
                            UnityEngine.Debug.Log(String.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
                        }
                    }
                }
            }
        }
        else if (actionTime == ActionTime.ACrit) {
            if (hadTrigger) {
                hadTrigger = false;
                battle.GetDamage(owner).AddTipTarget(owner, name);
            }
        }
    }
}
