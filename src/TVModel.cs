/*
 * Holds one tavern listing's level, experience, quality, gold and next watch time. Level and Exp
 * are kept masked with a fresh random key on each set, and their experience thresholds come from
 * the shared wanted-quality table. Refresh re-rolls quality and gold from the current level's
 * weights.
 */
using System;
using Newtonsoft.Json;

public class TVModel
{
    public DateTime nextWatchTime;

    int quality;

    /// <summary>
    /// The stored field never holds the plain level: the setter saves value XOR a new random key,
    /// and the getter XORs it back, so each assignment changes both fields.
    /// </summary>
    [JsonIgnore]
    int level;
    [JsonIgnore]
    int levelKey;
    public int Level
    {
        set
        {
            levelKey = RandomUtil.Rand(0, int.MaxValue);
            level = value ^ levelKey;
        }
        get
        {
            return level ^ levelKey;
        }
    }

    [JsonIgnore]
    int exp;
    [JsonIgnore]
    int expKey;
    public int Exp
    {
        set
        {
            expKey = RandomUtil.Rand(0, int.MaxValue);
            exp = value ^ expKey;
        }
        get
        {
            return exp ^ expKey;
        }
    }


    public int gold;

    public TVModel()
    {
        if (gold == 0)
        {
            Refresh(default(DateTime));
        }
    }

    public bool IsMaxLevel()
    {
        return Level == Singleton<DataManager>.Shared.wantedData.qualitys.Length - 1;
    }

    public int GetExpMax()
    {
        return Singleton<DataManager>.Shared.wantedData.qualitys[Level].expMax;
    }

    /// <summary>
    /// 增加熟练度
    /// </summary>
    public void FetchExp()
    {
        // Experience goes up by one per call. Reaching the current level's expMax resets it to 0
        // and moves up one level, unless the level is already the last table entry. Example:
        // expMax 3 and Exp 2 give Exp 0 and Level + 1.
        Exp++;

        WantedQuality[] qs = Singleton<DataManager>.Shared.wantedData.qualitys;
        WantedQuality q = qs[Level];

        if (Exp >= q.expMax && Level + 1 < qs.Length)
        {
            Exp = 0;
            Level++;
        }
    }


    public void Refresh(DateTime nowTime)
    {
        // The weight string is taken from the current level, so higher levels draw from their own
        // quality odds.
        RandomUtil.RandItems(Singleton<DataManager>.Shared.wantedData.qualitys[Level].per, 1, 1, 1, 1, false,
            (string id, int num) =>
            {
                quality = int.Parse(id);
                // Gold and wait time both scale with quality. For example, id "2" gives 15 gold
                // and, when nowTime is set, a watch time 15 minutes later.
                gold = (quality + 1) * 5;

                if (nowTime != default(DateTime))
                {
                    nextWatchTime = nowTime.AddMinutes((quality + 1) * 5);
                }
            });
    }
}
