using UnityEngine;

public class JujiSkill : Skill {
    int[] damagePer = new int[]{
        99, 108, 117, 126, 135, 144, 153, 162, 171, 180
    };

    public JujiSkill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.SetTarget)
        {
            var dms = battle.GetDamage(owner);
            // Drops the normal targets, then attacks every lowest-HP enemy instead.
            dms.targets.Clear();
            foreach (var _target in battle.GetMinHpEnemys(owner))
            {
                // With 200 AP at level 1, 200*99/100 gives 198.
                var value = (int)(owner.GetTotalAp() * damagePer[level - 1] / 100);
                dms.AddAttackTarget(_target, value).effect = "Shoot";
            }
        }
    }
}
class LianJieSkill : Skill {
    int[] selfValue = new int[]{
        75, 70, 65, 60, 55, 50, 45, 40, 35, 30
    };
    int[] otherValue = new int[]{
        20, 20, 20, 20, 20, 20, 20, 20, 20, 20
    };
    public LianJieSkill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, selfValue[level - 1], otherValue[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (
            actionTime == ActionTime.CalDamage &&
            target.deriveFrom?.GetType() != GetType() &&
            target.canTriggerSkill(owner, false, DamageTarget.Type.Physic)
        ) {
            var friends = battle.GetRandomFriends(owner, 2);
            if (friends.Count > 0) {
                var dms = battle.GetDamage(target.caster);
                foreach (var _target in friends) {
                    // Each friend takes its even share of 20% of the hit. For 1000 damage shared
                    // by 2 friends, each takes 100. Tagged deriveFrom to block recursion.
                    dms.AddTarget(_target, DamageTarget.Type.DOT, target.value * otherValue[level - 1] / 100 / friends.Count, name, "LiuXue", "Attack").deriveFrom = this;
                }
                // The owner keeps selfValue percent. With no friends, the share that would have
                // gone out is kept too, so 75 + 20 = 95 at level 1.
                target.UpdateValue(selfValue[level - 1]);
            } else {
                target.UpdateValue(selfValue[level - 1] + otherValue[level - 1]);
            }
            Debug.Log(owner.name + " 施放技能 " + Title());
        }
    }
}
class LianjiSkill : Skill {
    int[] triggerPer = new int[]{
        10, 20, 30, 40, 50, 60, 70, 80, 90, 100
    };
    public LianjiSkill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, triggerPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.RoundStart && owner.GetActiveBuff(typeof(HunmiBuff)) == null &&
            RandomUtil.Rand(0, 100) < triggerPer[level - 1])
        {
            Debug.Log(owner.name + " 施放技能 " + Title());
            // Gives the battle one extra attack this turn.
            battle.attackTimes++;
        }
    }
}
class Lianji2Skill : Skill {
    int[] damagePer = new int[]{
        55, 60, 65, 70, 75, 80, 85, 90, 95, 100
    };
    public Lianji2Skill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (actionTime == ActionTime.RoundStart)
        {
            if(owner.GetActiveBuff(typeof(HunmiBuff)) == null)
            {
                Debug.Log(owner.name + " 施放技能 " + Title());
                battle.attackTimes++;
            }
        }
        else if (actionTime == ActionTime.ACrit)
        {
            if (
                target.deriveFrom == null &&
                target.canTriggerSkill(owner, true, DamageTarget.Type.Shoot)
            ) {
                // Every attack becomes a shot at a reduced percent, e.g. 55% at level 1.
                target.UpdateValue(damagePer[level - 1]);
                target.effect = "Shoot";
            }
        }
    }
}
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
public class MpSkill : Skill {
    int attack = 10;
    int beAttackMin = 4, beAttackMax = 50;

    public MpSkill(int level) : base(level) { }

    public override void Init()
    {

    }

    public override string Desc() {
        return string.Format(desc, attack, beAttackMin, beAttackMax);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        // Rage is gained only when the talent skill is a NuJiSkill, since the cap comes from its
        // requestMp.
        if (owner.talentSkill == null || !(owner.talentSkill is NuJiSkill))
        {
            return;
        }
        var nuji = owner.talentSkill as NuJiSkill;
        if (actionTime == ActionTime.AttackCount) {
            owner.Mp += attack;
            if (owner.Mp > nuji.requestMp) owner.Mp = nuji.requestMp;
        }
        else if (actionTime == ActionTime.YiLi && target.canTriggerSkill(owner, false, DamageTarget.Type.YiLi))
        {
            // Rage gained from a hit taken is its percent of max HP, clamped to 4..50. For
            // example, a 2% hit gives 4 and a 70% hit gives 50.
            var percent = target.value * 100 / owner.GetTotalHpMax(true);
            if (percent < beAttackMin)
            {
                owner.Mp += beAttackMin;
            }
            else if (percent > beAttackMax)
            {
                owner.Mp += beAttackMax;
            }
            else
            {
                owner.Mp += percent;
            }
            // Capped at requestMp, so rage never exceeds the amount needed to spend.
            if (owner.Mp > nuji.requestMp)
            {
                owner.Mp = nuji.requestMp;
            }
        }
    }
}
public class MuXuanSkill : Skill {
    int[] triggerPer = new int[]{
        7, 14, 21, 28, 35, 42, 49, 56, 63, 70
    };
    public MuXuanSkill(int level) : base(level) { }

    public override string Desc() {
        return string.Format(desc, triggerPer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        if (
            actionTime == ActionTime.CalDamage &&
            target.canTriggerSkill(owner, false, DamageTarget.Type.Shoot) &&
            RandomUtil.Rand(0, 100) < triggerPer[level - 1]
        ) {
            // The attacker is stunned for one round.
            battle.GetDamage(target.caster).AddTipTarget(target.caster, name).buff = new HunmiBuff(target.caster, 1);
            Debug.Log(string.Format("{0} 对 {1} 施放技能 {2}", owner.name, target.caster.name, Title()));
        }
    }
}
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
            // Limits the follow-up window: after countLastRound casts, the window closes at round
            // end.
            if (curLastRound >= countLastRound) curLastRound = 0;
        }
        else if (actionTime == ActionTime.RoundStart || actionTime == ActionTime.MouLue)
        {
            if (
                (curRound == countRound || curLastRound > 0)
                && owner.GetActiveBuff(typeof(ChenMoBuff))==null && owner.GetActiveBuff(typeof(HunmiBuff)) == null
            ) {
                var damageModel = battle.GetDamage(owner);
                foreach (var target2 in battle.GetAllFriends(owner))
                {
                    // Each ally is healed by a percent of its own max HP.
                    damageModel.AddTarget(target2, DamageTarget.Type.Heal, target2.GetTotalHpMax(true) * perValue[level - 1] / 100, name, "Heal", "Attack");
                }
                Debug.Log(string.Format("{0} 施放技能 {1}", owner.name, Title()));
                TryMouLue(actionTime, owner, battle, target, null);
                // Only the cast that spent the cooldown resets it. Follow-up casts leave it alone.
                if (curRound == countRound) curRound = 0;
                curLastRound++;
            }
        }
    }
}
public class NuJiSkill : Skill {
    public NuJiSkill(int level) : base(level) { }

    /// <summary>
    /// Rage numbers come from Init, not from saved data.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public int startMp = 0;
    [Newtonsoft.Json.JsonIgnore]
    public int requestMp = 0;

    public override int ScorePerLevel()
    {
        return 60;
    }
    public override int Score()
    {
        // For example, level 3 gives 180.
        return level * ScorePerLevel();
    }
}
public class ZhuanZhuSkill : NuJiSkill {
    int[] perValue = new int[]{
        30, 35, 40, 45, 50, 55, 60, 65, 70, 75
    };
    /// <summary>
    /// Cached so that Desc can show live rage. It stays null until the first Action call.
    /// </summary>
    Role owner;
    bool hadTrigger;
    public ZhuanZhuSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 40;
        requestMp = 80;
        hadTrigger = false;
    }

    public override string Desc() {
        return string.Format(desc, owner==null?startMp:owner.Mp, requestMp, perValue[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        this.owner = owner;
        if (actionTime == ActionTime.YeZhan)
        {
            // Rage given at battle start. The view is refreshed so the bar shows it.
            owner.Mp += startMp;
            battle.vc.FindRoleNode(owner).GetComponent<BattleRoleVC>().Refresh();
        }
        else if (actionTime == ActionTime.RoundStart)
        {
            if (
                owner.GetActiveBuff(typeof(ChenMoBuff)) == null &&
                owner.GetActiveBuff(typeof(HunmiBuff)) == null &&
                owner.Mp >= requestMp
            ) {
                owner.Mp = 0;
                hadTrigger = true;
                // Spends all rage for four extra attacks this turn. hadTrigger marks these attacks
                // as bonus hits until RoundEnd.
                battle.attackTimes += 4;
            }
        }
        else if (actionTime == ActionTime.ACrit)
        {
            if (
                hadTrigger &&
                target.deriveFrom == null &&
                target.canTriggerSkill(owner, true, DamageTarget.Type.Physic)
            ) {
                target.UpdateValue(perValue[level - 1]);
                target.effect = "Shoot";
            }
        }
        else if (actionTime == ActionTime.RoundEnd)
        {
            hadTrigger = false;
        }
    }
}
public class BaoTouSkill : NuJiSkill {
    int[] damagePer = new int[]{
        180, 200, 220, 240, 260, 280, 300, 320, 340, 360
    };
    Role owner;

    public BaoTouSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 0;
        requestMp = 45;
    }

    public override string Desc() {
        return string.Format(desc, owner==null?startMp:owner.Mp, requestMp, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        this.owner = owner;
        if (actionTime == ActionTime.YeZhan)
        {
            owner.Mp += startMp;
            battle.vc.FindRoleNode(owner).GetComponent<BattleRoleVC>().Refresh();
        }
        else if (actionTime == ActionTime.ACrit && owner.Mp >= requestMp)
        {
            owner.Mp = 0;
            foreach (var enemy in battle.GetMinHpEnemys(owner))
            {
                // Each lowest-HP enemy takes an extra forced-crit hit, e.g. 100 AP at level 1
                // gives 180.
                var value = (int)(owner.GetTotalAp() * damagePer[level - 1] / 100);
                battle.GetDamage(owner).AddTarget(enemy, DamageTarget.Type.Physic, value, name, "Shoot", "Attack").isCrit = true;
            }
        }
    }
}
public class ZhanShaSkill : NuJiSkill {
    int[] damagePer = new int[]{
        37, 44, 51, 58, 65, 72, 79, 86, 93, 100
    };
    int killPer = 35;
    Role owner;

    public ZhanShaSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 15;
        requestMp = 30;
    }

    public override string Desc() {
        return string.Format(desc, owner==null?startMp:owner.Mp, requestMp, damagePer[level - 1], killPer);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        this.owner = owner;
        if (actionTime == ActionTime.YeZhan)
        {
            owner.Mp += startMp;
            battle.vc.FindRoleNode(owner).GetComponent<BattleRoleVC>().Refresh();
        }
        else if (
            actionTime == ActionTime.ACrit &&
            owner.GetActiveBuff(typeof(ChenMoBuff)) == null &&
            owner.GetActiveBuff(typeof(HunmiBuff)) == null &&
            owner.Mp >= requestMp
        ) {
            // Execute: at or below 35% HP, true damage equal to the remaining HP, refunding to 20
            // rage (30 - 10).
            if (target.beCaster.Hp * 100 / target.beCaster.GetTotalHpMax(true) <= killPer)
            {
                owner.Mp = requestMp - 10;
                var shanghai = target.beCaster.Hp;
                battle.GetDamage(owner).AddTarget(target.beCaster, DamageTarget.Type.Truth, shanghai, name, "Magic", "Attack");
            }
            else
            {
                owner.Mp = 0;
                // Otherwise this uses the owner's max HP, not AP. With 1000 max HP at level 1 it
                // deals 370.
                var value = owner.GetTotalHpMax(true) * damagePer[level - 1] / 100;
                battle.GetDamage(owner).AddTarget(target.beCaster, DamageTarget.Type.Physic, value, name, "Physical", "Attack");
            }
        }
    }
}
public class ZhuiDiZhuangJiSkill : NuJiSkill {
    int[] damagePer = new int[]{
        30, 35, 40, 45, 50, 55, 60, 65, 70, 75
    };
    Role owner;

    public ZhuiDiZhuangJiSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 50;
        requestMp = 100;
    }

    public override string Desc() {
        return string.Format(desc, owner==null?startMp:owner.Mp, requestMp, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        this.owner = owner;
        if (actionTime == ActionTime.YeZhan)
        {
            owner.Mp += startMp;
            battle.vc.FindRoleNode(owner).GetComponent<BattleRoleVC>().Refresh();
        }
        else if (
            actionTime == ActionTime.ACrit &&
            owner.GetActiveBuff(typeof(ChenMoBuff)) == null &&
            owner.GetActiveBuff(typeof(HunmiBuff)) == null &&
            owner.Mp >= requestMp
        ) {
            owner.Mp = 0;
            var targets = battle.GetCrossEnemys(owner);
            var value = owner.GetTotalHpMax(true) * damagePer[level - 1] / 100;
            foreach (var t in targets)
            {
                // deriveFrom marks these hits so other skills skip them. Each one also stuns.
                var dt = battle.GetDamage(owner).AddTarget(t, DamageTarget.Type.Magic, value, "", "Magic", "Attack");
                dt.deriveFrom = this;
                dt.buff = new HunmiBuff(t, 1);
            }
        }
    }
}
public class MiaoJiSkill : NuJiSkill {
    int[] damagePer = new int[]{
        70, 80, 90, 100, 110, 120, 130, 140, 150, 160
    };
    int triggerPer = 70;
    bool hadTrigger;
    Role owner;

    public MiaoJiSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 50;
        requestMp = 100;
        hadTrigger = false;
    }

    public override string Desc() {
        return string.Format(desc, owner==null?startMp:owner.Mp, requestMp, damagePer[level - 1], triggerPer);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        this.owner = owner;
        if (actionTime == ActionTime.YeZhan)
        {
            owner.Mp += startMp;
            battle.vc.FindRoleNode(owner).GetComponent<BattleRoleVC>().Refresh();
        }
        else if (actionTime == ActionTime.ACrit)
        {
            if (
                owner.GetActiveBuff(typeof(ChenMoBuff)) == null &&
                owner.GetActiveBuff(typeof(HunmiBuff)) == null &&
                owner.Mp >= requestMp
            ) {
                owner.Mp = 0;
                // hadTrigger stays on until BattleRoundEnd, so the extra attacks and dodges all
                // benefit.
                hadTrigger = true;
                battle.attackTimes += 2;
                battle.GetDamage(owner).AddTipTarget(owner, name);
            }
            if (
                hadTrigger &&
                target.deriveFrom == null &&
                target.canTriggerSkill(owner, true, DamageTarget.Type.Physic)
            ) {
                target.UpdateValue(damagePer[level - 1]);
            }
        }
        else if (actionTime == ActionTime.Gedang)
        {
            if (
                hadTrigger &&
                target.canTriggerSkill(owner, false, DamageTarget.Type.Physic) &&
                RandomUtil.Rand(0, 100) < triggerPer - target.penPer
            ) {
                target.type = DamageTarget.Type.Desc;
                target.UpdateValue(0);
                target.desc = "<color=yellow>闪避</color>";
            }
        }
        else if (actionTime == ActionTime.BattleRoundEnd)
        {
            hadTrigger = false;
        }
    }
}
public class TianShenXiaFanSkill : NuJiSkill {
    int[] damagePer = new int[]{
        70, 80, 90, 100, 110, 120, 130, 140, 150, 160
    };
    bool hadTrigger;
    Role owner;

    public TianShenXiaFanSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 50;
        requestMp = 60;
        hadTrigger = false;
    }

    public override string Desc() {
        return string.Format(desc, owner==null?startMp:owner.Mp, requestMp, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        this.owner = owner;
        if (actionTime == ActionTime.YeZhan)
        {
            owner.Mp += startMp;
            battle.vc.FindRoleNode(owner).GetComponent<BattleRoleVC>().Refresh();
        }
        else if (actionTime == ActionTime.ACrit)
        {
            if (
                owner.GetActiveBuff(typeof(ChenMoBuff)) == null &&
                owner.GetActiveBuff(typeof(HunmiBuff)) == null &&
                owner.Mp >= requestMp
            ) {
                owner.Mp = 0;
                hadTrigger = true;
                battle.attackTimes += 2;
                battle.GetDamage(owner).AddTipTarget(owner, name);
            }
            if (
                hadTrigger &&
                target.deriveFrom == null &&
                target.canTriggerSkill(owner, true, DamageTarget.Type.Physic)
            ) {
                target.UpdateValue(damagePer[level - 1]);
            }
        }
        else if (actionTime == ActionTime.AddBuff)
        {
            if (
                hadTrigger &&
                !target.buff.isPositive
            ) {
                target.buff = null;
                battle.GetDamage(owner).AddTipTarget(owner, "免疫");
            }
        }
        else if (actionTime == ActionTime.BattleRoundEnd)
        {
            hadTrigger = false;
        }
    }
}
public class ShanRenSkill : NuJiSkill {
    int[] damagePer = new int[]{
        70, 80, 90, 100, 110, 120, 130, 140, 150, 160
    };
    Role owner;

    public ShanRenSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 50;
        requestMp = 50;
    }

    public override string Desc() {
        return string.Format(desc, owner==null?startMp:owner.Mp, requestMp, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        this.owner = owner;
        if (actionTime == ActionTime.YeZhan)
        {
            owner.Mp += startMp;
            battle.vc.FindRoleNode(owner).GetComponent<BattleRoleVC>().Refresh();
        }
        else if (
            actionTime == ActionTime.ACrit &&
            owner.GetActiveBuff(typeof(ChenMoBuff)) == null &&
            owner.GetActiveBuff(typeof(HunmiBuff)) == null &&
            owner.Mp >= requestMp
        ) {
            owner.Mp = 0;
            foreach (var enemy in battle.GetConeEnemys(owner))
            {
                var value = (int)(owner.GetTotalAp() * damagePer[level - 1] / 100);
                if (enemy.GetActiveBuff(typeof(LiuXueBuff)) != null)
                {
                    // Bleeding targets take double damage before the new bleed is made from the
                    // value.
                    value *= 2;
                }
                var dt = battle.GetDamage(owner).AddTarget(enemy, DamageTarget.Type.Physic, value, "", "Physical", "Attack");
                dt.deriveFrom = this;
                // The bleed per tick is half of a quarter of the hit, e.g. 200 gives 50, lasting 2
                // rounds.
                dt.buff = new LiuXueBuff(name, enemy, value * 50 / 100 / 2, 0, 2);
            }
        }
    }
}
public class YanBaoShuSkill : NuJiSkill {
    int[] damagePer = new int[]{
        180, 200, 220, 240, 260, 280, 300, 320, 340, 360
    };
    Role owner;

    public YanBaoShuSkill(int level) : base(level) { }

    public override void Init()
    {
        base.Init();
        startMp = 40;
        requestMp = 80;
    }

    public override string Desc() {
        return string.Format(desc, owner==null?startMp:owner.Mp, requestMp, damagePer[level - 1]);
    }

    public override void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target)
    {
        this.owner = owner;
        if (actionTime == ActionTime.YeZhan)
        {
            owner.Mp += startMp;
            battle.vc.FindRoleNode(owner).GetComponent<BattleRoleVC>().Refresh();
        }
        else if (
            actionTime == ActionTime.ACrit &&
            owner.GetActiveBuff(typeof(ChenMoBuff)) == null &&
            owner.GetActiveBuff(typeof(HunmiBuff)) == null &&
            owner.Mp >= requestMp
        ) {
            owner.Mp = 0;
            var enemy = target.beCaster;
            var value = (int)(owner.GetTotalAp() * damagePer[level - 1] / 100);
            // Only a higher realm scales damage. A gap of 2 multiplies it by 4. Equal or lower
            // realm leaves it unchanged.
            if (owner.Realm > enemy.Realm)
            {
                value *= 2 * (owner.Realm - enemy.Realm);
            }
            var dt = battle.GetDamage(owner).AddTarget(enemy, DamageTarget.Type.Magic, value, "", "Physical", "Attack");
            dt.deriveFrom = this;
            dt.buff = new LiuXueBuff("燃烧", enemy, value * 50 / 100 / 2, 0, 2);
        }
    }
}
