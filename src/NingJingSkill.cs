using UnityEngine;

/// <summary>
/// Group heal on a cooldown. At RoundStart or MouLue, unless the owner has ChenMoBuff or HunmiBuff,
/// it heals every friend by perValue percent of its max HP. This happens when curRound has reached
/// countRound or curLastRound is above zero. A trigger at full count resets curRound, and every
/// trigger raises curLastRound. BattleRoundEnd moves curRound back up toward countRound.
/// </summary>
class NingJingSkill : Skill
{
    private int curRound;
    private int countRound;
    private int curLastRound;
    private int countLastRound;
    private int[] perValue = new int[]{
        5,6,7,8,9,10,11,12,13,14
    };

    public NingJingSkill(int level) : base(level) { }

    public override void Init()
    {
        curRound = 3;
        countRound = 3;
        curLastRound = 0;
        countLastRound = 2;
    }
    public override string Desc()
    {
        return string.Format(desc, curRound, countRound, countLastRound, perValue[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.BattleRoundEnd)
        {
            if (curRound < countRound) curRound++;
            // Example: a trigger sets curLastRound to 1, so the next start heals again and makes
            // it 2; the following BattleRoundEnd then clears it.
            if (curLastRound >= countLastRound) curLastRound = 0;
        }
        else if (actionTime == ActionTime.RoundStart || actionTime == ActionTime.MouLue)
        {
            if (
                (curRound == countRound || curLastRound > 0)
                && owner.GetActiveBuff(typeof(ChenMoBuff))==null && owner.GetActiveBuff(typeof(HunmiBuff)) == null
            ) {
                var damageModel = battle.GetDamage(owner);
                foreach (var friend in battle.GetAllFriends(owner))
                {
                    damageModel.AddTarget(friend, DamageTarget.Type.Heal, friend.GetTotalHpMax(true) * perValue[level - 1] / 100, name, "Heal", "Attack");
                }
                Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
                TryMouLue(actionTime, owner, battle, target, null);
                if (curRound == countRound) curRound = 0;
                curLastRound++;
            }
        }
    }
}
