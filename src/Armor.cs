/*
 * Holds an equippable item's stats and turns its score, level and recast count into prices and
 * rewards. Each stat is stored XORed with a random key drawn on every write, so all reads and
 * writes go through the matching property. UpgradeTo derives current Hp and Ap from growth, and
 * the coin, iron and recast formulas read the public score field rather than calling Score().
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Armor : Product {
    /// <summary>
    /// Each value field pairs with a key field, and the setter rewrites both together; writing one
    /// of a pair alone changes the value read back.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    
    private int hp;
    [Newtonsoft.Json.JsonIgnore]
    
    private int hpKey;

    [Newtonsoft.Json.JsonIgnore]
    
    private int ap;
    [Newtonsoft.Json.JsonIgnore]
    
    private int apKey;

    [Newtonsoft.Json.JsonIgnore]
    
    private int hpAdd;
    [Newtonsoft.Json.JsonIgnore]
    
    private int hpAddKey;

    [Newtonsoft.Json.JsonIgnore]
    
    private int apAdd;
    [Newtonsoft.Json.JsonIgnore]
    
    private int apAddKey;

    [Newtonsoft.Json.JsonIgnore]
    
    private int recastTimes;
    [Newtonsoft.Json.JsonIgnore]
    
    private int recastTimesKey;


    
    public int score;


    public bool isWeapon = true;
    public List<Skill> skills = new List<Skill>();

    public const int SkillActiveLevel = 10;
    public const int SkillToScore = 30;

    /// <summary>
    /// Armor does not stack, so each piece keeps its own level, skills and stats, and the bag list
    /// shows no count while Num is 1.
    /// </summary>
    public Armor() {
        this.canStack = false;
    }

    /// <summary>
    /// MemberwiseClone copies every value and key pair, so the copy reads the same stats; skills
    /// are cloned one by one so editing the copy's skills leaves the original's alone.
    /// </summary>
    public override Product Clone() {
        Armor copy = (Armor)this.MemberwiseClone();
        copy.skills = new List<Skill>();
        foreach (Skill skill in this.skills) {
            copy.skills.Add(skill.Clone());
        }
        return copy;
    }


    //生命
    public int Hp {
        get { return this.hp ^ this.hpKey; }
        set {
            this.hpKey = RandomUtil.Rand(0, int.MaxValue);
            this.hp = value ^ this.hpKey;
        }
    }

    //攻击
    public int Ap {
        get { return this.ap ^ this.apKey; }
        set {
            this.apKey = RandomUtil.Rand(0, int.MaxValue);
            this.ap = value ^ this.apKey;
        }
    }

    //生命成长
    public int HpAdd {
        get { return this.hpAdd ^ this.hpAddKey; }
        set {
            this.hpAddKey = RandomUtil.Rand(0, int.MaxValue);
            this.hpAdd = value ^ this.hpAddKey;
        }
    }

    //攻击成长
    public int ApAdd {
        get { return this.apAdd ^ this.apAddKey; }
        set {
            this.apAddKey = RandomUtil.Rand(0, int.MaxValue);
            this.apAdd = value ^ this.apAddKey;
        }
    }

    /// <summary>
    /// Attack growth weighs three times health, then doubles, and each skill adds its own score:
    /// HpAdd 10 and ApAdd 5 give (10 + 15) * 2 = 50 before skills.
    /// </summary>
    public int Score() {
        int score = (this.HpAdd + this.ApAdd * 3) * 2;
        foreach (Skill skill in this.skills) {
            score += skill.Score();
        }
        return score;
    }

    public int RecastTimes {
        get { return this.recastTimes ^ this.recastTimesKey; }
        set { this.recastTimesKey = RandomUtil.Rand(0, int.MaxValue);
            this.recastTimes = value ^ this.recastTimesKey; }
    }

    /// <summary>
    /// Bounds are inclusive and checked in rising order: 90 is Common, 91 to 210 NotBad, and
    /// anything above 990 falls through to God.
    /// </summary>
    public static int QualityByScore(int score) {
        if (score <= 90) {
            return GameData.Quality_Common;
        }
        if (score <= 210) {
            return GameData.Quality_NotBad;
        }
        if (score <= 360) {
            return GameData.Quality_Good;
        }
        if (score <= 540) {
            return GameData.Quality_Better;
        }
        if (score <= 750) {
            return GameData.Quality_Best;
        }
        if (score <= 990) {
            return GameData.Quality_Legend;
        }
        return GameData.Quality_God;
    }

    //强化
    public void UpgradeTo(int level) {
        // Stats are recomputed from growth, not added to, so any target level works in one call:
        // HpAdd 10 at level 3 gives Hp 40.
        this.level = level;
        this.Hp = this.HpAdd * (level + 1);
        this.Ap = this.ApAdd * (level + 1);
    }

    public bool isSkillActive(int skillIndex) {
        return this.level >= skillIndex * Armor.SkillActiveLevel;
    }

    public int GetForgeCoin(int addLevel = 1) {
        return this.GetForgeCoin(this.level, addLevel);
    }

    /// <summary>
    /// Counts addLevel down to 1 and truncates each term: score 60 gives (60 / 30)^2 = 4, so
    /// startLevel 1 and addLevel 2 give 4 * 1.8 = 7 plus 4 * 1.4 = 5, total 12; zero or negative
    /// addLevel returns 0.
    /// </summary>
    public int GetForgeCoin(int startLevel, int addLevel) {
        int totalCoin = 0;
        for (; addLevel > 0; addLevel--) {
            var addCoin = (int)(Mathf.Pow(this.score / (float)SkillToScore, 2) * (1 + (startLevel + addLevel - 1) * 0.4f));
            totalCoin += addCoin;
        }
        return totalCoin;
    }

    /// <summary>
    /// A lower percent yields more iron: score 300 gives 0.8^10 * 100 ≈ 10.7, and 33 / 10.7
    /// truncates to 3 JingTie.
    /// </summary>
    public Product GetSmeltIrons() {
        var ironNum = 33 / this.DropPerByScore();
        return Singleton<DataManager>.Shared.CreateProduct("JingTie", 1, (int)ironNum);
    }

    public int CoinByWorth() {
        var sellCoin = Armor.CoinByScore(this.score);
        var forgeCoin = this.GetForgeCoin(1, this.level - 1);
        return sellCoin + forgeCoin;
    }

    /// <summary>
    /// Score 30 gives 1^2.2 * (1 + 3) + 30 = 34.
    /// </summary>
    public static int CoinByScore(int score) {
        return (int)(Mathf.Pow(score / (float)SkillToScore, 2.2f) * (1 + score * 0.1) + 30);
    }

    public int MaxRecastTimes() {
        return this.quality * 2 + 1;
    }

    //重铸消耗
    public List<Product> RecastCost(int skillLevel) {
        var res = new List<Product>();
        if (this.RecastTimes > this.MaxRecastTimes() / 2) {
            // Gold starts at skillLevel * 10 on the first recast past half the maximum and grows
            // by half that base each time: quality 2 (maximum 5, half 2), skillLevel 2,
            // RecastTimes 3 give 20; RecastTimes 4 gives 30.
            var gold = skillLevel * Armor.SkillActiveLevel * (1 + (this.RecastTimes - this.MaxRecastTimes() / 2 - 1) * 0.5f);
            res.Add(Singleton<DataManager>.Shared.CreateProduct("Gold", 1, (int)gold));
        } else  {
            var coin = Armor.CoinByScore(this.score) * skillLevel * (1 + this.RecastTimes * 0.5f) * SkillToScore / this.score;
            res.Add(Singleton<DataManager>.Shared.CreateProduct("Coin", 1, (int)coin));
        }
        res.Add(Singleton<DataManager>.Shared.CreateProduct("JingTie", 1, skillLevel));
        return res;
    }

    public float DropPerByScore() {
        return (float)Math.Pow(0.8, this.score / (float)SkillToScore) * 100;
    }
}
