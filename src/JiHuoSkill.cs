/// <summary>
/// Skill driven by a round counter. curRound starts at startRound and rises by one per
/// BattleRoundEnd up to countRound. When it equals countRound at RoundStart or MouLue, and the
/// owner has no ChenMoBuff or HunmiBuff, the first role from battle.GetMinHpEnemys gets a JihuoBuff
/// with the level's value. The skill then calls TryMouLue and resets the counter.
/// </summary>
public class JiHuoSkill : Skill {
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
                var minHpEnemy = battle.GetMinHpEnemys(owner)[0];
                battle.GetDamage(owner).AddTarget(minHpEnemy, DamageTarget.Type.Desc, 0, name, "", "Attack").buff = new JihuoBuff(minHpEnemy, damagePer[level - 1]);
                TryMouLue(actionTime, owner, battle, target, null);
                // From zero, three BattleRoundEnd calls bring curRound back to countRound, so the
                // next trigger comes three rounds later.
                curRound = 0;
            }
        }
    }
}
