/*
 * On the crit action times the skill rolls only once per unbroken run of crit-phase calls. On
 * success it gives the owner a JihuoBuff with the negated level value; any other action time
 * rearms the roll.
 */
using UnityEngine;

public class ChaofengSkill: Skill
{
    private bool hadExecute;
    private int[] triggerPer = { 28, 36, 44, 52, 60, 68, 76, 84, 92, 100 };
    private int[] value = { 10, 15, 20, 25, 30, 35, 40, 45, 50, 55 };

    public ChaofengSkill(int level): base(level) {
    }

    public override string Desc() {
        return string.Format(desc, triggerPer[level - 1], value[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        if (actionTime == ActionTime.ACrit || actionTime == ActionTime.BCrit) {
            if (!hadExecute) {
                // The flag is set before rolling, so a failed roll also uses up the chance until a
                // non-crit action time clears it.
                hadExecute = true;
                if (RandomUtil.Rand(0, 100) < triggerPer[level - 1]) {
                    Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
                    DamageTarget dt = battle.GetDamage(owner).AddTipTarget(owner, name);
                    dt.buff = new JihuoBuff(owner, -value[level - 1]);
                }
            }
        } else {
            hadExecute = false;
        }
    }
}
