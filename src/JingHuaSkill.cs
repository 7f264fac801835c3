/// <summary>
/// At RoundStart or MouLue, unless the owner has ChenMoBuff or HunmiBuff, the skill marks one
/// random enemy with a zero-value entry. It finishes the first of that enemy's buffs that is
/// active, positive and not passive. When such a buff is found, it also heals the owner by hpPer
/// percent of max HP.
/// </summary>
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
                // The break ends the loop after one match, so each trigger removes at most one
                // buff and adds at most one heal.
                foreach (var buff in targets[0].buffs) {
                    if (buff.isActive && buff.isPositive && !buff.isPassiv) {
                        buff.Finish();
                        damageModel.AddTarget(owner, DamageTarget.Type.Heal, owner.GetTotalHpMax(true) * hpPer[level - 1] / 100, name, "Heal", "Attack");
                        break;
                    }
                }

                // Runs only when an enemy was found.
                TryMouLue(actionTime, owner, battle, target, null);
            }
        }
    }
}
