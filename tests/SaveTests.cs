/*
 * Drives the start screen's Load panel end to end through Play scripts. The tests cover continuing
 * a save into its city, deleting one, and backing one up to the store and fetching it into another
 * save folder. They also cover the refusals for an empty list, an empty or unknown id, a banned
 * hero and a client that is too old. Server rows are changed with Operator, which is in scope
 * through using static Play.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using static Play;
using Parse;
using Xunit;

// From the start screen's Load, with two saves on disk: 甲, then 乙 (the newer, listed first).
public class SaveTests
{
    /// <summary>
    /// Row is the first save row: 乙 in the TwoSaves layout, or the remaining save once the first
    /// has been deleted.
    /// </summary>
    const string Row = "Canvas/SavePanel(Clone)/List/Content/Item(Clone)";
    const string Input = "Canvas/AlertsPanel(Clone)/AlertInputPanel(Clone)";

    /// <summary>
    /// 甲 comes from a fresh Play. 乙 comes from a Play given a store folder beside it and the same
    /// save folder. A third Play over both then opens Load, so the list is already drawn when it is
    /// returned.
    /// </summary>
    static Play TwoSaves()
    {
        Play first = new Play().NewGame("甲");
        new Play(first.saves + "-store", first.saves).NewGame("乙");
        Play play = new Play(first.saves + "-store", first.saves);
        play.Run("wait 1\nclick Canvas/Load\nwait 1");
        return play;
    }

    [Fact]
    public void ContinueLoadsTheSaveIntoItsCity()
    {
        Play play = TwoSaves();
        Assert.Contains("Name \"乙\"", play.Run("", Row));

        string city = play.Run($"click {Row}/Enter\nwait 1", "Canvas/CityPanel(Clone)");

        Assert.Contains("CityName \"武当派\"", city);
        Assert.Contains("Name \"乙 Lv.1\"", city);
        Assert.Equal("乙", GameData.Shared.hero.name);
        Assert.Equal(100, GameData.Shared.hero.Coin);
    }

    [Fact]
    public void DeleteRemovesTheSaveFolderAndItsRow()
    {
        Play play = TwoSaves();
        string list = play.Run($"click {Row}/Delete\nclick {Play.Alert}/Action/Ok\nwait 1", "Canvas/SavePanel(Clone)/List/Content");

        Assert.DoesNotContain("乙", list);
        Assert.Contains("Name \"甲\"", list);
        // Only one folder is left under Save, so Delete removes the save's files and not just its
        // row.
        Assert.Single(Directory.GetDirectories(play.saves + "/Save"));
    }

    [Fact]
    public void BackUpThenRestoreInAnotherSaveFolder()
    {
        Play play = TwoSaves();
        Assert.Contains("备份成功！", play.Run($"click {Row}/Upload\nclick {Play.Alert}/Action/Ok\nwait 1"));
        // The backup's objectId is read from the first entry of the store's GameSave2.json, and it
        // is the id typed into Fetch below.
        string id = (string)JArray.Parse(File.ReadAllText(Path.Combine(ParseClient.StorePath, "GameSave2.json")))[0]["objectId"];

        // Given only the store, this Play gets a save folder of its own, so Load first reports
        // that there are no saves and that alert is dismissed before Fetch.
        Play other = new Play(ParseClient.StorePath);
        other.Run($"wait 1\nclick Canvas/Load\nwait 1\nclick {Play.Alert}/Action/Ok\nclick Canvas/SavePanel(Clone)/Fetch\ntype {Input}/Bg/Input {id}\nclick {Input}/Action/Ok\nwait 1");
        Assert.Contains("下载成功！", other.Run("", Play.Alert));
        string city = other.Run($"click {Play.Alert}/Action/Ok\nclick {Row}/Enter\nwait 1", "Canvas/CityPanel(Clone)");
        Assert.Contains("Name \"乙 Lv.1\"", city);

        // The server's UploadSave flag makes entering a city back the save up too.
        Operator("GameData", "Name", "甲", "UploadSave", true);
        // Deletes the top row, 乙, so Row now points at 甲, whose city is then entered;
        // GameSave2.json then holding 甲 shows the backup ran.
        new Play(ParseClient.StorePath, play.saves).Run("wait 1\nclick Canvas/Load\nwait 1\nclick Canvas/SavePanel(Clone)/List/Content/Item(Clone)/Delete\nclick " + Play.Alert + "/Action/Ok\nwait 1\nclick " + Row + "/Enter\nwait 2");
        Assert.Contains("\"甲\"", File.ReadAllText(Path.Combine(ParseClient.StorePath, "GameSave2.json")));
    }

    [Fact]
    public void RefusalsAnswerAsCoded()
    {
        Play empty = new Play();
        Assert.Contains("尚未搜寻到任何异世界！", empty.Run("wait 1\nclick Canvas/Load\nwait 1", Play.Alert));
        empty.Run($"click {Play.Alert}/Action/Ok\nclick Canvas/SavePanel(Clone)/Fetch\nclick {Input}/Action/Ok");
        Assert.Contains("存档id不能为空", empty.Run("", Play.Alert));
        empty.Run($"click {Play.Alert}/Action/Ok\nclick Canvas/SavePanel(Clone)/Fetch\ntype {Input}/Bg/Input nosuchsave\nclick {Input}/Action/Ok\nwait 1");
        Assert.Contains("下载失败！", empty.Run("", Play.Alert));

        Play play = TwoSaves();
        Operator("GameData", "Name", "乙", "BlackReason", "此角色已被封禁");
        play = new Play(ParseClient.StorePath, play.saves);
        Assert.Contains("此角色已被封禁", play.Run($"wait 1\nclick Canvas/Load\nwait 1\nclick {Row}/Enter", Play.Alert));

        Operator("GameData", "Name", "乙", "BlackReason", "");
        Operator("ServerList", "ServerId", "1", "ClientVersion", "9.9.9");
        play = new Play(ParseClient.StorePath, play.saves);
        Assert.Contains("需要客户端版本9.9.9", play.Run($"wait 1\nclick Canvas/Load\nwait 1\nclick {Row}/Enter", Play.Alert));
        // Player.Node throws ArgumentException for a path that is not present, so this shows the
        // map was never opened.
        Assert.Throws<System.ArgumentException>(() => Player.Node("Canvas/MapPanel(Clone)"));

        // Versions compare part by part as numbers: a 1.10.0 client is newer than 1.9.0.
        Operator("ServerList", "ServerId", "1", "ClientVersion", "1.9.0");
        // Application.version is static, so it is set back to 1.0.0 right after the run and later
        // Plays do not start at 1.10.0.
        UnityEngine.Application.version = "1.10.0";
        play = new Play(ParseClient.StorePath, play.saves);
        play.Run($"wait 1\nclick Canvas/Load\nwait 1\nclick {Row}/Enter\nwait 1");
        UnityEngine.Application.version = "1.0.0";
        Assert.NotNull(Player.Node("Canvas/MapPanel(Clone)"));
    }
}
