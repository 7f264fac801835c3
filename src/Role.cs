using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

[JsonObject(MemberSerialization.OptOut)]
public class Role
{
    public delegate void FetchDelegate(bool isUpgrade, bool result, string msg);

    public const float AttUpPerRealm = 1.2f;

    public const int AttPerLevel = 50;

    public const int ScorePerQuality = 60;

    public string dataId;

    public int quality;

    public string id = "";

    public string name;

    public bool isMale;

    public int level = 1;

    public DateTime birthday;

    public DateTime lastBirthday;

    public string image;

    [JsonIgnore]
    private int realm;

    [JsonIgnore]
    private int realmKey;

    [JsonIgnore]
    private int realmExp;

    [JsonIgnore]
    private int realmExpKey;

    public DateTime comprehendTime;

    [JsonIgnore]
    private int hp;

    [JsonIgnore]
    private int hpKey;

    [JsonIgnore]
    private int mp;

    [JsonIgnore]
    private int mpKey;

    [JsonIgnore]
    private int hpMax;

    [JsonIgnore]
    private int hpMaxKey;

    [JsonIgnore]
    private int ap;

    [JsonIgnore]
    private int apKey;

    [JsonIgnore]
    private int hpAdd;

    [JsonIgnore]
    private int hpAddKey;

    [JsonIgnore]
    private int apAdd;

    [JsonIgnore]
    private int apAddKey;

    public Armor weapon;

    public Armor armor;

    public Skill specialSkill;

    public Skill talentSkill;

    [JsonIgnore]
    public Skill mpSkill = new MpSkill(1);

    [JsonIgnore]
    public List<Buff> buffs = new List<Buff>();

    public Dictionary<string, string> relates = new Dictionary<string, string>();

    [JsonIgnore]
    public List<Skill> relateSkills = new List<Skill>();

    [JsonIgnore]
    private int exp;

    [JsonIgnore]
    private int expKey;

    public Role()
    {
        id = Guid.NewGuid().ToString("N");
    }

    public Role Clone()
    {
        Role clone = (Role)MemberwiseClone();
        clone.id = Guid.NewGuid().ToString("N");
        if (talentSkill != null)
        {
            clone.talentSkill = talentSkill.Clone();
        }
        if (specialSkill != null)
        {
            clone.specialSkill = specialSkill.Clone();
        }
        if (weapon != null)
        {
            clone.weapon = weapon.Clone() as Armor;
        }
        if (armor != null)
        {
            clone.armor = armor.Clone() as Armor;
        }
        clone.relates = new Dictionary<string, string>(relates);
        clone.relateSkills = new List<Skill>();
        foreach (Skill relateSkill in relateSkills)
        {
            clone.relateSkills.Add(relateSkill.Clone());
        }
        clone.buffs = new List<Buff>();
        return clone;
    }

    public int Realm
    {
        get
        {
            return realm ^ realmKey;
        }
        set
        {
            realmKey = RandomUtil.Rand(0, int.MaxValue);
            realm = (value ^ realmKey);
        }
    }

    public int RealmExp
    {
        get
        {
            return realmExp ^ realmExpKey;
        }
        set
        {
            realmExpKey = RandomUtil.Rand(0, int.MaxValue);
            realmExp = value ^ realmExpKey;
        }
    }

    public int GetRealmExpMax()
    {
        return (int)(1000.0 * Math.Pow(2.0, Realm - 1));
    }

    public int TotalRealmExp()
    {
        int total = RealmExp;
        for (int i = 0; i < Realm; i++)
        {
            total += (int)(1000.0 * Math.Pow(2.0, i - 1));
        }
        total += CoinByWorth() / 100 * 50 / 100;
        return (total <= 0) ? 1 : total;
    }

    public int Hp
    {
        get
        {
            return hp ^ hpKey;
        }
        set
        {
            hpKey = RandomUtil.Rand(0, int.MaxValue);
            hp = value ^ hpKey;
        }
    }

    [JsonIgnore]
    public int Mp
    {
        get
        {
            return mp ^ mpKey;
        }
        set
        {
            mpKey = RandomUtil.Rand(0, int.MaxValue);
            mp = value ^ mpKey;
        }
    }

    public int HpMax
    {
        get
        {
            return hpMax ^ hpMaxKey;
        }
        set
        {
            hpMaxKey = RandomUtil.Rand(0, int.MaxValue);
            hpMax = value ^ hpMaxKey;
        }
    }

    public int Ap
    {
        get
        {
            return ap ^ apKey;
        }
        set
        {
            apKey = RandomUtil.Rand(0, int.MaxValue);
            ap = value ^ apKey;
        }
    }

    public int HpAdd
    {
        get
        {
            return hpAdd ^ hpAddKey;
        }
        set
        {
            hpAddKey = RandomUtil.Rand(0, int.MaxValue);
            hpAdd = value ^ hpAddKey;
        }
    }

    public int ApAdd
    {
        get
        {
            return apAdd ^ apAddKey;
        }
        set
        {
            apAddKey = RandomUtil.Rand(0, int.MaxValue);
            apAdd = value ^ apAddKey;
        }
    }

    public int Exp
    {
        get
        {
            return exp ^ expKey;
        }
        set
        {
            expKey = RandomUtil.Rand(0, int.MaxValue);
            exp = value ^ expKey;
        }
    }

    public string GetRelateId(string type)
    {
        if (relates.ContainsKey(type))
        {
            return relates[type];
        }
        return null;
    }

    public void UpdateRelate(string type, string id)
    {
        if (relates.ContainsKey(type))
        {
            relates[type] = id;
        }
        else
        {
            relates.Add(type, id);
        }
    }

    public int GetTotalHpAdd()
    {
        return (int)(HpAdd * AttRateByRealm());
    }

    public int GetTotalHpMax(bool withBuff = true)
    {
        int total = (int)(HpMax * AttRateByRealm());
        if (weapon != null)
        {
            total += weapon.Hp;
        }
        if (armor != null)
        {
            total += armor.Hp;
        }
        if (withBuff)
        {
            int buffHp = 0;
            int buffHpPer = 0;
            foreach (Buff buff in buffs)
            {
                if (buff.isActive)
                {
                    buffHp += buff.hp * buff.layerNum;
                    buffHpPer += buff.hpPer * buff.layerNum;
                }
            }
            total += buffHp;
            total += total * buffHpPer / 100;
        }
        return total;
    }

    public int GetTotalApAdd()
    {
        return (int)(ApAdd * AttRateByRealm());
    }

    public int GetTotalAp()
    {
        int total = (int)(Ap * AttRateByRealm());
        if (weapon != null)
        {
            total += weapon.Ap;
        }
        if (armor != null)
        {
            total += armor.Ap;
        }
        int buffAp = 0;
        int buffApPer = 0;
        foreach (Buff buff in buffs)
        {
            if (buff.isActive)
            {
                buffAp += buff.ap * buff.layerNum;
                buffApPer += buff.apPer * buff.layerNum;
            }
        }
        total += buffAp;
        total += total * buffApPer / 100;
        return total;
    }

    public string GetHpText()
    {
        int totalHpMax = GetTotalHpMax();
        int baseHpMax = (int)(HpMax * AttRateByRealm());
        string text = totalHpMax.ToString();
        if (totalHpMax > baseHpMax)
        {
            text += string.Format("({0})", totalHpMax - baseHpMax);
        }
        return text;
    }

    public string GetApText()
    {
        int totalAp = GetTotalAp();
        int baseAp = (int)(Ap * AttRateByRealm());
        string text = totalAp.ToString();
        if (totalAp > baseAp)
        {
            text += string.Format("({0})", totalAp - baseAp);
        }
        return text;
    }

    public void ArmorAction(Skill.ActionTime actionTime, BattleModel battle, DamageTarget target = null)
    {
        mpSkill.Action(actionTime, this, battle, target);
        foreach (Skill relateSkill in relateSkills)
        {
            relateSkill.Action(actionTime, this, battle, target);
        }
        if (talentSkill != null)
        {
            talentSkill.Action(actionTime, this, battle, target);
        }
        if (specialSkill != null)
        {
            specialSkill.Action(actionTime, this, battle, target);
        }
        if (weapon != null)
        {
            for (int i = 0; i < weapon.skills.Count; i++)
            {
                Skill skill = weapon.skills[i];
                if (weapon.isSkillActive(i))
                {
                    skill.Action(actionTime, this, battle, target);
                }
            }
        }
        if (armor != null)
        {
            for (int j = 0; j < armor.skills.Count; j++)
            {
                Skill skill = armor.skills[j];
                if (armor.isSkillActive(j))
                {
                    skill.Action(actionTime, this, battle, target);
                }
            }
        }
    }

    public void ResetSkill()
    {
        if (weapon != null)
        {
            for (int i = 0; i < weapon.skills.Count; i++)
            {
                weapon.skills[i].Init();
            }
        }
        if (armor != null)
        {
            for (int j = 0; j < armor.skills.Count; j++)
            {
                armor.skills[j].Init();
            }
        }
        specialSkill = null;
    }

    public void AddBuff(Buff newBuff)
    {
        Buff existing = null;
        for (int i = buffs.Count - 1; i >= 0; i--)
        {
            if (!buffs[i].isActive)
            {
                buffs.RemoveAt(i);
            }
        }
        foreach (Buff buff in buffs)
        {
            if (buff.GetType() == newBuff.GetType())
            {
                existing = buff;
                break;
            }
        }
        if (existing != null)
        {
            switch (existing.type)
            {
                case Buff.AddType.Overlap:
                    existing.layerNum++;
                    break;
                case Buff.AddType.Update:
                    buffs.Remove(existing);
                    buffs.Add(newBuff);
                    break;
                case Buff.AddType.Multiple:
                default:
                    buffs.Add(newBuff);
                    break;
            }
        }
        else
        {
            buffs.Add(newBuff);
        }
    }

    public void RemoveBuff(Type type)
    {
        for (int i = buffs.Count - 1; i >= 0; i--)
        {
            Buff buff = buffs[i];
            if (buff.GetType() == type)
            {
                buffs.Remove(buff);
            }
        }
    }

    public Buff GetActiveBuff(Type type)
    {
        foreach (Buff buff in buffs)
        {
            if (buff.isActive && buff.GetType() == type)
            {
                return buff;
            }
        }
        return null;
    }

    public void BuffAction(Skill.ActionTime actionTime, BattleModel battle, DamageTarget target = null)
    {
        foreach (Buff buff in buffs)
        {
            buff.Action(actionTime, this, battle, target);
        }
    }

    public int Power()
    {
        int basePower = GetTotalHpMax() + GetTotalAp() * 3;
        int skillPercent = 100;
        if (talentSkill != null)
        {
            skillPercent += talentSkill.Score() / 3;
        }
        if (weapon != null)
        {
            for (int i = 0; i < weapon.skills.Count; i++)
            {
                Skill skill = weapon.skills[i];
                if (weapon.isSkillActive(i))
                {
                    skillPercent += skill.Score() / 3;
                }
            }
        }
        if (armor != null)
        {
            for (int j = 0; j < armor.skills.Count; j++)
            {
                Skill skill = armor.skills[j];
                if (armor.isSkillActive(j))
                {
                    skillPercent += skill.Score() / 3;
                }
            }
        }
        return basePower * skillPercent / 100;
    }

    public int PowerWithoutArmor()
    {
        return (int)((HpMax + Ap * 3) * AttRateByRealm());
    }

    public int Score()
    {
        return (HpAdd + ApAdd * 3) * 2;
    }

    public void UpdateQuality()
    {
        quality = (Score() - 1 - ScorePerQuality) / ScorePerQuality;
        if (quality < GameData.Quality_Common)
        {
            quality = GameData.Quality_Common;
        }
        else if (quality > GameData.Quality_God)
        {
            quality = GameData.Quality_God;
        }
    }

    public int GetExpMax()
    {
        return (int)(10.0 * Math.Pow(level, 2.0) * (1.0 + level * 0.1) + 10.0);
    }

    public void FetchExp(int exp, FetchDelegate fetchDelegate)
    {
        bool isUpgrade = false;
        bool fetched = false;
        string message = string.Empty;
        string msg = string.Empty;
        if (!canFetchExp(out msg))
        {
            message += msg;
        }
        else
        {
            fetched = true;
            Exp += exp;
            int expMax = GetExpMax();
            while (Exp >= expMax)
            {
                Exp -= expMax;
                isUpgrade = true;
                string text = string.Format("{0} 等级{1} 生命值{2} 攻击力{3} \n", name, level, HpMax, Ap);
                UpgradeTo(level + 1);
                text += string.Format("-> 等级{0} 生命值{1} 攻击力{2}\n", level, HpMax, Ap);
                message += text;
                if (level >= GameData.LevelLimit)
                {
                    message += string.Format("由于当前世界灵气限制，人物最高等级不能突破{0}级，各位同修请共同努力，开启更多仙界之门吧！（后续版本开放，敬请期待）\n", GameData.LevelLimit);
                }
                expMax = GetExpMax();
                Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.PlaySound, "Upgrade");
                if (this is Hero)
                {
                    Hero hero = (Hero)this;
                    if (hero.Energy < GameData.Shared.vip.cur.energyMax)
                    {
                        hero.Energy = GameData.Shared.vip.cur.energyMax;
                    }
                    foreach (int recruitLevel in GameData.RecruitLimit)
                    {
                        if (hero.level == recruitLevel)
                        {
                            message = message + "恭喜" + StringUtil.ColorStr(name, Color.green) + "升到" + StringUtil.ColorStr(hero.level + "", Color.green) + "级，可上阵新队友了，快去" + StringUtil.ColorStr(CityModel.PlaceNameById("Tavern", null), Color.green) + "招募吧。\n";
                            break;
                        }
                    }
                    Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.HeroUpgrade);
                }
                if (canFetchExp(out msg))
                {
                    continue;
                }
                Exp = 0;
                message += msg;
                break;
            }
        }
        if (fetchDelegate != null)
        {
            fetchDelegate(isUpgrade, fetched, message);
        }
    }

    private bool canFetchExp(out string msg)
    {
        bool result = true;
        msg = "";
        if (result)
        {
            result = (level < GameData.QualityLimit[quality]);
            if (!result)
            {
                msg = StringUtil.ColorStr(name, Color.green) + "已达到等级限制，不能再获取经验了，快去" + StringUtil.ColorStr(CityModel.PlaceNameById("Training", null), Color.green) + "升级品质吧。\n";
            }
        }
        if (result)
        {
            result = (level < GameData.TrialLimit[GameData.Shared.hero.curTrialLevel]);
            if (!result)
            {
                msg = StringUtil.ColorStr(name, Color.green) + "的队伍已达到等级上限，需要通过" + StringUtil.ColorStr("天师塔试炼", Color.green) + "才可继续提升，快去龙虎山的" + StringUtil.ColorStr(CityModel.PlaceNameById("Tower", null), Color.green) + "挑战吧！\n";
            }
        }
        if (result)
        {
            result = (level < GameData.LevelLimit);
        }
        return result;
    }

    public void UpgradeTo(int level)
    {
        this.level = level;
        HpMax = HpAdd * (level + 1);
        Ap = ApAdd * (level + 1);
    }

    public bool UpgradeScoreTo(int newScore)
    {
        int newHpAdd = newScore * HpAdd / (HpAdd + ApAdd * 3) / 2;
        int newApAdd = newScore * ApAdd / (HpAdd + ApAdd * 3) / 2;
        HpAdd = newHpAdd;
        ApAdd = newApAdd;
        if (Score() < newScore)
        {
            HpAdd += (newScore - Score()) / 2;
        }
        UpdateQuality();
        UpgradeTo(level);
        return true;
    }

    public bool UpgradeRealmTo(int newRealm, string talentId = null)
    {
        if (Realm >= GameData.RealmTexts.Length - 1)
        {
            return false;
        }
        if (newRealm > 0 && newRealm <= 10)
        {
            if (talentSkill == null)
            {
                if (talentId != null)
                {
                    talentSkill = Singleton<DataManager>.Shared.CreateSkill(talentId, newRealm);
                }
                else
                {
                    talentSkill = Singleton<DataManager>.Shared.RandomSkill(newRealm);
                }
            }
            else
            {
                talentSkill.SetLevel(newRealm);
            }
        }
        Realm = newRealm;
        return true;
    }

    public float AttRateByRealm()
    {
        return (float)Math.Pow(AttUpPerRealm, Realm);
    }

    public int CoinByWorth()
    {
        return (int)(Mathf.Pow(3f, Score() / 60f - 2f) * 3000f);
    }
}
