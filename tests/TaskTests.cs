using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// From the city: the phone's task board, bounty quests, settings and tools, the YiJie portal.
public class TaskTests
{
    const string City = "Canvas/CityPanel(Clone)";
    const string Phone = City + "/PhonePanel(Clone)";
    const string Open = Phone + "/UnacceptedPanel/Task/Content/Item(Clone)";
    const string Taken = Phone + "/AcceptedPanel/Task/Content/Item(Clone)";
    const string Wanted = Phone + "/WantedPanel";
    const string Quest = Wanted + "/List/Content/Item(Clone)";
    const string Pick = Wanted + "/RoleSelectPanel(Clone)";
    const string Set = City + "/SetPanel(Clone)";
    const string Map = "Canvas/MapPanel(Clone)";
    const string Reward = "Canvas/AlertsPanel(Clone)/RewardPanel(Clone)";
    const string Input = "Canvas/AlertsPanel(Clone)/AlertInputPanel(Clone)";
    const string Reopen = "click " + Phone + "/Close\nwait 1\nclick " + City + "/TaskBtn\nwait 1";

    static string Text(string path) => Player.Node(path).GetComponent<Text>().text;
    static bool BoardEmpty() => Player.Node(Phone).Find("UnacceptedPanel/Task/Content/Item(Clone)") == null;
    const string AdRefresh = "click " + Phone + "/UnacceptedPanel/RefreshPanel/Refresh\nwait 1";

    // Leaves the city and goes to the city of that id on the map (or back into the same one).
    static string Travel(string cityId, bool same = false) =>
        $"click {City}/LeaveCity\nwait 1\nclick {Map}/Map/Content/Citys/{cityId}/Image\nwait 1\nclick {Map}/WayInfo/Action/{(same ? "Back" : "Start")}\nwait 5";

    // What the server's operator enters: a gift code paying Gold; answers its code.
    static string GiftCode(int gold)
    {
        var row = new JObject { ["Title"] = "礼包", ["Msg"] = "恭喜获得礼包", ["Id"] = "Gold", ["Level"] = 1, ["Num"] = gold, ["Auto"] = false,
            ["EndDate"] = new JObject { ["__type"] = "Date", ["iso"] = "2099-01-01T00:00:00.000Z" } };
        Play.Operator("GiftAll", row);
        return (string)row["objectId"];
    }
    static string EnterCode(string code) => $"click {Set}/Gift\ntype {Input}/Bg/Input {code}\nclick {Input}/Action/Ok\nwait 1";

    // A companion of that quality and career in the roster, as a save holds it.
    static void Companion(int quality, string career)
    {
        Role role = Singleton<DataManager>.Shared.RandomRole(quality, 1);
        role.UpdateRelate("Career", career);
        GameData.Shared.hero.roleBag.Add(role);
    }

    [Fact]
    public void TaskBoardAcceptsEachKindHandsInGivesUpAndRefreshes()
    {
        Play play = new Play().NewGame("任务");
        Hero hero = GameData.Shared.hero;
        hero.curFightCityIndex = 1;   // 武当派 cleared, as its save holds: 少林寺 offers all five kinds
        play.Run(Travel("ShaoLinSi") + $"\nclick {City}/TaskBtn\nwait 1");
        // Take the first open task when its kind is new, else watch the ad to roll the board again.
        var kinds = new HashSet<string>();
        for (int i = 0; i < 80 && kinds.Count < 5; i++)
            play.Run(!BoardEmpty() && kinds.Add(Text(Open + "/Title").Split(" - ")[1]) ? $"click {Open}/Action/Accept\nwait 1" : AdRefresh);
        Assert.True(kinds.SetEquals(new[] { "送外卖", "讨伐", "补给", "购物", "搜索" }));
        Assert.Equal(5, hero.tasks.Count);
        Assert.Contains("Title \"少林寺 - ", play.Run("", Phone + "/AcceptedPanel"));

        // The crusade is handed in on the battlefield: winning 少林寺's first battle kills its 山贼.
        TaskModel crusade = hero.tasks.First(t => t.title.EndsWith("讨伐"));
        (hero.HpMax, hero.Ap) = (5000, 500);   // a hero strong enough for 少林寺, as a later save holds it
        play.Run($"click {Phone}/Close\nwait 1\nclick {City}/Adventure\nwait 1\nclick {City}/AdventurePanel(Clone)/List/Content/Item(Clone)/Action/Fight");
        string said = play.ClosePopups(300);
        Assert.Contains("战斗胜利！", said);
        Assert.Contains("完成任务《少林寺 - 讨伐》", said);
        Assert.DoesNotContain(crusade, hero.tasks);
        play.Run($"click {City}/AdventurePanel(Clone)/Close\nwait 1\nclick {City}/TaskBtn\nwait 1");

        // Give up the first accepted task.
        TaskModel first = hero.tasks[0];
        play.Run($"click {Taken}/Action/GiveUp\nclick {Play.Alert}/Action/Ok\nwait 1");
        Assert.DoesNotContain(first, hero.tasks);
        Assert.Equal(3, hero.tasks.Count);

        // With the goods in the bag, Finish hands the first in here and its reward arrives.
        hero.tasks.ForEach(t => t.products.ForEach(p => hero.bag.Add(p.Clone())));
        int coin = hero.Coin;
        play.Run(Reopen);
        TaskModel done = hero.tasks.First(t => t.title == Text(Taken + "/Title"));
        Assert.True(done.isFinish);
        string reward = play.Run($"click {Taken}/Action/Finish\nwait 1", Reward);
        Assert.Contains($"完成任务《{done.title}》", reward);
        Assert.Contains(done.rewards.Last().name, reward);
        Assert.DoesNotContain(done, hero.tasks);
        Assert.Equal(2, hero.tasks.Count);
        Assert.Equal(coin + done.rewards.Where(r => r.id == "Coin").Sum(r => r.attValue * r.Num), hero.Coin);

        // Five game days on, the board rolls anew when the time next moves (closing the phone).
        CityBoard board = Player.Node(Phone).GetComponent<PhoneVC>().city.board;
        var before = board.tasks.ToList();
        GameData.Shared.curDate = board.refreshDate;
        play.Run(Reopen);
        Assert.Empty(board.tasks.Intersect(before));
        Assert.Equal("5天0小时", Text(Phone + "/UnacceptedPanel/RefreshPanel/Time/Text"));
    }

    [Fact]
    public void BountySendsCompanionsThenPaysAfterTheHours()
    {
        Play play = new Play().NewGame("悬赏");
        Companion(1, "Taoist");
        Companion(1, "Warrior");
        play.Run($"click {City}/TaskBtn\nwait 1\nclick {Phone}/TabPanel/Wanted\nclick {Quest}/Action/Send\nwait 1");
        Assert.Contains("Text \"派遣伙伴\"", play.Run("", Pick));
        play.Run($"click {Pick}/List/Content/Item(Clone)\nclick {Pick}/Ok\nwait 1");
        WantedModel.QuestItem quest = GameData.Shared.wantedModel.questItems[0];
        Assert.True(quest.isAccept);
        Assert.Single(quest.usedRoles);
        Assert.Matches($"剩余时间：{quest.needTimeHour - 1}小时59分钟|剩余时间：{quest.needTimeHour}小时0分钟", Text(Quest + "/Time"));
        Assert.Contains("任务正在进行中，请耐心等待！", play.Run($"click {Quest}/Action/Finish"));

        // The quest's hours later by the server's clock (as a save sent back then holds it).
        quest.finishTime = quest.finishTime.AddHours(-quest.needTimeHour);
        play.Run(Reopen);
        Assert.Equal("领取奖励", Text(Quest + "/Action/Finish/Text"));
        string reward = play.Run($"click {Quest}/Action/Finish\nwait 1", Reward);
        Assert.Contains($"完成任务《{quest.title}》", reward);
        Assert.Contains(quest.rewards[0].name, reward);
        Assert.DoesNotContain(quest, GameData.Shared.wantedModel.questItems);
        Assert.Equal(1, GameData.Shared.wantedModel.exp);
        Assert.True(GameData.Shared.hero.bag.GetNum(quest.rewards[0].id) >= 1);

        // A new list of quests for 50 Gold.
        GameData.Shared.hero.Gold = 50;
        var before = GameData.Shared.wantedModel.questItems.ToList();
        play.Run($"click {Reward}/Action/Ok\nclick {Wanted}/RefreshPanel/Refresh\nclick {Play.Alert}/Action/Ok\nwait 1");
        Assert.Equal(0, GameData.Shared.hero.Gold);
        Assert.Empty(GameData.Shared.wantedModel.questItems.Intersect(before));
        Assert.Equal(2, GameData.Shared.wantedModel.questItems.Count);
    }

    [Fact]
    public void SettingsGiftCodeRatingDebugToolsAndYiJie()
    {
        Play play = new Play().NewGame("设置");
        string set = play.Run($"click {City}/SetBtn\nwait 1", Set);
        Assert.Contains("PlayTime \"已游戏时间：0天0小时0分", set);
        Assert.DoesNotContain("Log", set);

        play.Run($"click {Set}/Music\nclick {Set}/Sound");
        Assert.False(GameData.Shared.isPlayMusic);
        Assert.False(GameData.Shared.isPlaySound);
        Assert.False(Player.Node(City).GetComponent<AudioSource>().isPlaying);

        string code = GiftCode(100);
        play.Run(EnterCode(code));
        Assert.Contains("恭喜获得礼包", play.Run("", Reward));
        Assert.Equal(100, GameData.Shared.hero.Gold);
        Assert.Contains(code, GameData.Shared.gotGifts);

        // The rating page answers as not rated: no reward.
        string rated = play.Run($"click {Reward}/Action/Ok\nclick {Set}/Appraise\nclick {Play.Alert}/Action/Ok\nwait 1");
        Assert.Contains("安卓版本尚未支持此功能！", rated);
        Assert.Contains("尚未评价", rated);
        Assert.Equal(100, GameData.Shared.hero.Gold);

        // Debug on: Log shows the log; Edit writes the save as plain JSON and Update loads it back.
        GameData.isDebug = true;
        try
        {
            play.Run($"click {Set}/Close\nwait 1\nclick {City}/SetBtn\nwait 1\nclick {Set}/Log\nwait 1");
            Assert.Contains("CheckSpeedCheat", Text("Canvas/LogPanel(Clone)/Content/Text"));
            play.Run("click Canvas/LogPanel(Clone)/Clear\nwait 1");
            Assert.Equal("字符数：0", Text("Canvas/LogPanel(Clone)/Num"));
            Hero hero = GameData.Shared.hero;
            play.Run($"click Canvas/LogPanel(Clone)/Close\nclick {Set}/Edit\nwait 1");
            Assert.Contains($"input=\"{hero.id}\"", play.Run("", "Canvas/EditPanel(Clone)/Content"));
            string file = Path.Combine(play.saves, "Save", hero.id, "GameData.json");
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"设置\"", "\"改名\""));
            play.Run("click Canvas/EditPanel(Clone)/Update\nwait 1");
            Assert.Equal("改名", GameData.Shared.hero.name);
        }
        finally { GameData.isDebug = false; }

        // Past city index 20 the city's YiJie portal shows on the next entry.
        GameData.Shared.hero.curFightCityIndex = 21;
        play.Run("click Canvas/EditPanel(Clone)/Close\nclick " + Set + "/Close\nwait 1\n" + Travel("WuDangPai", true));
        Assert.Contains("此世界通道正在建设当中，敬请期待！", play.Run($"click {City}/YiJie\nwait 1\nclick {City}/YiJiePanel(Clone)/Content/Gyt\nwait 1"));
    }

    [Fact]
    public void RefusalsAnswerAsCoded()
    {
        Play play = new Play().NewGame("拒绝");
        Hero hero = GameData.Shared.hero;
        play.Run($"click {City}/TaskBtn\nwait 1");
        // Ten tasks at most (at the first battle 武当派 offers deliveries only).
        while (hero.tasks.Count < 10)
            play.Run(BoardEmpty() ? AdRefresh : $"click {Open}/Action/Accept\nwait 1");
        Assert.Contains("最多同时接受10个任务", play.Run(AdRefresh + $"\nclick {Open}/Action/Accept"));
        Assert.Equal(10, hero.tasks.Count);

        // A task of 武当派 whose goods are in the bag cannot be handed in at 少林寺.
        hero.tasks[0].products.ForEach(p => hero.bag.Add(p.Clone()));
        hero.curFightCityIndex = 1;
        play.Run($"click {Phone}/Close\nwait 1\n" + Travel("ShaoLinSi") + $"\nclick {City}/TaskBtn\nwait 1");
        Assert.Contains("该任务需要到『武当派』进行提交!", play.Run($"click {Taken}/Action/Finish"));
        Assert.Equal(10, hero.tasks.Count);

        // A companion below the quest's quality is not listed, and Ok refuses.
        Companion(0, "Taoist");
        string pick = play.Run($"click {Phone}/TabPanel/Wanted\nclick {Quest}/Action/Send\nwait 1", Pick + "/List/Content");
        Assert.DoesNotContain("Item(Clone)", pick);
        Assert.Contains("未满足派遣伙伴要求", play.Run($"click {Pick}/Ok"));
        Assert.False(GameData.Shared.wantedModel.questItems[0].isAccept);

        // A gift code pays once.
        string gift = EnterCode(GiftCode(10));
        play.Run($"click {Pick}/Cancel\nclick {Phone}/Close\nwait 1\nclick {City}/SetBtn\nwait 1\n{gift}\nclick {Reward}/Action/Ok\nwait 1");
        string used = play.Run(gift, Play.Alert);
        Assert.Contains("获取礼包失败！该礼包已领取过了。", used);
    }
}
