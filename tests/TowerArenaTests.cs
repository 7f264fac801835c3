using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Through the views: the tower trial, the Babel tower, the online arena, rankings.
public class TowerArenaTests
{
    const string City = "Canvas/CityPanel(Clone)";
    const string Tower = City + "/TowerPanel(Clone)";
    const string Arena = City + "/ArenaPanel(Clone)/Detail";
    const string Tabs = City + "/ArenaPanel(Clone)/TabPanel";
    const string Rank = City + "/ArenaPanel(Clone)/RankPanel(Clone)";

    // A new game on the store's server (one of its own when store is null), the
    // hero (the team's only member) raised to the level as a save would hold it, staying in the city
    // (its place on the map) entered anew, so the server has the hero as it is.
    static Play Hero(string name, int level, string store = null, int city = 0)
    {
        Play play = new Play(store).NewGame(name);
        Hero hero = GameData.Shared.hero;
        hero.UpgradeTo(level);
        hero.curFightCityIndex = city;
        hero.curStayCity = Singleton<DataManager>.Shared.getCityByIndex(city).id;
        play.Run($"click {City}/LeaveCity\nwait 1\nclick Canvas/MapPanel(Clone)/Map/Content/Citys/{hero.curStayCity}/Image\n" +
            "click Canvas/MapPanel(Clone)/WayInfo/Action/Back\nwait 1");
        return play;
    }

    // Opens the arena and joins its first division.
    static string Join(Play play)
    {
        return play.Run($"click {City}/Places/Arena\nwait 1\nclick {Arena}/Join\nwait 1\nclick {Play.Alert}/Action/Ok", Arena);
    }

    // The debug AddData (shown by a tap on the division's tab) writes 50 NPC rows to its table; a tap
    // on the tab again lists the rivals anew.
    static void AddNpcs(Play play)
    {
        GameData.isDebug = true;
        try { play.Run($"click {Tabs}/Top\nwait 1\nclick {Arena}/AddData\nwait 1"); }
        finally { GameData.isDebug = false; }
        play.Run($"click {Tabs}/Top\nwait 1");
    }

    // Clicks what opens a fight, plays it out and closes its result (an alert or a reward); answers what it said.
    static string Fight(Play play, string commands)
    {
        play.Run(commands);
        return play.ClosePopups(300);
    }

    static CityModel Town => Player.Node(City).GetComponent<CityVC>().city;

    [Fact]
    public void TowerTrialFloorsWonOnceRefoughtAndAllNineLiftTheCap()
    {
        Play play = Hero("甲", 30, city: 9);
        Hero hero = GameData.Shared.hero;
        (hero.HpMax, hero.Ap) = (20000, 2000);
        play.Run($"click {City}/Places/Tower\nwait 1\nclick {Tower}/Team/Item(Clone)\nclick {Tower}/Action/Fight");
        Assert.Contains("Tip \"请选择武器\"", play.Run($"click {Tower}/ArmorSelect/Armors/Item(Clone)#2", Tower + "/ArmorSelect"));
        string said = Fight(play, $"click {Tower}/ArmorSelect/Ok\nclick {Tower}/ArmorSelect/Armors/Item(Clone)\nclick {Tower}/ArmorSelect/Ok");
        Assert.Contains("首次挑战成功！\n获得100水晶\n已自动进入天师塔高一层！", said);
        Assert.Equal((100, 110), (hero.Gold, hero.Energy));
        string second = play.Run("wait 1", Tower);
        Assert.Contains("Name \"第2层：天师二\"", second);
        Assert.Contains("  Tower\n    0\n  Up", second);

        // Down to the won floor: a re-fight with its gear pays nothing.
        Assert.Contains("ReFight [button]", play.Run($"click {Tower}/Down", Tower + "/Action"));
        Assert.Contains("挑战成功！", Fight(play, $"click {Tower}/Action/ReFight"));
        Assert.Equal((100, 100), (hero.Gold, hero.Energy));

        // The last floor, with the eight below won (as a save holds them): all nine lift the trial level.
        play.Run($"click {Tower}/Close\nwait 1");
        foreach (Tower.TowerLayer layer in Town.tower.layers.Take(8)) layer.hadWin = true;
        Town.tower.curStayLayer = 8;
        play.Run($"click {City}/Places/Tower\nwait 1\nclick {Tower}/Team/Item(Clone)\nclick {Tower}/Action/Fight\nclick {Tower}/ArmorSelect/Armors/Item(Clone)\nclick {Tower}/ArmorSelect/Ok");
        Assert.Contains("恭喜！已完成天师塔所有试炼", Fight(play, $"click {Tower}/ArmorSelect/Armors/Item(Clone)\nclick {Tower}/ArmorSelect/Ok"));
        Assert.Equal(1, hero.curTrialLevel);
        Assert.Contains("  8\n", play.Run("", Tower + "/Tower"));
    }

    [Fact]
    public void BabelTowerWinPaysRecordsTheFloorAndResetsByServerTime()
    {
        Play play = Hero("甲", 10);
        Hero hero = GameData.Shared.hero;
        (hero.HpMax, hero.Ap) = (20000, 2000);
        const string Babel = City + "/BabelPanel(Clone)";
        Assert.Contains("通天塔 第1层", play.Run($"click {City}/Places/Babel\nwait 1", Babel + "/Title"));
        Assert.Contains("战斗胜利！成功挑战通天塔第1层！", Fight(play, $"click {Babel}/Fight"));
        Assert.Equal((10, 113), (hero.Gold, hero.Energy));
        Assert.Contains("通天塔 第2层", play.Run("wait 1", Babel + "/Title"));
        Assert.Equal(2, (int)Play.Rows("GameData").Single(r => (string)r["Name"] == "甲")["WuDangPaiBabel"]);
        Assert.Contains("Text \"71小时", play.Run("", Babel + "/RefreshPanel"));

        // Past its reset time by the server's clock, the tower starts again at the first floor.
        Town.babel.refreshTime = System.DateTime.Now.AddMinutes(-1);
        Assert.Contains("通天塔 第1层", play.Run($"click {Babel}/Close\nwait 1\nclick {City}/Places/Babel\nwait 1", Babel + "/Title"));
    }

    [Fact]
    public void ArenaJoinRivalsAndAFightThatMovesPointsOnTheServer()
    {
        Play rival = Hero("乙", 15);
        Join(rival);
        Play play = Hero("甲", 15, rival.saves + "-store");
        Hero hero = GameData.Shared.hero;
        (hero.HpMax, hero.Ap) = (20000, 2000);
        hero.bag.Add("ArenaTicket", 1, 1);
        // Versions compare part by part as numbers: a 1.10.0 client is newer than the server's 1.9.0.
        Play.Operator("GameInfo", "Name", "Version", "Value", "1.9.0");
        Application.version = "1.10.0";
        string list = Join(play);
        Application.version = "1.0.0";
        Play.Operator("GameInfo", "Name", "Version", "Value", "1.0.0");
        Assert.True(list.IndexOf("Name \"乙\"") < list.IndexOf("Self"));

        string info = play.Run($"click {Arena}/List/Content/Item(Clone)", Arena + "/Info");
        Assert.Contains("挑战【乙】的队伍", info);
        int gold = hero.Gold;
        Assert.Contains("挑战成功！\n获得胜点15。", Fight(play, $"click {Arena}/Info/Fight"));
        JObject row = (JObject)Play.Rows("ArenaTop_3_0").Single(r => (string)r["heroName"] == "甲");
        Assert.Equal(new[] { 0, 15, 1, 1, 1 }, new[] { "grade", "score", "winTimes", "streakWinTimes", "totalTimes" }.Select(k => (int)row[k]));
        Assert.Equal((0, 114, gold + 5), (hero.bag.GetNum("ArenaTicket"), hero.Energy, hero.Gold));

        // 乙's score is now below 甲's: the rivals are the NPC rows at or above 甲, nearest five, strongest first.
        play.Run("wait 1");
        AddNpcs(play);
        string[] names = Play.Rows("ArenaTop_3_0").Where(r => (bool)r["isNpc"] && ((int)r["grade"] > 0 || (int)r["score"] >= 15))
            .OrderBy(r => (int)r["grade"]).ThenBy(r => (int)r["score"]).Take(5).Reverse().Select(r => (string)r["heroName"]).Append("甲").ToArray();
        Transform content = Player.Node(Arena + "/List/Content");
        Assert.Equal(names, Enumerable.Range(1, content.childCount - 1).Select(i => content.GetChild(i).Find("Name").GetComponent<Text>().text));

        // A new record saved twice stays one row.
        ArenaParseItem solo = new ArenaParseItem();
        solo.Init("ArenaSolo_3_0", new Role[] { null, hero }, 1);
        solo.SaveAsync(null);
        play.Run("wait 1");
        solo.SaveAsync(null);
        play.Run("wait 1");
        Assert.Single(Play.Rows("ArenaSolo_3_0"));
    }

    [Fact]
    public void RankingsShowTheServersTopRowsForEachTab()
    {
        Play rival = Hero("乙", 15);
        Join(rival);
        Play play = Hero("甲", 20, rival.saves + "-store");
        Join(play);
        AddNpcs(play);

        string top = play.Run($"click {Arena}/Rank\nwait 1", Rank + "/Teams/Content");
        int[] grades = top.Split('\n').Where(l => l.Contains("段位：")).Select(l => System.Array.FindIndex(GameData.ArenaGradeNames, g => l.Contains("段位：" + g + "\""))).ToArray();
        int[] best = Play.Rows("ArenaTop_3_0").Select(r => (int)r["grade"]).OrderByDescending(g => g).Take(10).ToArray();
        Assert.Equal(best, grades);

        // The level and power tabs read GameData: 甲 (Lv20) above 乙 (Lv15).
        foreach (string tab in new[] { "#4", "#5" })
        {
            string rows = play.Run($"click {Rank}/Tab/Item(Clone){tab}\nwait 1", Rank + "/Teams/Content2");
            Assert.True(rows.IndexOf("\"甲\"") < rows.IndexOf("\"乙\"") && rows.Contains("等级：Lv20"), rows);
        }
        Assert.DoesNotContain("Content\n", play.Run("", Rank + "/Teams"));
    }

    [Fact]
    public void RefusalsAnswerAsCoded()
    {
        // Tower (in LongHuShan): no member picked, a member below level 30, no energy.
        Play play = Hero("甲", 1, city: 9);
        Hero hero = GameData.Shared.hero;
        Assert.Contains("请先选择要挑战的角色！", play.Run($"click {City}/Places/Tower\nwait 1\nclick {Tower}/Action/Fight", Play.Alert));
        Assert.Contains("角色未达到等级要求", play.Run($"click {Play.Alert}/Action/Ok\nclick {Tower}/Team/Item(Clone)\nclick {Tower}/Action/Fight", Play.Alert));
        hero.UpgradeTo(30);
        hero.Energy = 9;
        Assert.Contains("体力不足", play.Run($"click {Play.Alert}/Action/Ok\nclick {Tower}/Action/Fight", "Canvas/Toast(Clone)"));
        Assert.DoesNotContain("ArmorSelect", play.Run("", Tower));

        // Arena: a team below the division's level, not joined yet, no ticket, no energy.
        hero.UpgradeTo(14);
        Assert.Contains("有队友尚未达到15级", play.Run($"click {Tower}/Close\nclick {City}/Places/Arena\nwait 1", Play.Alert));
        hero.UpgradeTo(15);
        string unjoined = play.Run($"click {Play.Alert}/Action/Ok\nclick {Tabs}/Top\nwait 1", Arena);
        Assert.Contains("Grade \"尚未参赛\"", unjoined);
        Assert.Contains("Join [button]", unjoined);
        play.Run($"click {Arena}/Join\nwait 1\nclick {Play.Alert}/Action/Ok");
        AddNpcs(play);
        Assert.Contains("竞技场门票不足", play.Run($"click {Arena}/List/Content/Item(Clone)\nclick {Arena}/Info/Fight", Play.Alert));
        hero.bag.Add("ArenaTicket", 1, 1);
        hero.Energy = 5;
        Assert.Contains("体力不足", play.Run($"click {Play.Alert}/Action/Ok\nclick {Arena}/List/Content/Item(Clone)\nclick {Arena}/Info/Fight", Play.Alert));
        Assert.Equal(1, hero.bag.GetNum("ArenaTicket"));
        Assert.Null(Player.Node("Canvas").Find("BattlePanel(Clone)"));
    }
}
