/*
 * Covers creating a hero from the start screen: the create form's controls, then the hero and the
 * first city it leads to. It also covers the checked refusals for a config still loading, an empty
 * or taken name, and the client version.
 */
using System.IO;
using Parse;
using Xunit;

public class StartTests
{
    const string Create = Play.Create;

    [Fact]
    public void NewGameCreatesTheHeroAndEntersTheFirstCity()
    {
        Play play = new Play().ToCreateRole();
        string created = play.Run($"click {Create}/RoleInfo/Role/Random\nclick {Create}/RoleInfo/Sex/FeMale\nset {Create}/RoleInfo/Birthday/Month 3\n" +
            $"type {Create}/RoleInfo/Name/Input 张三丰\nclick {Create}/RoleInfo/Att/Random", Create);
        // The form dump marks the chosen sex as [on] and shows the typed name as the input's
        // value.
        Assert.Contains("FeMale [on]", created);
        Assert.Contains("input=\"张三丰\"", created);

        string city = play.Run($"click {Create}/Create\nwait 2", "Canvas/CityPanel(Clone)");

        Assert.Contains("CityName \"武当派\"", city);
        Assert.Contains("Name \"张三丰 Lv.1\"", city);
        Hero hero = GameData.Shared.hero;
        Assert.Equal(hero, GameData.Shared.teams[0]);
        Assert.False(hero.isMale);
        Assert.Equal("2B", hero.weapon.id);
        Assert.Equal(100, hero.Coin);
        Assert.Equal(120, hero.Energy);
        Assert.Equal("1", GameData.Shared.serverId);
        // The hero's id appearing in the store's GameData.json shows that the new hero reached the
        // store.
        Assert.Contains(hero.id, File.ReadAllText(Path.Combine(ParseClient.StorePath, "GameData.json")));
    }

    [Fact]
    public void CheckedMistakesAnswerAsCoded()
    {
        // Start on the first frame of a fresh start, before the server has answered.
        Singleton<DataManager>.Shared.hadLoad = false;
        // hadLoad is cleared before this Play starts, so Start answers with the loading message
        // instead of moving on.
        Play early = new Play();
        Assert.Contains("正在加载配置，请稍候……", early.Run("click Canvas/Start"));

        Play play = new Play(early.saves + "-store").ToCreateRole();
        // Typing nothing into the name input is enough to raise the empty-name alert.
        Assert.Contains("角色名称不能为空!", play.Run($"type {Create}/RoleInfo/Name/Input"));

        // The name is taken once a hero of that name is on the server.
        play.Run($"click {Play.Alert}/Action/Ok\ntype {Create}/RoleInfo/Name/Input 李四\nclick {Create}/Create\nwait 2");
        // again uses the same store, where 李四 was just created, so Create is refused and the
        // create panel stays open.
        Play again = new Play(early.saves + "-store").ToCreateRole();
        string taken = again.Run($"type {Create}/RoleInfo/Name/Input 李四\nclick {Create}/Create\nwait 2");
        Assert.Contains("角色名重复，请修改后再试！", taken);
        Assert.NotNull(Player.Node(Create));

        // Versions compare part by part as numbers: a 1.10.0 client enters a server that asks for 1.9.0.
        Play.Operator("ServerList", "ServerId", "1", "ClientVersion", "1.9.0");
        UnityEngine.Application.version = "1.10.0";
        // The version is set back to 1.0.0 before the assertion, so later Plays do not run as
        // 1.10.0.
        new Play(early.saves + "-store").ToCreateRole();
        UnityEngine.Application.version = "1.0.0";
        Assert.NotNull(Player.Node(Create));
    }
}
