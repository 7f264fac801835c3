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
                    // Scales the hit by the level percentage, e.g. level 1 gives 110 and level 10
                    // gives 200.
                    target.UpdateValue(damagePer[level-1]);
                    target.effect = "Magic";
                    Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
                    // Passed on after the hit is rewritten, so whatever TryMouLue does works from
                    // the magic version.
                    TryMouLue(actionTime, owner, battle, target, null);
                }
                break;
        }
    }
}
public class JiHuoSkill : Skill {
    /// <summary>
    /// Countdown toward the trigger. It fires only when it equals countRound, so starting at
    /// startRound (3) lets it fire on the first eligible moment.
    /// </summary>
    int curRound;
    int[] damagePer = new int[]{
        10, 20, 30, 40, 50, 60, 70, 80, 90, 100
    };
    int startRound = 3;
    int countRound = 3;

    public JiHuoSkill(int level) : base(level) { }

    public override void Init()
    {
        curRound = startRound;
    }
    public override string Desc() {
        return string.Format(desc, curRound, countRound, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.BattleRoundEnd)
        {
            // Climbs one step per battle round and stops at countRound, so missed turns never bank
            // extra charges.
            if (curRound < countRound)
            {
                curRound++;
            }
        }
        else if (actionTime == ActionTime.RoundStart || actionTime == ActionTime.MouLue)
        {
            if (curRound == countRound
                && owner.GetActiveBuff(typeof(ChenMoBuff)) == null
                && owner.GetActiveBuff(typeof(HunmiBuff)) == null)
            {
                // Takes the first entry of the lowest-HP enemy list. An empty list would throw
                // here.
                var target2 = battle.GetMinHpEnemys(owner)[0];
                battle.GetDamage(owner).AddTarget(target2, DamageTarget.Type.Desc, 0, name, "", "Attack").buff = new JihuoBuff(target2, damagePer[level - 1]);
                TryMouLue(actionTime, owner, battle, target, null);
                // Resets the cooldown, so with countRound 3 the next trigger needs three round
                // ends.
                curRound = 0;
            }
        }
    }
}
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
                // Despite the name, this is the current HP percent. The bonus grows with missing
                // HP.
                int moreHp = owner.Hp*100/owner.GetTotalHpMax(true);
                // At 40% HP and level 5 (1.0), this gives (100-40)*1 = 60, so the hit becomes 160.
                int moreAttack = (int)((100-moreHp) * addPer[level-1]);
                target.UpdateValue(100 + moreAttack);

                Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", target.caster.name, target.beCaster.name, Title()));
            }
        }
    }
}
public class JianshangSkill : Skill {
    int[] damagePer = new int[]{
        8, 16, 24, 32, 40, 48, 56, 64, 72, 80
    };
    public JianshangSkill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (
            actionTime == ActionTime.CalDamage &&
            target.canTriggerSkill(owner, false, DamageTarget.Type.Physic)
        ) {
            // Puts a curse on the attacker. The value passed is 100 minus the level percent, e.g.
            // 92 at level 1.
            battle.GetDamage(target.caster).AddTipTarget(target.caster, name).buff = new ZuzhouBuff(target.caster, 100 - damagePer[level - 1]);
            Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", owner.name, target.caster.name, Title()));
        }
    }
}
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
            // Stacks are capped by maxValue (5). Once capped, both the heal and the new stack are
            // skipped.
            if (buff == null || buff.layerNum < maxValue[level - 1])
            {
                // Heals a percent of max HP (excluding the bonus from the false flag), e.g. 10% of
                // 1000 gives 100.
                battle.GetDamage(owner).AddTarget(owner, DamageTarget.Type.Heal, owner.GetTotalHpMax(false) * value[level - 1] / 100, name, "Heal", "Attack").buff = new JinHuaBuff(owner, value[level - 1], value[level - 1]);
                Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
            }
        }
    }
}
class JingHuaSkill : Skill {
    int[] hpPer = new int[]{
        5, 10, 15, 20, 25, 30, 35, 40, 45, 50
    };
    public JingHuaSkill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, hpPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if ((actionTime == ActionTime.RoundStart || actionTime == ActionTime.MouLue) &&
            owner.GetActiveBuff(typeof(ChenMoBuff)) == null &&
            owner.GetActiveBuff(typeof(HunmiBuff)) == null
        ) {
            var damageModel = battle.GetDamage(owner);
            var targets = battle.GetRandomEnemys(owner, 1);
            if (targets.Count > 0) {
                damageModel.AddTarget(targets[0], DamageTarget.Type.Desc, 0, name, "JingHua", "Attack");
                // Removes only the first active, positive, non-passive buff. The heal is granted
                // only if one was found, and the break stops after one.
                foreach (var _buff in targets[0].buffs) {
                    if (_buff.isActive && _buff.isPositive && !_buff.isPassiv) {
                        // The loop breaks right after Finish, so the enumeration does not continue
                        // past the change.
                        _buff.Finish();
                        damageModel.AddTarget(owner, DamageTarget.Type.Heal, owner.GetTotalHpMax(true) * hpPer[level - 1] / 100, name, "Heal", "Attack");
                        break;
                    }
                }

                TryMouLue(actionTime, owner, battle, target, null);
            }
        }
    }
}
