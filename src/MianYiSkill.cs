/*
 * Passive skill that, when an AddBuff call carries a HunmiBuff, rolls against triggerPer and on
 * success clears target.buff and adds a tip with the skill name on the owner.
 */
using UnityEngine;

class MianYiSkill : Skill {
    int[] triggerPer = new int[]{
        10, 20, 30, 40, 50, 60, 70, 80, 90, 100
    };
    public MianYiSkill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, triggerPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        // GetType equality matches HunmiBuff exactly, so subclasses of it are not caught.
        if (
            actionTime == ActionTime.AddBuff &&
            target.buff.GetType() == typeof(HunmiBuff) &&
            RandomUtil.Rand(0, 100) < triggerPer[level - 1]
        ) {
            Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
            // Clearing the buff cancels the stun before it is applied.
            target.buff = null;
            battle.GetDamage(owner).AddTipTarget(owner, name);
        }
    }
}
