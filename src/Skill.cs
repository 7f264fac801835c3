/*
 * Base class for battle skills: it holds a level and a type code, and marks name, desc, type and
 * canRecast as ignored by Json.NET. Subclasses override Init, Score and Action, and battle code
 * calls Action at the phases named by ActionTime. TryMouLue re-runs Action once for each damage
 * target derived from a MouLueSkill.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

[JsonObject(MemberSerialization.OptOut)]
[JsonConverter(typeof(SkillConverter))]
public class Skill {
    public string dataId;
    public const int LevelMax = 10;
    [JsonIgnore]
    public string name;
    [JsonIgnore]
    public string desc;
    public const int Type_Attack = 0;
    public const int Type_Defense = 1;
    public const int Type_All = 2;
    [JsonIgnore]
    public int type;
    public int level = 1;
    [JsonIgnore]
    public bool canRecast = true;

    public enum ActionTime {
        BattleStart,//战斗开始
        /// <summary>
        /// Init and YeZhan are aliases with the same value as BattleStart, so they compare equal to
        /// it.
        /// </summary>
        Init = BattleStart,
        YeZhan = BattleStart,
        RoundStart,//回合开始
        FindAttacker,//确认我方出手武将
        HunmiEnd,//迷惑结束
        SetAttackType,//确认，我方攻击类型
        SetTarget,//设定敌方目标
        AttackCount,//攻击次数
        DongCha,//洞察
        ACrit,//本方克制
        Gedang,//隔挡
        FanJi,//反击
        BCrit,//对方克制
        CalDamage,//伤害计算
        Xuruo,//虚弱目标
        YiLi,//毅力
        Xixue,//吸血
        Dying,//濒死
        RoundEnd,//回合结束
        BattleRoundEnd,//战斗回合结束
        AddBuff,//添加buff
        CastMagic,//施放法术
        MouLue,
    }

    public Skill() {
    }

    public Skill Clone() {
        // The copy is shallow, so reference fields are shared with the original; Init then runs on
        // the copy.
        var other = (Skill)this.MemberwiseClone();
        other.Init();
        return other;
    }

    public Skill(int level)
        : this() {
        this.level = level;
        Init();
    }

    public virtual void Init() { }

    public virtual String Title() {
        return name + this.level;
    }

    public virtual String Desc() {
        return this.desc;
    }

    public virtual void SetLevel(int level) {
        this.level = level;
        Init();
    }

    //每级分数
    public virtual int ScorePerLevel()
    {
        return 30;
    }

    //总分数
    public virtual int Score()
    {
        // For example, level 3 with the default 30 per level gives 90.
        return level * ScorePerLevel();
    }

    public virtual void Action(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target) {
        UnityEngine.Debug.Log(owner.name + " 施放技能 " + Title());
    }

    public void TryMouLue(ActionTime actionTime, Role owner, BattleModel battle, DamageTarget target, Action resetDelegate = null) {
        //触发谋略技能
        if (actionTime != ActionTime.MouLue) {
            owner.ArmorAction(ActionTime.CastMagic, battle, target);
            DamageModel dm = battle.GetDamage(owner);
            for (int i = dm.targets.Count - 1; i >= 0; i--) {
                var item = dm.targets[i];
                // GetType is compared exactly, so subclasses of MouLueSkill don't match;
                // deriveFrom is cleared so each target triggers only once.
                if (item.deriveFrom?.GetType() == typeof(MouLueSkill)) {
                    item.deriveFrom = null;
                    resetDelegate?.Invoke();
                    this.Action(ActionTime.MouLue, owner, battle, target);
                }
            }
        }
    }
}
