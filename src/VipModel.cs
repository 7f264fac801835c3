/*
 * VIP level, experience and reward cards; descriptions and per-level items are read from
 * DataManager on each access and excluded from JSON.
 */
using System;
using Newtonsoft.Json;

public class VipModel
{
    [JsonIgnore]
    public VipDesc desc
    {
        get
        {
            return Singleton<DataManager>.Shared.vipData.desc;
        }
    }
    [JsonIgnore]
    public VipItem[] items
    {
        get
        {
            return Singleton<DataManager>.Shared.vipData.list;
        }
    }
    [JsonIgnore]
    public VipItem cur
    {
        get
        {
            return items[level];
        }
    }
    public int level = 0;
    int exp;
    [JsonIgnore]
    int expKey;
    public void FetchExp(int tempExp)
    {
        // Level becomes the last index whose expMax the total has reached. With expMax values of
        // 100, 300 and 600 and 350 exp, level is 1; below the first expMax it stays 0.
        Exp += tempExp;
        level = 0;
        for (int i = 0; i < items.Length; i++)
        {
            VipItem vipItem = items[i];
            if (Exp < vipItem.expMax)
            {
                break;
            }
            level = i;
        }
    }
    public int Exp
    {
        get
        {
            // Exp is stored XORed with a random key that is renewed on every write, and XORed back
            // when read.
            return exp ^ expKey;
        }
        set
        {
            expKey = RandomUtil.Rand(0, int.MaxValue);
            exp = value ^ expKey;
        }
    }
    public VipCard monthCard;
    public VipCard foreverCard;
    public VipCard loginCard = new VipCard();
    public VipCard loginCard2 = new VipCard();
    public bool CanReward()
    {
        if (loginCard?.CanReward() == true || loginCard2?.CanReward() == true || monthCard?.CanReward() == true || foreverCard?.CanReward() == true)
        {
            return true;
        }
        return false;
    }
}
public class VipCard
{
    public DateTime expireTime;
    public DateTime getTime;
    public bool IsValid()
    {
        // A default expireTime means the card never expires.
        return expireTime == default(DateTime) || expireTime >= DateTime.Now;
    }
    public bool CanReward()
    {
        // Claimable once per calendar day: true when today is later than the date of the last
        // claim.
        return DateTime.Now.Date > getTime.Date;
    }
}
