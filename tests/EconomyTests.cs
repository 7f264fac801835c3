/*
 * Plays scripted sessions through the city's UI and checks the money, items and timers that each
 * screen changes. Each fact starts a new game with NewHero, then sends Play.Run one script of
 * click, hold, set and wait commands on node paths. When Run is given a second path, it returns a
 * text dump of that node, which the asserts search for labels such as Name "…" or [on]. A "#n"
 * after a node name picks its n-th sibling of that name, counting from 1. Player.Node throws
 * ArgumentException for a path that does not exist, which is how a fact checks that a panel has
 * closed. State lives in shared singletons, so each fact depends on NewHero having reset it.
 */
using System;
using System.Linq;
using Xunit;

// From the first city of a new game: the bag, the tavern's shop and rest, forge and smelt,
// recast, the guild shop, the level pass, the daily cards, VIP and TV. State a later save would hold
// (level, money, items) is set on GameData.Shared after NewGame.
public class EconomyTests
{
    /// <summary>
    /// Panels opened from the city become children of the city panel, while the reward popup hangs
    /// under the shared alerts panel.
    /// </summary>
    const string City = "Canvas/CityPanel(Clone)";
    const string Bag = City + "/BagPanel(Clone)/BagFilterPanel";
    const string Tavern = City + "/TavernPanel(Clone)/Sale";
    const string Forge = City + "/WeaponShopPanel(Clone)";
    const string Recast = City + "/RecastPanel(Clone)";
    const string Coc = City + "/CocPanel(Clone)";
    const string Reward = "Canvas/AlertsPanel(Clone)/RewardPanel(Clone)";

    /// <summary>
    /// These read the shared state each time they are used, so they follow whichever game NewHero
    /// started last.
    /// </summary>
    static Hero hero => GameData.Shared.hero;
    static CityModel city => MapVC.shared.citys["WuDangPai"];
    /// <summary>
    /// The last argument becomes the item's Num, so Make("XiSuiDan", 20) is a stack of twenty.
    /// </summary>
    static Product Make(string id, int num = 1) => DataManager.Shared.CreateProduct(id, 1, num);

    // A new game whose hero has the level and money given.
    static Play NewHero(int level = 12, int gold = 1000, int coin = 10000)
    {
        Play play = new Play().NewGame("甲");
        hero.level = level;
        hero.Gold = gold;
        hero.Coin = coin;
        return play;
    }

    // The bag's row of the item, then its Use.
    static string Use(Product item) => $"click {Bag}/List/Content/Item(Clone)#{hero.bag.items.IndexOf(item) + 1}\nclick {Bag}/ProductInfoPanel/Action/Use";

    [Fact]
    public void BagUsesEachKindOfItem()
    {
        Play play = NewHero();
        Role mate = DataManager.Shared.RandomRole(1, 3);
        // Putting the mate in teams[1] makes it the second row of the Team list that the bag shows
        // for pills.
        GameData.Shared.teams[1] = mate;
        hero.Energy = 50;
        Gift gift = new Gift { name = "礼包", icon = "Reward", costId = "Coin" };
        gift.products.Add(Make("32A"));
        Product[] items = { Make("ManTou", 2), Make("SuNvDan", 5), Make("XiSuiDan", 20), Make("BingShu"), gift, Make("Log"), Make("Debug"), Make("LongJing") };
        foreach (Product item in items) hero.bag.Add(item);
        play.Run($"click {City}/ArmorbagBtn\nwait 1\n" + Use(items[0]));
        // One ManTou is used, and energy goes from 50 to 60.
        Assert.Equal(60, hero.Energy);

        // Exp for a chosen member (Team row 2), cultivation held down on the hero (row 1) until full.
        play.Run(Use(items[1]) + $"\nclick {Bag}/ProductInfoPanel/Team/Item(Clone)#2");
        Assert.Equal(4, mate.level);
        // hold keeps pressing the hero's row (row 1) until cultivation is full. The stack of
        // twenty going down to 15 shows five pills were used.
        string team = play.Run(Use(items[2]) + $"\nhold {Bag}/ProductInfoPanel/Team/Item(Clone) 1", $"{Bag}/ProductInfoPanel/Team");
        Assert.Contains("已圆满", team);
        Assert.Equal(hero.GetRealmExpMax(), hero.RealmExp);
        Assert.Equal(15, items[2].Num);

        Assert.Contains("使用成功！获得『<color=#00FF00>兵书</color>』效果。", play.Run(Use(items[3]), "Canvas/AlertsPanel(Clone)"));
        Assert.Equal("BingShu", hero.special.id);
        Assert.Contains("Time \"24小时\"", play.Run("", City + "/Special"));
        // The gift holds only the 32A put in above, so the reward panel lists that one armor, and
        // the next assert finds it in the bag.
        Assert.Contains("Name \"布衣\"", play.Run(Use(gift), Reward));
        Assert.Equal(1, hero.bag.GetNum("32A"));
        // Log and Debug are used one after the other: the first opens the log panel and the second
        // sets GameData.isDebug.
        play.Run($"click {Reward}/Action/Ok\n" + Use(items[5]) + "\n" + Use(items[6]));
        Assert.Contains("字符数", play.Run("", "Canvas/LogPanel(Clone)"));
        Assert.True(GameData.isDebug);
        // isDebug is static, so it is cleared here so that later tests do not run in debug mode.
        GameData.isDebug = false;
        Assert.Contains("Recruit2Tab [on]", play.Run(Use(items[7]) + "\nwait 1", City + "/TavernPanel(Clone)/TabPanel"));
    }

    [Fact]
    public void TavernShopBuysSellsAndRenews()
    {
        // With coin at 0, the sale shows up in gold only: selling one XiSuiDan moves gold from
        // 1000 to 1010.
        Play play = NewHero(coin: 0);
        hero.bag.Add(Make("XiSuiDan", 2));
        string sell = $"click {Tavern}/Bag/List/Content/Item(Clone)\nclick {Tavern}/ProductInfoPanel/Action/Sale";
        play.Run($"click {City}/Places/Tavern\nwait 1\n" + sell);
        Assert.Equal(1010, hero.Gold);
        // The sold item is appended as the last product of the tavern's stock.
        Product sold = city.tavern.sale.products.Last();
        Assert.Equal("XiSuiDan", sold.id);

        // The stock renews once the game date reaches refreshDate (leaving the tavern moves the clock).
        DateTime due = city.tavern.sale.refreshDate;
        // Setting the date to exactly refreshDate is enough, because closing the tavern moves the
        // clock on and triggers the renewal.
        GameData.Shared.curDate = due;
        play.Run($"click {City}/TavernPanel(Clone)/Close\nwait 1");
        Assert.DoesNotContain(sold, city.tavern.sale.products);
        Assert.True(city.tavern.sale.refreshDate > due);

        // And through a rewarded ad.
        play.Run($"click {City}/Places/Tavern\nwait 1\n" + sell);
        sold = city.tavern.sale.products.Last();
        play.Run($"click {Tavern}/RefreshPanel/Refresh\nwait 1");
        Assert.DoesNotContain(sold, city.tavern.sale.products);

        Product first = city.tavern.sale.products[0];
        // money totals both currencies, so the check after buying holds whichever currency pays;
        // Coin is then raised to 1000 so the purchase is affordable.
        int num = first.Num, money = hero.Gold + hero.Coin;
        hero.Coin = 1000;
        play.Run($"click {Tavern}/ShopPanel/Content/Item(Clone)/Buy");
        Assert.Equal(num - 1, first.Num);
        Assert.Equal(1, hero.bag.GetNum(first.id));
        Assert.Equal(money + 1000 - first.CostNum, hero.Gold + hero.Coin);
    }

    [Fact]
    public void RestPaysGoldAndPlaysInTheCity()
    {
        Play play = NewHero(gold: 50);
        hero.Energy = 100;
        // The slider picks 10 hours, and the panel quotes one energy point per hour.
        string rest = play.Run($"click {City}/Places/Tavern\nwait 1\nclick {Tavern}/Rest\nset {Tavern}/RestPanel(Clone)/Cost/Slider 10", $"{Tavern}/RestPanel(Clone)");
        Assert.Contains("休息10小时，可回复10点体力。", rest);
        DateTime date = GameData.Shared.curDate;
        Assert.Contains("休息结束，共休息10小时，恢复10体力。", play.Run($"click {Tavern}/RestPanel(Clone)/OK\nwait 2", Play.Alert));
        // Ten hours cost 10 gold, from 50 to 40.
        Assert.Equal(40, hero.Gold);
        Assert.True(hero.Energy >= 110);
        // The clock ends one hour past the ten rested.
        Assert.Equal(date.AddHours(11), GameData.Shared.curDate);
        // Node throws because resting closes the whole tavern panel.
        Assert.Throws<ArgumentException>(() => Player.Node(City + "/TavernPanel(Clone)"));
    }

    [Fact]
    public void ForgeUpToTheHeroLevelThenSmelt()
    {
        // Level 8 caps the forge, and 100000 coin keeps money from stopping it first.
        Play play = NewHero(level: 8, coin: 100000);
        Armor high = DataManager.Shared.RandomArmor(false, 300, 3), low = DataManager.Shared.RandomArmor(true, 60, 1), mid = DataManager.Shared.RandomArmor(true, 240, 1), scrap = DataManager.Shared.RandomArmor(true, 60, 1);
        foreach (Armor a in new[] { high, low, mid, scrap }) hero.bag.Add(a);
        play.Run($"click {City}/Places/WeaponShop\nwait 1\nclick {Forge}/Equip/List/Content/Item(Clone)\nclick {Forge}/ActionPanel/ForgeBtn");
        Assert.Equal(2, hero.weapon.level);
        // Two quick forges take the weapon from 2 to 8, where the hero's level stops them.
        play.Run($"click {Forge}/ActionPanel/QuickForgeBtn\nclick {Forge}/ActionPanel/QuickForgeBtn");
        Assert.Equal(8, hero.weapon.level);
        Assert.True(hero.Coin < 100000);

        // Gear too plain for iron smelts for coin alone.
        string got = play.Run($"click {Forge}/Bag/List/Content/Item(Clone)#{hero.bag.items.IndexOf(scrap) + 1}\nclick {Forge}/ActionPanel/SmeltBtn\nclick {Play.Alert}/Action/Ok", Reward);
        Assert.DoesNotContain("精铁", got);
        Assert.DoesNotContain(hero.bag.items, p => p.id == "JingTie");

        // Smelting raised gear refunds coin and sets it back to level 1; smelting level-1 gear destroys it for coin and iron.
        int coin = hero.Coin, refund = high.GetForgeCoin(1, 2) * 80 / 100;
        string row = $"click {Forge}/Bag/List/Content/Item(Clone)#{hero.bag.items.IndexOf(high) + 1}";
        play.Run($"click {Reward}/Action/Ok\n{row}\nclick {Forge}/ActionPanel/SmeltBtn\nclick {Reward}/Action/Ok");
        Assert.Equal((1, coin + refund), (high.level, hero.Coin));
        // The first smelt only reset high to level 1, so smelting it a second time destroys it.
        got = play.Run($"{row}\nclick {Forge}/ActionPanel/SmeltBtn\nclick {Play.Alert}/Action/Ok", Reward);
        Assert.Contains("精铁", got);
        Assert.DoesNotContain(high, hero.bag.items);
        // Destroying adds half of CoinByWorth, truncated, on top of the earlier refund.
        Assert.Equal(coin + refund + high.CoinByWorth() * 50 / 100, hero.Coin);
        Assert.Equal(high.GetSmeltIrons().Num, hero.bag.GetNum("JingTie"));

        // Quick smelt: level-1 gear up to the score the slider picks.
        play.Run($"click {Reward}/Action/Ok\nclick {Forge}/ActionPanel/QuickSmeltBtn\nset {Forge}/SalePanel(Clone)/Change/Slider {low.score}\nclick {Forge}/SalePanel(Clone)/OK");
        Assert.DoesNotContain(low, hero.bag.items);
        Assert.Contains(mid, hero.bag.items);
    }

    [Fact]
    public void RecastPicksOneOfThreeOrAgainOrGivesUp()
    {
        Play play = NewHero(coin: 100000);
        hero.weapon = DataManager.Shared.RandomArmor(true, 300, 1);
        hero.bag.Add(Make("JingTie", 100));
        string old = hero.weapon.skills[0].Title();
        // The skill's level is kept because each recast costs that many JingTie.
        int level = hero.weapon.skills[0].level;
        play.Run($"click {City}/Places/Recast\nwait 1\nclick {Recast}/Equip/List/Content/Item(Clone)\nclick {Recast}/Info/SkillDesc/Content/Item(Clone)/Recast");
        // Counting "Ok [button]" in the dump counts the offered skills; splitting on it gives one
        // piece more than there are matches.
        Assert.Equal(3, play.Run("", Recast + "/SkillSelect/Skills").Split("Ok [button]").Length - 1);
        play.Run($"click {Recast}/SkillSelect/Recast\nclick {Recast}/SkillSelect/Giveup");
        // Recasting again then giving up still counts both recasts but keeps the old skill.
        Assert.Equal((2, old), (hero.weapon.RecastTimes, hero.weapon.skills[0].Title()));
        Assert.Throws<ArgumentException>(() => Player.Node(Recast + "/SkillSelect"));

        play.Run($"click {Recast}/Info/SkillDesc/Content/Item(Clone)/Recast");
        // Split('"')[1] takes the first quoted text in the dump, the first offer's Name.
        string name = play.Run("", Recast + "/SkillSelect/Skills/Item(Clone)/Name").Split('"')[1];
        play.Run($"click {Recast}/SkillSelect/Skills/Item(Clone)/Ok");
        Assert.Equal((3, name), (hero.weapon.RecastTimes, hero.weapon.skills[0].Title()));
        Assert.True(hero.Coin < 100000);
        // Three recasts were paid in all, each costing the skill's level in irons.
        Assert.Equal(100 - 3 * level, hero.bag.GetNum("JingTie"));
    }

    [Fact]
    public void GuildShopSellsAtTheVipDiscountAndRefreshes()
    {
        Play play = NewHero();
        // 300 VIP exp is the amount this fact relies on for the guild discount that the next
        // asserts check.
        GameData.Shared.vip.FetchExp(300);
        play.Run($"click {City}/Places/Coc\nwait 1");
        // The guild checks refreshTime against the real clock, unlike the tavern, which follows
        // the game date.
        Assert.True(city.coc.sale.refreshTime > DateTime.Now.AddHours(3));
        Assert.Equal(6, city.coc.sale.products.Count);

        Product pill = Make("DaHuanDan", 3);
        city.coc.sale.products.Insert(0, pill);
        // The panel is closed and opened again so its list shows the inserted pill first, which is
        // the row Buy clicks.
        play.Run($"click {Coc}/Close\nclick {City}/Places/Coc\nwait 1\nclick {Coc}/Sale/ShopPanel/Content/Item(Clone)/Buy");
        // One pill costs 9 gold at the discount (1000 to 991), and the bag's copy keeps 9 as its
        // CostNum.
        Assert.Equal((991, 2, 1), (hero.Gold, pill.Num, hero.bag.GetNum("DaHuanDan")));
        Assert.Equal(9, hero.bag.items.First(p => p.id == "DaHuanDan").CostNum);

        play.Run($"click {Coc}/Sale/RefreshPanel/Refresh\nclick {Play.Alert}/Action/Ok");
        // Refreshing the guild's stock costs 100 gold, from 991 to 891.
        Assert.Equal(891, hero.Gold);
        Assert.DoesNotContain(pill, city.coc.sale.products);
    }

    [Fact]
    public void LevelPassPaysTheFreeTrackAndTheUnlockFailsUnpaid()
    {
        Play play = NewHero(level: 10);
        // At level 10 the first row, the level-5 reward, can be claimed.
        string got = play.Run($"click {City}/Places/Coc\nwait 1\nclick {Coc}/RewardLevel/List/Content/Item(Clone)/Get", Reward);
        Assert.Contains("领取成功，获得：", got);
        Assert.True(GameData.Shared.rewardLevel.ItemByLevel(5).hadGet);
        play.Run($"click {Reward}/Action/Ok\nclick {Coc}/RewardLevel/List/Content/Item(Clone)#2/Get\nclick {Reward}/Action/Ok");
        // The two free rows together pay 150 gold.
        Assert.Equal(1150, hero.Gold);
        Assert.Contains("继续领取", play.Run("", Coc + "/RewardLevel/List/Content/Item(Clone)"));

        string alert = play.Run($"click {Coc}/RewardLevel/Unlock\nwait 1", Play.Alert);
        Assert.Contains("充值失败！错误码：0。安卓版本尚未开放支付功能！", alert);
        Assert.False(GameData.Shared.rewardLevel.hadUnlockHigh);
        // A failed payment must also clear the wait panel.
        Assert.Throws<ArgumentException>(() => Player.Node("Canvas/WaitPanel(Clone)"));
    }

    [Fact]
    public void DailyCardPaysOnceAndNoCardOpensVip()
    {
        Play play = NewHero();
        string got = play.Run($"click {City}/Places/Coc\nwait 1\nclick {Coc}/Reward/List/Content/Item(Clone)/Get\nwait 1", Reward);
        Assert.Contains("Name \"水晶\"", got);
        // The daily card pays 10 gold, and its claim is stamped with the real date.
        Assert.Equal(1010, hero.Gold);
        Assert.Equal(DateTime.Now.Date, GameData.Shared.vip.loginCard.getTime.Date);
        Assert.Contains("已领取", play.Run($"click {Reward}/Action/Ok", Coc + "/Reward/List/Content/Item(Clone)"));
        // The month card's row, without the card.
        Assert.Contains("VIP0", play.Run($"click {Coc}/Reward/List/Content/Item(Clone)#3/Get\nwait 1", "Canvas/VipPanel(Clone)/VipLevel"));
    }

    [Fact]
    public void VipShowsLevelsAndBuyingFailsUnpaid()
    {
        Play play = NewHero();
        string vip = play.Run($"click {City}/Hero/Vip\nwait 1", "Canvas/VipPanel(Clone)");
        Assert.Contains("再购买【60水晶】，即可成为【VIP1】：", vip);
        Assert.Contains("商会9折", vip);
        string alert = play.Run($"click Canvas/VipPanel(Clone)/ShopPanel/Content/Item(Clone)/Buy\nclick {Play.Alert}/Action/Ok\nwait 1", Play.Alert);
        Assert.Contains("充值失败！错误码：0。安卓版本尚未开放支付功能！", alert);
        Assert.Null(GameData.Shared.vip.monthCard);
    }

    [Fact]
    public void TvPaysGoldAndExpThenWaitsByTheServerClock()
    {
        Play play = NewHero();
        TVModel tv = GameData.Shared.tv;
        int gold = tv.gold;
        Assert.Contains("可观看", play.Run($"click {City}/Places/TV\nwait 1", City + "/TVPanel(Clone)/RefreshPanel"));
        play.Run($"click {City}/TVPanel(Clone)/Bg/Watch\nwait 1");
        Assert.Equal((1000 + gold, 1), (hero.Gold, tv.Exp));
        // The next watch is set by the real clock, at least four minutes ahead.
        Assert.True(tv.nextWatchTime > DateTime.Now.AddMinutes(4));
        Assert.Contains("0小时", play.Run($"click {Reward}/Action/Ok", City + "/TVPanel(Clone)/RefreshPanel"));
    }

    [Fact]
    public void RefusalsAnswerAsCoded()
    {
        // Level 1 with a level-1 weapon and an empty bag triggers three refusals: the forge is
        // over the hero's level, the smelt needs the weapon taken off, and the quick smelt has no
        // level-1 gear.
        Play play = NewHero(level: 1, coin: 0);
        hero.weapon = DataManager.Shared.RandomArmor(true, 300, 1);
        string shop = play.Run($"click {City}/Places/WeaponShop\nwait 1\nclick {Forge}/Equip/List/Content/Item(Clone)\nclick {Forge}/ActionPanel/ForgeBtn\nclick {Forge}/ActionPanel/SmeltBtn\nclick {Forge}/ActionPanel/QuickSmeltBtn", "Canvas");
        Assert.Contains("锻造失败，装备等级不能超过主角等级！", shop);
        Assert.Contains("熔炼失败，需先脱下装备再熔炼！", shop);
        Assert.Contains("当前没有可熔炼的1级装备！", shop);
        // Level 5 gets past the level check, so the forge now stops on money instead.
        hero.level = 5;
        Assert.Contains("金钱不足！总共需要", play.Run($"click {Play.Alert}/Action/Ok\nclick {Forge}/ActionPanel/ForgeBtn", Play.Alert));

        hero.Coin = 100000;
        string recast = play.Run($"click {Play.Alert}/Action/Ok\nclick {Forge}/Close\nclick {City}/Places/Recast\nwait 1\nclick {Recast}/Equip/List/Content/Item(Clone)\nclick {Recast}/Info/SkillDesc/Content/Item(Clone)/Recast", "Canvas");
        Assert.Contains("精铁不足！", recast);

        // Bag full, a card already claimed today, a pass level already claimed, a programme not ready.
        for (int i = 0; i < 60; i++) hero.bag.Add(Make("32A"));
        // Keeping the refresh time ahead means opening the guild leaves its stock, including the
        // pill added next, as it is.
        city.coc.sale.refreshTime = DateTime.Now.AddHours(4);
        city.coc.sale.products.Add(Make("DaHuanDan", 3));
        string coc = play.Run($"click {Recast}/Close\nclick {City}/Places/Coc\nwait 1\nclick {Coc}/Sale/ShopPanel/Content/Item(Clone)/Buy", "Canvas");
        Assert.Contains("背包已满，请清理后再试！", coc);
        play.Run($"click {Coc}/Reward/List/Content/Item(Clone)/Get\nwait 1\nclick {Reward}/Action/Ok\nclick {Coc}/Reward/List/Content/Item(Clone)/Get\nwait 1");
        Assert.Contains("今日已领取此奖励，请明日再来吧！", play.Run("", Play.Alert));
        // Once the free row has been claimed, the same row asks for the paid track to be unlocked.
        play.Run($"click {Play.Alert}/Action/Ok\nclick {Coc}/RewardLevel/List/Content/Item(Clone)/Get\nclick {Reward}/Action/Ok\nclick {Coc}/RewardLevel/List/Content/Item(Clone)/Get");
        Assert.Contains("请先解锁高级犒赏！", play.Run("", Play.Alert));
        // Watching a second time right after the first is refused, because the next watch time has
        // not come.
        string tv = play.Run($"click {Play.Alert}/Action/Ok\nclick {Coc}/Close\nclick {City}/Places/TV\nwait 1\nclick {City}/TVPanel(Clone)/Bg/Watch\nwait 1\nclick {Reward}/Action/Ok\nclick {City}/TVPanel(Clone)/Bg/Watch", "Canvas");
        Assert.Contains("节目正在准备之中，请耐心等待！", tv);
    }
}
