using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Parse;
using UnityEngine.UI;
using Xunit;

// Jobs 13-16 through the views: the tower trial, the Babel tower, the online arena, rankings.
public class Issue8Tests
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

    // The rows of a table on the server.
    static JArray Rows(string table)
    {
        return JArray.Parse(File.ReadAllText(Path.Combine(ParseClient.StorePath, table + ".json")));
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
        int[] best = Rows("ArenaTop_3_0").Select(r => (int)r["grade"]).OrderByDescending(g => g).Take(10).ToArray();
        Assert.Equal(best, grades);

        string level = play.Run($"click {Rank}/Tab/Item(Clone)#4\nwait 1", Rank + "/Teams/Content2");
        Assert.True(level.IndexOf("\"甲\"") < level.IndexOf("\"乙\""));
        Assert.Contains("等级：Lv20", level);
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
