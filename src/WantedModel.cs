/*
 * Stores the serializable state of the wanted-quest board: the quests, the next timed refresh, and
 * the board's level and exp. Refresh removes quests that were not accepted, counts accepted ones
 * still running, and fills the free slots up to the VIP wantedMax with random quests. Those
 * quests' quality, requests and rewards depend on the board level. FetchExp raises the level along
 * the wantedData qualitys table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class WantedModel
{
    public List<QuestItem> questItems = new List<QuestItem>();
    public DateTime nextRefreshTime;
    public int level;
    public int exp;
    public bool needRed;

    /// <summary>
    /// Collects the role ids used by every quest on the board, including finished ones; duplicates
    /// collapse in the set.
    /// </summary>
    public HashSet<string> GetUsedRoles()
    {
        var roles = new HashSet<string>();
        foreach (var item in questItems)
        {
            foreach (var id in item.usedRoles)
            {
                roles.Add(id);
            }
        }
        return roles;
    }

    /// <summary>
    /// level must be a valid index into wantedData.qualitys.
    /// </summary>
    public int GetExpMax()
    {
        return Singleton<DataManager>.Shared.wantedData.qualitys[level].expMax;
    }

    public bool IsMaxLevel()
    {
        return level == Singleton<DataManager>.Shared.wantedData.qualitys.Length - 1;
    }

    /// <summary>
    /// Adds one exp point. At expMax, exp resets and the level goes up, unless this is the last
    /// level, where exp keeps growing. Example: with expMax 3, exp going from 2 to 3 moves up a
    /// level with exp 0.
    /// </summary>
    public void FetchExp()
    {
        exp += 1;
        var qualitys = Singleton<DataManager>.Shared.wantedData.qualitys;
        var cur = qualitys[level];
        if (exp >= cur.expMax && level + 1 < qualitys.Length)
        {
            exp = 0;
            level += 1;
        }
    }

    /// <summary>
    /// Returns the free slots: the VIP wantedMax minus accepted quests whose finish time is still
    /// ahead. This goes below zero when more quests are running than the limit.
    /// </summary>
    public int CanRefreshNum(DateTime nowTime)
    {
        var taskUsedNum = 0;
        foreach (var item in questItems)
        {
            if (item.isAccept && item.finishTime > nowTime)
            {
                taskUsedNum++;
            }
        }
        return GameData.Shared.vip.cur.wantedMax - taskUsedNum;
    }

    public void Refresh(bool refreshByTime, DateTime nowTime)
    {
        // A timed refresh does nothing before nextRefreshTime. Otherwise it schedules the next one
        // five hours later and sets needRed. A manual refresh skips this gate.
        if (refreshByTime)
        {
            if (nowTime < nextRefreshTime)
            {
                return;
            }
            nextRefreshTime = nowTime.AddHours(5);
            needRed = true;
        }
        var taskUsedNum = 0;

        // The loop runs backwards so RemoveAt does not shift items that have not been checked yet.
        for (int i = questItems.Count - 1; i >= 0; i--)
        {
            if (!questItems[i].isAccept)
            {
                questItems.RemoveAt(i);
                continue;
            }

            if (questItems[i].finishTime > nowTime)
            {
                taskUsedNum++;
            }
        }

        var taskNum = GameData.Shared.vip.cur.wantedMax - taskUsedNum;
        if (taskNum <= 0)
        {
            return;
        }

        var levelMax = Singleton<DataManager>.Shared.wantedData.qualitys.Length;

        // Draws taskNum quest qualities from the current level's per table. Each id given to the
        // callback is parsed as the quest's quality.
        RandomUtil.RandItems(Singleton<DataManager>.Shared.wantedData.qualitys[level].per, taskNum, taskNum, 1, 1, false,
        (id, num) =>
        {
            var wanted = Singleton<DataManager>.Shared.RandomWanted();
            var item = new QuestItem();
            // Picks the story city from RandomUtil.Rand(0, curFightCityIndex), which ties quest
            // text to the hero's progress.
            var cityIndex = RandomUtil.Rand(0, GameData.Shared.hero.curFightCityIndex);
            var city = Singleton<DataManager>.Shared.getCityByIndex(cityIndex);

            item.title = wanted.title;
            item.desc = string.Format(wanted.desc, StringUtil.ColorStr(city.name, Color.green));
            item.quality = int.Parse(id);
            // Longer quests for higher quality: quality 2 needs 3 hours.
            item.needTimeHour = item.quality + 1;

            // Both the request count and each request's quality use RandByPer with (level + 1) /
            // levelMax. Level 1 of 4 levels gives 0.5. The + 1 makes sure each quest has at least
            // one request.
            var randNum = RandomUtil.RandByPer((level + 1) * 1f / levelMax, 3) + 1;
            for (int i = 0; i < randNum; i++)
            {
                var requestItem = new QuestItem.RequestItem();
                requestItem.relateId = wanted.relates[RandomUtil.Rand(0, wanted.relates.Length)];
                requestItem.quality = RandomUtil.RandByPer((level + 1) * 1f / levelMax, 6);
                item.requestItems.Add(requestItem);
            }
            
            // Draws one reward from the rewards table for this quest's quality.
            RandomUtil.RandItems(Singleton<DataManager>.Shared.wantedData.rewards[item.quality], 1, 1, 1, 1, false,
            (string rewardId, int rewardNum) =>
            {
                var product = Singleton<DataManager>.Shared.CreateProduct(rewardId, 1, 1);
                item.rewards.Add(product);
            });
            questItems.Add(item);
        });
    }

    [Serializable]
    public class QuestItem
    {
        public string title;
        public string desc;
        public int quality;
        public List<RequestItem> requestItems = new List<RequestItem>();
        public int needTimeHour;
        public DateTime finishTime;
        public bool isAccept;
        public HashSet<string> usedRoles = new HashSet<string>();
        public List<Product> rewards = new List<Product>();

        [Serializable]
        public class RequestItem
        {
            public string relateId;
            public int quality;
        }
    }

}
