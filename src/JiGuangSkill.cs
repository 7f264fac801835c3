/*
 * Skill that, at ACrit, BCrit or MouLue, takes over the existing hit instead of adding one. When
 * the owner has no ChenMoBuff and target.canTriggerSkill allows a magic trigger, it retypes the
 * hit as magic and rescales it by a level-based value. It shows the hit with the Magic effect and
 * calls TryMouLue.
 */
using UnityEngine;

public class JiGuangSkill : Skill {
    int[] damagePer = new int[]{
        110, 120, 130, 140, 150, 160, 170, 180, 190, 200
    };

    public JiGuangSkill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        switch (actionTime)
        {
            case ActionTime.ACrit:
            case ActionTime.BCrit:
            case ActionTime.MouLue:
                if (owner.GetActiveBuff(typeof(ChenMoBuff)) == null && target.canTriggerSkill(owner, true, DamageTarget.Type.Magic))
                {
                    target.type = DamageTarget.Type.Magic;
                    // Level 1 passes 110 and level 10 passes 200 to UpdateValue.
                    target.UpdateValue(damagePer[level-1]);
                    target.effect = "Magic";
                    Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
                    TryMouLue(actionTime, owner, battle, target, null);
                }
                break;
        }
    }
}
