/*
 * Schedules and runs monster sieges on cities. nextItems holds upcoming sieges and curItems active
 * ones. Update, called on every time refresh, announces upcoming sieges, moves them into curItems
 * when their date arrives, ends them after stayDays, removes finished ones, and tops the schedule
 * back up. RandomItem picks a random monster and a city with no current or upcoming siege, and
 * WipeItem ends a siege early.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 怪物围城
public class MonsterModel
{
	public List<MonsterItem> curItems = new List<MonsterItem>();
    public List<MonsterItem> nextItems = new List<MonsterItem>();

	public void Update(Transform trans)
	{
        // Iterates backwards because items are removed from nextItems inside the loop.
        for (int i = nextItems.Count - 1; i >= 0; i--)
		{
            MonsterItem monsterItem = nextItems[i];
            if (!monsterItem.hadNews)
            {
                // Early news is sent once, when fewer than 10 days remain, and also when the date
                // has already passed.
                if ((monsterItem.happenDate - GameData.Shared.curDate).TotalDays < 10)
                {
                    CityItem cityItem = Singleton<DataManager>.Shared.getCityByIndex(monsterItem.cityIndex);
                    NewsVC.Create(trans, null, "新闻：据可靠消息，有怪物对【" + cityItem.name + "】的资源产生了兴趣，近期将会集结去掠夺。");
                    monsterItem.hadNews = true;
                }
			}
			// Once curDate reaches happenDate the item moves to curItems in the same call; for
			// example, 0.5 days past counts.
			if ((GameData.Shared.curDate - monsterItem.happenDate).TotalDays >= 0)
			{
				CityItem cityItem = Singleton<DataManager>.Shared.getCityByIndex(monsterItem.cityIndex);
				NewsVC.Create(trans, null, "新闻：怪物已在【" + cityItem.name + "】城外集结，并准备进行掠夺，此城发出悬赏，将怪物驱逐者将获得高额赏金。");
                curItems.Add(monsterItem);
                nextItems.Remove(monsterItem);
                Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshMap);
			}
		}

        for (int i = curItems.Count - 1; i >= 0; i--)
        {
            MonsterItem monsterItem = curItems[i];
            // The siege ends once stayDays have passed since happenDate; for example, with
            // stayDays 25 it ends 25 days after it began.
            if ((GameData.Shared.curDate - monsterItem.happenDate).TotalDays >= monsterItem.stayDays)
            {
                monsterItem.isFinish = true;
                Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshMap);
                CityItem cityItem = Singleton<DataManager>.Shared.getCityByIndex(monsterItem.cityIndex);
                NewsVC.Create(trans, null, "新闻：围攻【" + cityItem.name + "】的怪物在掠夺了足够的资源后离开了此城市。");
            }
        }

        // A separate pass removes every finished item, including those ended by WipeItem since the
        // last call.
        for (int i = curItems.Count - 1; i >= 0; i--)
        {
            MonsterItem monsterItem = curItems[i];
            if (monsterItem.isFinish)
            {
                curItems.Remove(monsterItem);
            }
        }
        
        // Integer division: curFightCityIndex 6 with enough cities gives 7/2 = 3 sieges, and index
        // 0 gives 0, so no sieges are scheduled.
        int maxNum = Math.Min(GameData.Shared.hero.curFightCityIndex + 1, Singleton<DataManager>.Shared.mapData.list.Count) / 2;
        while (nextItems.Count + curItems.Count < maxNum)
        {
            MonsterItem monsterItem = RandomItem();
            CityItem cityItem = Singleton<DataManager>.Shared.getCityByIndex(monsterItem.cityIndex);
            nextItems.Add(monsterItem);
        }
	}

    static string[] ids = new string[]{"56A", "56B", "56C", "56D", "56E"};

	MonsterItem RandomItem()
	{
		MonsterItem item = new MonsterItem();
        // Each siege starts 30–60 days from now and lasts 20–40 days.
        item.happenDate = GameData.Shared.curDate.AddDays(RandomUtil.Rand(30, 60));
		item.stayDays = RandomUtil.Rand(20, 40);
        string id = ids[RandomUtil.Rand(0, ids.Length)];
        item.role = Singleton<DataManager>.Shared.CreateRole(id, "1 1 1");
        // Retries until the city index has neither an active nor an upcoming siege.
        do
        {
            item.cityIndex = RandomUtil.Rand(0, Math.Min(GameData.Shared.hero.curFightCityIndex + 1, Singleton<DataManager>.Shared.mapData.list.Count));
        } while (GetNowMonster(item.cityIndex) != null || GetFutureMonster(item.cityIndex) != null);
        return item;
	}

    /// <summary>
    /// Only marks the item; Update removes it on its next run.
    /// </summary>
    public void WipeItem(MonsterItem item)
    {
        item.isFinish = true;
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshMap);
    }

    // 目前将要被围城的城市
    public CityItem GetReActiveCity()
	{
        List<CityItem> cityItems = new List<CityItem>();
		foreach (var item in GameData.Shared.monsterSiege.nextItems)
		{
            var days = (item.happenDate - GameData.Shared.curDate).TotalDays;
            if (days > 0 && days < 30)
			{
                var cityItem = Singleton<DataManager>.Shared.getCityByIndex(item.cityIndex);
                cityItems.Add(cityItem);
			}
		}
        if (cityItems.Count > 0)
        {
            return cityItems[RandomUtil.Rand(0, cityItems.Count)];
        }
		return null;
	}

    // 查询围城城市
    public MonsterItem GetNowMonster(int cityIndex)
	{
		foreach (var item in curItems)
		{
			// Finished items are skipped, so a wiped siege stops blocking its city before Update
			// removes it.
			if (!item.isFinish && item.cityIndex == cityIndex)
			{
				return item;
			}
		}
		return null;
	}

	// 查询未来围城城市
    public MonsterItem GetFutureMonster(int cityIndex)
	{
        // Upcoming items match regardless of hadNews.
        foreach (var item in nextItems)
        {
			if (item.cityIndex == cityIndex)
			{
				return item;
			}
        }
        return null;
	}

    public class MonsterItem
    {
        public DateTime happenDate;
        public int stayDays;
        public int cityIndex;
        public Role role;
        public bool hadNews;
        public bool isFinish;
    }
}
