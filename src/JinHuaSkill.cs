/*
 * Skill that acts at every RoundStart, with no Mp or buff check. It heals the owner by a
 * level-based percent of its max HP and attaches a JinHuaBuff. This happens while no JinHuaBuff is
 * active or the active one has fewer layers than maxValue.
 */
using UnityEngine;

class JinHuaSkill : Skill {
    int[] value = new int[]{
        10, 12, 14, 16, 18, 20, 22, 24, 26, 28
    };
    int[] maxValue = new int[]{
        5, 5, 5, 5, 5, 5, 5, 5, 5, 5
    };
    public JinHuaSkill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, value[level - 1], maxValue[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.RoundStart)
        {
            var buff = owner.GetActiveBuff(typeof(JinHuaBuff));
            if (buff == null || buff.layerNum < maxValue[level - 1])
            {
                // Level 1 with 500 max HP heals 500 * 10 / 100 = 50.
                battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Heal, owner.GetTotalHpMax(false) * value[level - 1] / 100, name, "Heal", "Attack").buff = new JinHuaBuff(owner, value[level - 1], value[level - 1]);
                Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
            }
        }
    }
}
