/*
 * Builds the list of tasks a city offers, based on how far the hero has fought. Init stores the
 * city, and Refresh reads city.item, so Init must run first. Refresh chooses task type indexes
 * from the hero's progress and calls MakeTask once for each pick, then posts RefreshTask. MakeTask
 * fills a TaskModel for one type: goods to carry, enemies to beat or armor to find, with rewards
 * valued from item costs, enemy power or armor worth. ArmorLevelByFight and makeArmor choose armor
 * from the drops of the city's battles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CityBoard
{
  /// <summary>
  /// Set by Init; every other method reads city.item through it.
  /// </summary>
  private CityModel city;
  public List<TaskModel> tasks = new List<TaskModel>();
  /// <summary>
  /// default(DateTime) is DateTime.MinValue, so the first checked Refresh always runs.
  /// </summary>
  public DateTime refreshDate;
  private const int RefreshDay = 5;

  /// <summary>
  /// Refresh's type strings refer to these entries by position (0 Deliver to 4 Search), and
  /// MakeTask switches on their id, so order and ids must both stay as they are.
  /// </summary>
  public static Type[] Types = new []
  {
    new Type() { id = "Deliver", name = "送外卖" },
    new Type() { id = "Crusade", name = "讨伐" },
    new Type() { id = "Supply", name = "补给" },
    new Type() { id = "Shopping", name = "购物" },
    new Type() { id = "Search", name = "搜索" },
  };

  public struct Type
  {
    public string id;
    public string name;
  }

  public void Init(CityModel city)
  {
    this.city = city;
  }

  /// <summary>
  /// With checkDate false the list is rebuilt at once and refreshDate is left alone. With checkDate
  /// true, on day 10 with refreshDate on day 12 it returns; on day 12 it runs and moves refreshDate
  /// to day 17.
  /// </summary>
  public void Refresh(bool checkDate = false)
  {
    if (checkDate && GameData.Shared.curDate < refreshDate)
    {
      return;
    }

    if (checkDate)
    {
      refreshDate = GameData.Shared.curDate.AddDays(RefreshDay);
    }

    tasks.Clear();
    // Holds pairs of a Types index and a number, passed to RandItems.
    string types = "";
    Hero hero = GameData.Shared.hero;
    // Cities at or past the hero's current fight city can offer Deliver. A hero in city 0 at
    // battle 1 or earlier gets only Deliver ("0,100").
    if (city.item.index >= hero.curFightCityIndex)
    {
      if (hero.curFightCityIndex == 0)
      {
        // In city 0 there is no other reached city and no earlier city, so Shopping (3) and Search
        // (4) would have no source city to pick.
        if (hero.curFightBattleIndex <= 1)
        {
          types = "0,100";
        }
        else
        {
          types = "0,30,1,30,2,30";
        }
      }
      else
      {
        types = "0,30,1,40,2,20,3,15,4,25";
      }
    }
    else
    {
      // City 0 leaves out Search because Search draws its source from the cities before this one.
      if (city.item.index == 0)
      {
        types = "1,40,2,20,3,15";
      }
      else
      {
        types = "1,20,2,20,3,15,4,25";
      }
    }
    RandomUtil.RandItems(types, 3, 5, 1, 1, false, (id, num) =>
    {
      // id arrives as a string and is parsed into a Types index; num is not used.
      tasks.Add(MakeTask(Types[int.Parse(id)]));
    });
    Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTask);
  }

  private TaskModel MakeTask(Type taskType)
  {
    // Places are stored as one comma-separated string of place ids.
    string[] places = city.item.places.Split(',');
    TaskModel task = new TaskModel();
    task.title = city.item.name + " - " + taskType.name;
    switch (taskType.id)
    {
      case "Deliver":
      {
        // 外送
        List<String> targets = new List<String>();
        foreach (string p in places)
        {
          // Goods are bought at the Tavern, so it is never the delivery target.
          if (p != "Tavern")
          {
            targets.Add(p);
          }
        }
        int index = RandomUtil.Rand(0, targets.Count);
        task.dstCity = city.item.name;
        task.dstPlaceId = targets[index];
        task.dstPlace = CityModel.PlaceNameById(task.dstPlaceId, city.item);
        task.srcCity = city.item.name;
        task.srcPlace = CityModel.PlaceNameById("Tavern", city.item);
        RandomUtil.RandItems(city.item.products, 1, 3, 2, 4, true, (itemId, itemNum) =>
        {
          task.products.Add(Singleton<DataManager>.Shared.CreateProduct(itemId, 1, itemNum));
        });
        // 计算总价值
        int coinNum = 0;
        int goldNum = 0;
        // Each product is recreated to read its cost, and totals are kept per currency (Gold or
        // coin).
        foreach (Product p in task.products)
        {
          var costProduct = Singleton<DataManager>.Shared.CreateProduct(p.id, 1, p.Num);
          if (costProduct.costId == "Gold")
          {
            goldNum += costProduct.CostNum * costProduct.Num;
          }
          else
          {
            coinNum += costProduct.CostNum * costProduct.Num; 
          }
        }

        // Gold is converted through GOLD2COIN and then scaled by 80–120%. Example: coinNum 300,
        // goldNum 0, roll 90 gives 270 Exp and, with a coin roll of 130, 390 Coin; integer
        // division truncates.
        int exp = coinNum + goldNum * GameData.GOLD2COIN;
        exp = exp * RandomUtil.Rand(80, 120) / 100;
        task.rewards.Add(Singleton<DataManager>.Shared.CreateProduct("Exp", 1, exp));
        coinNum = coinNum * RandomUtil.Rand(120, 150) / 100;
        goldNum = goldNum * RandomUtil.Rand(100, 120) / 100;
        // A currency whose total is zero gets no reward entry.
        if (goldNum > 0)
        {
          task.rewards.Add(Singleton<DataManager>.Shared.CreateProduct("Gold", 1, goldNum));
        }
        if (coinNum > 0)
        {
          task.rewards.Add(Singleton<DataManager>.Shared.CreateProduct("Coin", 1, coinNum));
        }
          
        task.desc = $"去<color=#00ff00ff>{task.srcPlace}</color>购买下列物品送到<color=#00ff00ff>{task.dstPlace}</color>";
        break;
      }
      case "Crusade":
      {
        // 讨伐
        task.dstCity = city.item.name;
        task.dstPlace = "战场";
        var enemys = new Dictionary<string, List<LevelBattleRole>>();
        foreach(CityBattle battle in city.item.battles)
        {
          // In the hero's current city the loop stops at the first battle past the hero's battle
          // index, so battles after it are skipped.
          if (GameData.Shared.hero.curFightCityIndex == city.item.index && GameData.Shared.hero.curFightBattleIndex < battle.index)
          {
            break;
          }

          // Roles are grouped by id; each list keeps that role's appearances in battle order.
          foreach (LevelBattleRole role in battle.roles)
          {
            if (!enemys.ContainsKey(role.id))
            {
              List<LevelBattleRole> list = new List<LevelBattleRole>();
              list.Add(role);
              enemys.Add(role.id, list);
            }
            else
            {
              enemys[role.id].Add(role);
            }
          }
        }

        string enemyIds = "";
        foreach (var enemy in enemys)
        {
          // Builds "id,count," pairs for RandItems.
          enemyIds += $"{enemy.Key},{enemy.Value.Count},";
        }

        int enemyPower = 0;
        RandomUtil.RandItems(enemyIds, 1, 3, 1, 1, true, (itemId, itemNum) =>
        {
          // The num from RandItems is replaced by a value from half the appearances (at least 1)
          // to 1.5 times them, capped at 10. Example: 4 appearances gives Rand(2, 6); 1 appearance
          // gives Rand(1, 1).
          itemNum = RandomUtil.Rand(Math.Max(1, enemys[itemId].Count / 2), Math.Min(enemys[itemId].Count * 3 / 2, 10));
          task.enemys.Add(new TaskEnemy()
          {
            role = enemys[itemId][0].role,
            num = itemNum
          });
          var entries = enemys[itemId];
          // Power comes from the role's last appearance, divided by its level and multiplied by
          // the count.
          Role lastRole = entries[entries.Count - 1].role;
          enemyPower += lastRole.Power() * itemNum / lastRole.level;
        });
        // Exp and Coin scale enemyPower by a random factor and then divide by their conversion
        // constants.
        int exp = enemyPower * RandomUtil.Rand(120, 180) / 100 / GameData.EXP2POWER;
        task.rewards.Add(Singleton<DataManager>.Shared.CreateProduct("Exp", 1, exp));
        int coin = enemyPower * RandomUtil.Rand(150, 250) / 100 / GameData.COIN2POWER;
        task.rewards.Add(Singleton<DataManager>.Shared.CreateProduct("Coin", 1, coin));
        Armor armor = makeArmor(city.item, ArmorLevelByFight(), true);
        // The armor is a reward only when a 0–100 roll is below 1.5 times its drop percentage.
        float chance = armor.DropPerByScore() * 1.5f;
        if (RandomUtil.Rand(0, 100) < chance)
        {
          task.rewards.Add(armor);
        }

        task.desc = $"去<color=#00ff00ff>{task.dstPlace}</color>里击败以下敌人。";
        
        break;
      }
      case "Supply":
      {
        // 补给任务
        task.dstCity = city.item.name;
        task.dstPlaceId = "Tavern";
        task.dstPlace = CityModel.PlaceNameById(task.dstPlaceId, city.item);

        task.desc = $"住<color=#00ff00ff>{task.dstPlace}</color>的旅客需要补给一些装备。";
        // The product is one armor at the fight level, not raised by makeArmor. The Coin reward is
        // 60–80% of its worth, and one city product (1–2 units) is added on top.
        Armor armor = makeArmor(city.item, ArmorLevelByFight(), false);
        task.products.Add(armor);
        int totalCoin = 0;
        foreach (Product product in task.products)
        {
          if (product is Armor)
          {
            Armor productArmor = (Armor)product;
            totalCoin += productArmor.CoinByWorth() * product.Num;
          }
        }

        totalCoin = totalCoin * RandomUtil.Rand(60, 80) / 100;
        task.rewards.Add(Singleton<DataManager>.Shared.CreateProduct("Coin", 1, totalCoin));
        RandomUtil.RandItems(city.item.products, 1, 1, 1, 2, true, (itemId, itemNum) =>
        {
          task.rewards.Add(Singleton<DataManager>.Shared.CreateProduct(itemId, 1, itemNum));
        });
        break;
      }
      case "Shopping":
      {
        // 购物
        var srcList = new List<CityItem>();
        var allItems = Singleton<DataManager>.Shared.mapData.list;
        for (int i = 0; i < allItems.Count; i++)
        {
          var item = allItems[i];
          // Sources are cities with a map index up to the hero's fight city, excluding this one.
          if (i <= GameData.Shared.hero.curFightCityIndex && i != city.item.index)
          {
            srcList.Add(item);
          }
        }

        CityItem srcCity = srcList[RandomUtil.Rand(0, srcList.Count)];
        task.srcCity = srcCity.name;
        task.srcPlace = CityModel.PlaceNameById("Tavern", srcCity);
        task.dstCity = city.item.name;
        // Any place can be the destination here, the Tavern included.
        task.dstPlaceId = places[RandomUtil.Rand(0, places.Length)];
        task.dstPlace = CityModel.PlaceNameById(task.dstPlaceId, city.item);
        task.desc = $"<color=#00ff00ff>{task.dstPlace}</color>的老板想要一些特产，听说<color=#00ff00ff>" +
                    $"{task.srcCity}</color>的<color=#00ff00ff>{task.srcPlace}</color>有卖。";

        RandomUtil.RandItems(srcCity.products, 1, 2, 2, 4, true, (itemId, itemNum) =>
        {
          task.products.Add(Singleton<DataManager>.Shared.CreateProduct(itemId, 1, itemNum));
        });
        RandomUtil.RandItems(city.item.products, 1, 2, 2, 4, true, (itemId, itemNum) =>
        {
          task.rewards.Add(Singleton<DataManager>.Shared.CreateProduct(itemId, 1, itemNum));
        });
        // 计算总价值
        int coinNum = 0;
        // The rewards (this city's goods) are valued, not the products. Exp is added after this
        // loop, so it is not counted in its own value.
        foreach (Product p in task.rewards)
        {
          var costProduct = Singleton<DataManager>.Shared.CreateProduct(p.id, 1, p.Num);
          if (costProduct.costId == "Gold")
          {
            coinNum += costProduct.CostNum * costProduct.Num * GameData.GOLD2COIN;
          }
          else
          {
            coinNum += costProduct.CostNum * costProduct.Num; 
          }
        }
        // The reward goods' coin value times 100–150% becomes the Exp reward.
        coinNum = coinNum * RandomUtil.Rand(100, 150) / 100;
        task.rewards.Add(Singleton<DataManager>.Shared.CreateProduct("Exp", 1, coinNum));
        break;
      }
      case "Search":
      {
        // 寻找
        var srcList = new List<CityItem>();
        var allItems = Singleton<DataManager>.Shared.mapData.list;
        for (int i = 0; i < allItems.Count; i++)
        {
          var item = allItems[i];
          // Sources are the one or two cities just before this one; for index 5 these are 3 and 4.
          if (i < city.item.index && i >= (city.item.index - 2))
          {
            srcList.Add(item);
          }
        }

        CityItem srcCity = srcList[RandomUtil.Rand(0, srcList.Count)];
        task.srcCity = srcCity.name;
        task.dstCity = city.item.name;
        task.dstPlaceId = places[RandomUtil.Rand(0, places.Length)];
        task.dstPlace = CityModel.PlaceNameById(task.dstPlaceId, city.item);
        task.desc = $"<color=#00ff00ff>{task.dstPlace}</color>老板需要一些装备，听说<color=#00ff00ff>" +
                    $"{task.srcCity}</color>可以找到。";
        // Special + 1 still compares above High, so it takes the same path as Special in
        // makeArmor.
        Armor armor = makeArmor(city.item, ArmorLevelByFight() + 1, true);
        task.rewards.Add(armor);
        Armor dropArmor = makeArmor(srcCity, ArmorLevel.Special, false);
        // 至少能获得一件价值更高的装备
        dropArmor.Num = (int) (dropArmor.DropPerByScore() / armor.DropPerByScore());
        if (dropArmor.Num < 1)
        {
          dropArmor.Num = 1;
        }
        task.products.Add(dropArmor);
        int totalCoin = 0;
        foreach (Product product in task.products)
        {
          if (product is Armor)
          {
            Armor productArmor = (Armor)product;
            totalCoin += productArmor.CoinByWorth() * product.Num;
          }
        }

        // Coin is only 20–40% of the found armor's worth.
        totalCoin = totalCoin * RandomUtil.Rand(20, 40) / 100;
        task.rewards.Add(Singleton<DataManager>.Shared.CreateProduct("Coin", 1, totalCoin));
        
        break;
      }
    }

    return task;
  }

  enum ArmorLevel
  {
    Low,
    Mid,
    High,
    Special
  }

  /// <summary>
  /// Cities the hero has passed give Special. In the current city, battle index below 4 gives Low,
  /// below 8 gives Mid, otherwise High. Cities ahead give Low.
  /// </summary>
  private ArmorLevel ArmorLevelByFight()
  {
    var level = ArmorLevel.Low;
    Hero hero = GameData.Shared.hero;
    if (hero.curFightCityIndex > city.item.index)
    {
      level = ArmorLevel.Special;
    }
    else if (hero.curFightCityIndex == city.item.index)
    {
      if (hero.curFightBattleIndex < 4)
      {
        level = ArmorLevel.Low;
      }
      else if (hero.curFightBattleIndex < 8)
      {
        level = ArmorLevel.Mid;
      }
      else
      {
        level = ArmorLevel.High;
      }
    }

    return level;
  }

  private Armor makeArmor(CityItem item, ArmorLevel level, bool isReward)
  {
    var dropList = new List<LevelBattleDrop>();
    foreach (CityBattle battle in item.battles)
    {
      // Low takes drops from battles with index below 4, Mid below 8, and High or above takes
      // every battle.
      if (level == ArmorLevel.Low && battle.index < 4 ||
          (level == ArmorLevel.Mid && battle.index < 8) || level >= ArmorLevel.High)
      {
        foreach (LevelBattleDrop drop in battle.drops)
        {
          dropList.Add(drop);
        }
      }
    }

    if (level > ArmorLevel.High)
    {
      foreach (LevelBattleDrop drop in item.specialDrops)
      {
        dropList.Add(drop);
      }
    }

    var pickedDrop = dropList[RandomUtil.Rand(0, dropList.Count)];
    // maxScore is the score of the last collected entry. As a reward, a picked armor that scores
    // lower is remade at that score, keeping its id and level.
    var maxScore = dropList[dropList.Count - 1].armor.score;
    if (isReward && maxScore > pickedDrop.armor.score)
    {
      return Singleton<DataManager>.Shared.MakeScoreArmor(maxScore, pickedDrop.armor.id, pickedDrop.armor.level);
    }

    return pickedDrop.armor.Clone() as Armor;
  }

  /// <summary>
  /// Collects drops from battles the hero has reached in this city. For a city already passed it
  /// takes battles with index 8 or more plus the special drops.
  /// </summary>
  private Armor MakeSupplyArmor()
  {
    var dropList = new List<LevelBattleDrop>();
    foreach (CityBattle battle in city.item.battles)
    {
      if (GameData.Shared.hero.curFightCityIndex == city.item.index &&
          GameData.Shared.hero.curFightBattleIndex >= battle.index ||
          (GameData.Shared.hero.curFightCityIndex > city.item.index && battle.index >= 8))
      {
        foreach (LevelBattleDrop drop in battle.drops)
        {
          dropList.Add(drop);
        }
      }
    }

    if (GameData.Shared.hero.curFightCityIndex > city.item.index)
    {
      foreach (LevelBattleDrop drop in city.item.specialDrops)
      {
        dropList.Add(drop);
      }
    }

    var pickedDrop = dropList[RandomUtil.Rand(0, dropList.Count)];
    return pickedDrop.armor.Clone() as Armor;
  }
}
