/*
 * The tests drive the game through Play, which runs typed commands: each starts a new game, clicks
 * scene nodes by path, advances time with wait, and then checks both the texts that Player prints
 * and the fields of GameData.Shared. Most tests start from OnTheMap, which marks the first city as
 * won and leaves it. Because the scene and GameData are static and shared, the tests run one at a
 * time, and each check reads the state left by the commands just before it.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static Play;

// On the map: travel, enter and leave a city, sieges, time-driven events.
public class MapTests
{
    const string Map = "Canvas/MapPanel(Clone)";
    const string City = "Canvas/CityPanel(Clone)";
    /// <summary>
    /// WayInfo is a child of the map panel, so this path only resolves while the map is shown.
    /// </summary>
    const string Way = Map + "/WayInfo";

    // A new game whose hero has won the first city, so the second is in reach; standing on the map.
    static Play OnTheMap()
    {
        Play play = new Play().NewGame("行者");
        GameData.Shared.hero.curFightCityIndex = 1;
        play.Run($"click {City}/LeaveCity");
        return play;
    }

    [Fact]
    public void TravelPaysTheWayRunsTheCarAndEntersTheCity()
    {
        Play play = OnTheMap();
        DateTime date = GameData.Shared.curDate;
        // The second argument to Run names the node whose texts come back, here the way panel
        // opened by clicking the city's image.
        string way = play.Run($"click {Map}/Map/Content/Citys/ShaoLinSi/Image", Way);
        Assert.Contains("Title \"武当派 - 少林寺\"", way);
        Assert.Contains("Time \"时间：1.0小时\"", way);
        Assert.Contains("Num \"50\"", way);

        play.Run($"click {Way}/Action/Start");
        Assert.Equal(50, GameData.Shared.hero.Coin);
        // Player.Node throws ArgumentException for a path missing from the scene, so this proves
        // the city panel is closed while travelling.
        Assert.Throws<ArgumentException>(() => Player.Node(City));
        string city = play.Run("wait 1", City);

        Assert.Contains("CityName \"少林寺\"", city);
        Assert.Equal("ShaoLinSi", GameData.Shared.hero.curStayCity);
        // Two hours pass: one for leaving the city (as the next test shows) and one for the
        // one-hour way.
        Assert.Equal(date.AddHours(2), GameData.Shared.curDate);
    }

    [Fact]
    public void LeavingSavesTheCityAndTheGameAndEnteringOpensItsPlaces()
    {
        Play play = new Play().NewGame("行者");
        // The per-city save under the hero's id folder; its write time is taken before leaving so
        // that a later write can be detected.
        string cityFile = $"{play.saves}/Save/{GameData.Shared.hero.id}/WuDangPai.json.e";
        DateTime saved = File.GetLastWriteTimeUtc(cityFile);
        DateTime date = GameData.Shared.curDate;

        play.Run($"click {City}/LeaveCity");
        Assert.Throws<ArgumentException>(() => Player.Node(City));
        Assert.Equal(date.AddHours(1), GameData.Shared.curDate);
        Assert.True(File.GetLastWriteTimeUtc(cityFile) > saved);

        // Back on the way panel re-enters the same city, and entering costs another hour.
        string places = play.Run($"click {Way}/Action/Back\nwait 1", City + "/Places");
        Assert.Contains("Tavern [button]", places);
        Assert.Equal(date.AddHours(2), GameData.Shared.curDate);
        play.Run("quit");
        // Only quitting is checked for writing the game's own save file.
        Assert.True(File.Exists($"{play.saves}/Save/{GameData.Shared.hero.id}/GameData.json.e"));
    }

    [Fact]
    public void ASiegeBlocksTheGateUntilEscapedOrFought()
    {
        Play play = new Play().NewGame("行者");
        GameData.Shared.hero.curFightCityIndex = 1;
        play.Run($"click {City}/LeaveCity");
        // The siege MonsterModel raised on that hour falls on the first city, and comes now.
        MonsterModel.MonsterItem siege = Assert.Single(GameData.Shared.monsterSiege.nextItems);
        (siege.cityIndex, siege.happenDate) = (0, GameData.Shared.curDate);
        play.Run($"click {Way}/Action/Back\nwait 1");
        // GetNowMonster(0) returns the siege on the first city now that its date has come.
        Assert.Same(siege, GameData.Shared.monsterSiege.GetNowMonster(0));

        // Leaving is blocked; Escape watches an ad to its end and lets the hero pass.
        Assert.Contains("正在被", play.Run($"click {City}/LeaveCity", City + "/MonsterPanel(Clone)/Desc"));
        // The one-second wait lets the ad finish before the gate is checked.
        play.Run($"click {City}/MonsterPanel(Clone)/Escape\nwait 1");
        Assert.Throws<ArgumentException>(() => Player.Node(City));

        // Entering is blocked too; a won fight lifts the siege and pays its reward.
        Hero hero = GameData.Shared.hero;
        (hero.Ap, hero.HpMax) = (5000, 50000);
        int coin = hero.Coin;
        // Energy 9 is refused with a 体力不足 message, and the retry with 10 goes through.
        hero.Energy = 9;
        play.Run($"click {Map}/Map/Content/Citys/WuDangPai/Image\nclick {Way}/Action/Back\nclick {Map}/MonsterPanel(Clone)/Fight");
        Assert.Contains("体力不足", Player.Show());
        hero.Energy = 10;
        // Sixty seconds of waiting lets the battle play out to its reward.
        play.Run($"click {Map}/MonsterPanel(Clone)/Fight\nwait 60");
        Assert.Contains("驱逐奖励", Player.Show());
        Assert.True(hero.Coin > coin);
        Assert.Null(GameData.Shared.monsterSiege.GetNowMonster(0));
    }

    [Fact]
    public void TimeBringsEnergyGiftsBirthdaysAndLevelRewards()
    {
        Play play = new Play().NewGame("行者");
        Hero hero = GameData.Shared.hero;
        hero.Energy = 100;
        // Sixty-one seconds of waiting adds one Energy, so 100 becomes 101.
        play.Run("wait 61");
        Assert.Equal(101, hero.Energy);

        // A teammate at the hero's birthday brings gold; a level up brings LongJing.
        GameData.Shared.teams[1] = Singleton<DataManager>.Shared.CreateRole("101", "50 1 1");
        // The date is set one hour before the hero's birthday, so leaving the city, which adds an
        // hour, lands on it.
        GameData.Shared.curDate = new DateTime(2026, hero.birthday.Month, hero.birthday.Day).AddHours(-1);
        play.Run($"click {City}/LeaveCity");
        Assert.True(hero.Gold > 0);
        // Each call fills a whole experience bar, giving one level per call; two calls give two
        // rewards and two LongJing.
        hero.FetchExp(hero.GetExpMax(), null);
        hero.FetchExp(hero.GetExpMax(), null);
        play.Run("wait 1");
        string rewards = play.ClosePopups();
        // Splitting on a phrase yields one more piece than the phrase's occurrences.
        Assert.Equal(2, rewards.Split("升级奖励").Length - 1);
        Assert.Equal(2, rewards.Split("龙井1").Length - 1);
        Assert.Equal(2, hero.bag.GetNum("LongJing"));

        // Gifts on the server arrive once; energy is caught up from the server's time on load.
        Operator("Gift", new JObject { ["HeroId"] = hero.id, ["HadGot"] = false, ["Title"] = "补偿", ["Msg"] = "维护补偿", ["Id"] = "JingTie", ["Level"] = 1, ["Num"] = 3 });
        Operator("GiftAll", new JObject { ["Auto"] = true, ["EndDate"] = new JObject { ["__type"] = "Date", ["iso"] = "2099-01-01T00:00:00.000Z" }, ["Title"] = "开服", ["Msg"] = "开服礼包", ["Id"] = "JingTie", ["Level"] = 1, ["Num"] = 2 });
        hero.Energy = 0;
        // Thirty minutes of server time catch Energy up from 0, landing in the 30 to 32 range
        // below.
        OnlineModel.Shared.lastServerTime = DateTime.Now.AddMinutes(-30);
        OnlineModel.Shared.lastRunSeconds = 0;
        // Loading twice proves each gift arrives once: the targeted 3 plus the automatic 2 make 5
        // JingTie.
        for (int i = 0; i < 2; i++)
        {
            // Each pass restarts the program on the same store and save folder, then loads the
            // save.
            play = new Play(Parse.ParseClient.StorePath, play.saves);
            play.Run("wait 1\nclick Canvas/Load\nwait 1\nclick Canvas/SavePanel(Clone)/List/Content/Item(Clone)/Enter\nwait 1");
        }
        Assert.Equal(5, GameData.Shared.hero.bag.GetNum("JingTie"));
        Assert.InRange(GameData.Shared.hero.Energy, 30, 32);
    }

    [Fact]
    public void RefusalsAnswerAsCoded()
    {
        Play play = OnTheMap();
        Assert.Contains("未开放", play.Run($"click {Map}/Map/Content/Citys/XiYu/Image", Alert));
        play.Run($"click {Alert}/Action/Ok\nclick {Map}/Map/Content/Citys/EMeiPai/Image\nclick {Way}/Action/Start");
        Assert.Contains("过于凶险", Player.Show(Alert));

        // Short of Coin, the way costs 2 Energy a segment once confirmed; short of both, it fails.
        GameData.Shared.hero.Coin = 0;
        play.Run($"click {Alert}/Action/Ok\nclick {Map}/Map/Content/Citys/ShaoLinSi/Image\nclick {Way}/Action/Start");
        Assert.Contains("是否消耗2点体力进行移动？", Player.Show(Alert));
        play.Run($"click {Alert}/Action/Ok\nwait 1");
        Assert.Equal(118, GameData.Shared.hero.Energy);
        GameData.Shared.hero.Energy = 1;
        // With 1 Energy, below the 2 a segment costs, the confirmed move fails.
        play.Run($"click {City}/LeaveCity\nclick {Map}/Map/Content/Citys/WuDangPai/Image\nclick {Way}/Action/Start\nclick {Alert}/Action/Ok");
        Assert.Contains("当前体力不足，移动失败！", Player.Show(Alert));
    }

    // The way on the map goes through the cheaper of two markers, though the other lies nearer the end.
    [Fact]
    public void PathTakesTheShortestWay()
    {
        OnTheMap();
        FindPathVC vc = Player.Node(Map).GetComponent<FindPathVC>();
        // A fresh map transform and an empty wayNodes list leave only the five points below in
        // play.
        vc.map = new UnityEngine.GameObject("Map").transform;
        vc.wayNodes.Clear();
        // From (20,50) to (100,0), the route via (50,30) costs 36.1 + 58.3 = 94.4 and the route
        // via (50,20) costs 42.4 + 53.9 = 96.3, so the former is chosen.
        UnityEngine.Transform[] points = new[] { (20, 50), (100, 0), (70, 50), (50, 30), (50, 20) }.Select(p =>
        {
            UnityEngine.Transform t = new UnityEngine.GameObject("Point").transform;
            t.position = new UnityEngine.Vector3(p.Item1, p.Item2, 0);
            vc.wayNodes.Add(new FindPathVC.WayNode(t));
            return t;
        }).ToArray();
        vc.FindPath(points[0], points[1]);
        Assert.Equal(new[] { points[0], points[3], points[1] }, vc.pathNodes.Select(n => n.trans));
    }
}
