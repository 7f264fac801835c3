using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The battle as the game joins it: Prefab/BattlePanel built by TransformUtil.BuildPrefab, BattleVC.Init,
// and the BehaviorTree running Resources/BattleTree.txt, ticked frame by frame until the result.
public class BattleTests : IDisposable
{
    static DataManager Data { get { var d = Singleton<DataManager>.Shared; if (!d.hadLoad) d.LoadAll(); return d; } }
    readonly List<string> log = new List<string>();
    Transform canvas;
    BattleVC vc;
    int results;

    // A scene left by another test goes with its OnDestroy calls (which take its observers off).
    public BattleTests()
    {
        FrameLoop.Clear();
        Debug.echo = false;
        Debug.logged += log.Add;
        UnityEngine.Random.InitState(7);
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));
        Assert.True(Data.hadLoad);
        GameData.Shared = new GameData { hero = new Hero { name = "主角" } };
        GameData.Shared.hero.animSpeed = 4;
    }

    public void Dispose() { FrameLoop.Clear(); Debug.logged -= log.Add; Debug.echo = true; }

    static Role R(string name, int hp, int ap, string talent = null, int level = 10) =>
        new Role { name = name, HpMax = hp, Ap = ap, talentSkill = talent == null ? null : Data.CreateSkill(talent, level) };

    // The six slots of a side (0-2 front row, 3-5 back row), from slot 0.
    static Role[] Side(params Role[] slots) { Array.Resize(ref slots, 6); return slots; }

    void Open(Role[] friends, Role[] enemys)
    {
        canvas ??= new GameObject("Canvas").transform;
        vc = canvas.BuildPrefab("Prefab/BattlePanel").GetComponent<BattleVC>();
        vc.Init(friends, enemys);
        vc.battleDelegate = v => results++;
    }

    // Ticks frames until the condition holds (default: the battle's result was handed over), with no error logged.
    void RunUntil(Func<bool> done = null, int frames = 20000)
    {
        done ??= () => results > 0;
        for (int i = 0; i < frames && !done(); i++)
            FrameLoop.Tick(1 / 30f);
        var errors = string.Join("\n", log.Where(l => l.StartsWith("[Error]")));
        Assert.True(done() && errors == "", "the battle did not get there; errors: " + errors);
    }

    Transform Node(string path) => vc.transform.Find("RolePanel/" + path);
    string Hp(string slot) => Node(slot + "/Hp/Text").GetComponent<Text>().text;
    bool Shown(string slot) => Node(slot).gameObject.activeSelf;
    List<string> Turns(params Role[] roles) => log.Where(l => l.Contains(" 开始回合 ")).Select(l => roles.First(r => l.StartsWith(r.id)).name + l.Substring(l.LastIndexOf(' '))).ToList();

    // ---- who attacks when ----

    [Fact]
    public void SidesTakeTurnsSlotBySlotAndEmptySlotsAreSkipped()
    {
        Role f0 = R("甲", 1000, 1), f2 = R("丙", 1000, 1), e1 = R("乙", 1000, 1);
        Open(Side(f0, null, f2), Side(null, e1));
        RunUntil(() => Turns(f0, f2, e1).Count >= 6);
        Assert.Equal(new[] { "甲 1", "乙 1", "丙 1", "甲 2", "乙 2", "丙 2" }, Turns(f0, f2, e1).Take(6));
        Assert.Equal("第2回合", vc.transform.Find("Round").GetComponent<Text>().text);
    }

    // An attacker whose own bleed takes it to exactly 0 at its round start does not attack.
    [Fact]
    public void AnAttackerBledToZeroAtRoundStartDoesNotAttack()
    {
        Role f0 = R("甲", 100, 50), e0 = R("乙", 500, 1);
        f0.buffs.Add(new LiuXueBuff("流血", f0, 100, 0, 3));
        Open(Side(f0), Side(e0));
        RunUntil();
        Assert.False(vc.battle.isWin);
        Assert.Equal(500, e0.Hp);
    }

    // ---- damage and the skill stages ----

    [Fact]
    public void AnAttackHitsTheEnemyInItsColumnFrontRowFirstForItsAttackPower()
    {
        Role f2 = R("甲", 100, 7), e0 = R("乙", 50, 3), e2 = R("丙", 50, 3), e5 = R("丁", 50, 3);
        Open(Side(null, null, f2), Side(e0, null, e2, null, null, e5));
        RunUntil(() => Hp("Enemy2") != "50/50");
        Assert.Equal("43/50", Hp("Enemy2"));
        Assert.Equal(("50/50", "50/50"), (Hp("Enemy0"), Hp("Enemy5")));
        RunUntil(() => Hp("Friend2") != "100/100");
        Assert.Equal("97/100", Hp("Friend2"));
    }

    // After the hit: a counter (Fanji, sure at level 10, 110%) lands in the attacker's turn, before the other side's.
    [Fact]
    public void ACounterStrikesBackWithinTheAttackersTurn()
    {
        Role f0 = R("甲", 1000, 10), e0 = R("乙", 1000, 10, "Fanji");
        Open(Side(f0), Side(e0));
        RunUntil(() => Turns(f0, e0).Count == 2);
        var order = log.Where(l => l.Contains("造成伤害") || l.StartsWith(e0.id + " 开始回合")).Take(3);
        Assert.Equal(new[] { "甲对乙,造成伤害10->990", "乙对甲,造成伤害11->989", e0.id + " 开始回合 1" }, order);
    }

    // YanMie's bonus of the target's whole max Hp comes with its rage cast, not with every attack.
    [Fact]
    public void RageFillsWithAttacksAndHitsTakenAndAFullBarCastsTheTalent()
    {
        Role f0 = R("甲", 100000, 10, "YanMie", 1), e0 = R("乙", 100000, 10);
        Open(Side(f0), Side(e0));
        RunUntil(() => vc.battle.roundNum == 2);
        // +10 an attack, +4 for a small hit taken; without a full bar a hit is the attack power only.
        Assert.Equal("14/200", Node("Friend0/Mp/Text").GetComponent<Text>().text);
        Assert.Equal(100000 - 10, e0.Hp);
        // The 15th attack finds the bar full: the cast spends it and heals YanMie's owner to full.
        RunUntil(() => f0.Mp == 0);
        Assert.Equal(15, vc.battle.roundNum);
        RunUntil(() => f0.Hp == 100000);
    }

    // ---- death and revive ----

    [Fact]
    public void AKilledRoleLosesItsBuffsAndLeavesTheFieldAndFuhuoBringsItBack()
    {
        Role f0 = R("甲", 1000, 0, "Fuhuo"), f1 = R("乙", 10, 0), e1 = R("丙", 1000, 20);
        f1.buffs.Add(new HudunBuff(f1, 5, 3));
        Open(Side(f0, f1), Side(null, e1));
        RunUntil(() => f1.Hp <= 0 && !Shown("Friend1"));
        Assert.Empty(f1.buffs);
        RunUntil(() => f1.Hp > 0 && Shown("Friend1") && Hp("Friend1") == "10/10");
    }

    // YiLi2 keeps its owner at 1 Hp through a deadly hit, and heals it (level 10: all) when the round ends.
    [Fact]
    public void YiLi2SurvivesADeadlyHitAndHealsAtTheRoundsEnd()
    {
        Role f0 = R("甲", 100, 0, "YiLi2"), e0 = R("乙", 10000, 1000);
        Open(Side(f0), Side(e0));
        RunUntil(() => f0.Hp < 100);
        Assert.Equal(1, f0.Hp);
        RunUntil(() => vc.battle.roundNum == 2 && Hp("Friend0") == "100/100");
    }

    // A role killed under ChaoDu (no revive) stays dead even when the kill leaves it at exactly 0 Hp.
    [Fact]
    public void ARoleKilledUnderChaoDuToExactlyZeroIsNotRevived()
    {
        Role f0 = R("甲", 1000, 0, "Fuhuo"), f1 = R("乙", 10, 0), e1 = R("丙", 1000, 10, "ChaoDu");
        Open(Side(f0, f1), Side(null, e1));
        RunUntil(() => f1.Hp <= 0);
        RunUntil(() => f1.Hp > 0 || vc.battle.roundNum == 4);
        Assert.Equal(0, f1.Hp);
        Assert.False(Shown("Friend1"));
    }

    // ---- the end of a battle ----

    [Fact]
    public void TheBattleIsWonWhenNoEnemyIsLeftAndTheResultIsHandedOverOnce()
    {
        Role f0 = R("甲", 100, 30), e0 = R("乙", 60, 10), e3 = R("丙", 60, 10);
        Open(Side(f0), Side(e0, null, null, e3));
        RunUntil();
        Assert.True(vc.battle.isWin);
        Assert.Equal(1, results);
        for (int i = 0; i < 60; i++) FrameLoop.Tick(1 / 30f);
        Assert.Equal(1, results);
    }

    // Shijie's cross strike when its owner dies after the last enemy (the battle ends, as a loss).
    [Fact]
    public void ShijieOfARoleDyingAfterTheLastEnemyEndsTheBattle()
    {
        Role f0 = R("甲", 40, 1000, "Shijie"), e0 = R("乙", 100, 1, "Shijie");
        Open(Side(f0), Side(e0));
        RunUntil();
        Assert.False(vc.battle.isWin);
    }

    // An extra attack (Lianji2) after the first killed the last enemy, with a strike that picks its
    // targets around the default one (row, column, cone) or the weakest enemy (Juji).
    [Theory, InlineData("Sweep", 1), InlineData("Through", 1), InlineData("Cone", 10), InlineData("Juji", 1)]
    public void AnExtraAttackAfterTheLastEnemyFellEndsTheBattle(string strike, int level)
    {
        Role f0 = R("甲", 100, 1000, "Lianji2"), e0 = R("乙", 10, 1);
        f0.specialSkill = Data.CreateSkill(strike, level);
        Open(Side(f0), Side(e0));
        RunUntil();
        Assert.True(vc.battle.isWin);
    }

    [Fact]
    public void TheBattleIsGivenUpAtRound99()
    {
        Role f0 = R("甲", 100, 0), e0 = R("乙", 100, 0);
        Open(Side(f0), Side(e0));
        RunUntil(frames: 40000);
        Assert.False(vc.battle.isWin);
        Assert.Equal(99, vc.battle.roundNum);
    }

    // ---- the campaign battles, played from the first city of a new game (tests/Play.cs) as a person plays them ----

    const string City = "CityPanel(Clone)", Adv = City + "/AdventurePanel(Clone)", Battle = "BattlePanel(Clone)";
    Play play;
    Hero hero => GameData.Shared.hero;
    Adventure adventure => Find(Adv).GetComponent<AdventureVC>().city.adventure;

    void NewGameInCity()
    {
        play = new Play().NewGame("张三");
        play.Run("wait 1\nclick Canvas/" + City + "/Adventure");
        play.ClosePopups();
    }

    // The start screen's Canvas, under which every screen is built; paths go from it.
    static Transform Scene => FrameLoop.Roots.First(g => g.name == "Canvas").transform;
    static Transform Find(string path) => Scene.Find(path);

    Transform Row(int i) => Find(Adv + "/List/Content").GetChild(i + 1);
    // The toasts shown.
    static string Toasts() => string.Concat(Enumerable.Range(0, Scene.childCount).Select(Scene.GetChild).Where(c => c.name == "Toast(Clone)").Select(Play.Texts));

    void Click(Transform node)
    {
        Assert.True(node.gameObject.activeInHierarchy, node.name + " is not shown");
        node.GetComponent<Button>().onClick.Invoke();
        play.player.Wait(0.1f);
    }

    void Until(Func<bool> done, float seconds = 300)
    {
        for (float t = 0; t < seconds && !done(); t += 0.5f) play.player.Wait(0.5f);
        Assert.True(done(), "not reached in " + seconds + "s of play");
    }

    string Fight(int row)
    {
        Click(Row(row).Find("Action/Fight"));
        Assert.NotNull(Find(Battle));
        var said = play.ClosePopups(300);
        Assert.NotEqual("", said);
        Assert.Null(Find(Battle));
        return said;
    }

    [Fact]
    public void AnAdventureBattlePlaysToAWinThatPaysAndMovesTheCampaignOn()
    {
        NewGameInCity();
        int energy = hero.Energy, coin = hero.Coin, items = hero.bag.items.Count;
        Click(Row(0).Find("Action/Fight"));
        Until(() => Play.Popups().Count > 0);
        var reward = Play.Popups().Single(p => p.name == "RewardPanel(Clone)");
        Assert.StartsWith("冒险战斗胜利！获得以下奖励：经验", Play.Texts(reward));
        Assert.Equal(energy - 5, hero.Energy);
        Assert.True(hero.Coin > coin && hero.Exp > 0);
        Assert.Equal(items + reward.Find("List").childCount - 3, hero.bag.items.Count);
        Assert.Equal((3, 1), (adventure.stars[0].value, hero.curFightBattleIndex));
        play.ClosePopups();
        Assert.Null(Find(Battle));
        Assert.True(Row(0).Find("Star/3").gameObject.activeSelf);
        Assert.True(Row(1).Find("Action/Fight").gameObject.activeSelf);

        // A loss costs nothing and changes nothing; the checks before a fight answer as coded.
        (hero.HpMax, hero.weapon) = (1, null);
        energy = hero.Energy;
        Assert.Contains("战斗失败!", Fight(1));
        Assert.Equal(energy, hero.Energy);
        Assert.Equal((0, 1), (adventure.stars[1].value, hero.curFightBattleIndex));
        hero.Energy = 4;
        Click(Row(0).Find("Action/Fight"));
        Assert.Contains("体力不足", Toasts());
        hero.Energy = 100;
        while (hero.bag.CheckSize()) hero.bag.items.Add(Data.CreateProduct("32B", 1, 1));
        Click(Row(0).Find("Action/Fight"));
        Assert.Contains("背包已满", Toasts());
        Assert.Null(Find(Battle));
    }

    [Fact]
    public void ASweepOfA3StarBattlePaysAtOnceWithinTheDailyCount()
    {
        NewGameInCity();
        // A win where a teammate fell (the enemy in slot 1 strikes slot 1 first) gives 2 stars, and a
        // 2-star battle cannot be swept.
        GameData.Shared.teams[1] = new Role { name = "路人", HpMax = 1, Ap = 0 };
        var (weapon, ap, hp) = (hero.weapon, hero.Ap, hero.HpMax);
        (hero.weapon, hero.Ap, hero.HpMax) = (null, 1, 2000);
        Fight(0);
        Assert.Equal(2, adventure.stars[0].value);
        Click(Row(0).Find("Action/Clean"));
        Assert.Contains("三星通关才能扫荡此战场！", play.ClosePopups());
        Assert.Equal(0, adventure.stars[0].cleanTimes);

        GameData.Shared.teams[1] = null;
        (hero.weapon, hero.Ap, hero.HpMax) = (weapon, ap, hp);
        Fight(0);
        Assert.Equal(3, adventure.stars[0].value);
        // Above the cap, so a level-up (which fills energy up to the cap) leaves it alone.
        hero.Energy = 500;
        DateTime date = GameData.Shared.curDate;
        for (int i = 1; i <= 3; i++)
        {
            int energy = hero.Energy;
            Click(Row(0).Find("Action/Clean"));
            Assert.Contains("扫荡战场战斗胜利！", play.ClosePopups());
            Assert.Equal(energy - 5, hero.Energy);
            Assert.Equal(i, adventure.stars[0].cleanTimes);
            Assert.Equal($"({i}/3)", Row(0).Find("CleanTimes").GetComponent<Text>().text);
        }
        Assert.True(GameData.Shared.curDate >= date.AddHours(15));
        Click(Row(0).Find("Action/Clean"));
        Assert.Contains("今日已达到扫荡次数上限", play.ClosePopups());
        Assert.Equal(3, adventure.stars[0].cleanTimes);
    }

    [Fact]
    public void TheCitys3StarRewardIsClaimedOnceAfterEveryBattleHas3Stars()
    {
        NewGameInCity();
        int gold = hero.Gold;
        Click(Find(Adv + "/Reward"));
        Assert.Contains("需要三星通关所有关卡才可获得此奖励", play.ClosePopups());
        Assert.Equal(gold, hero.Gold);
        Fight(0);
        Fight(1);
        var said = Fight(2);
        Assert.Contains("已三星通关所有关卡，快去领取通关奖励吧！", said);
        Assert.Contains("已通关当前城市所有关卡", said);
        Assert.Equal(1, hero.curFightCityIndex);
        int items = hero.bag.items.Count;
        Click(Find(Adv + "/Reward"));
        Assert.Contains("恭喜三星通关所有关卡", play.ClosePopups());
        Assert.Equal((gold + 30, items + 2), (hero.Gold, hero.bag.items.Count));
        Assert.True(adventure.hadRewarded);
        Assert.True(Find(Adv + "/Reward/Tip").gameObject.activeSelf);
        Click(Find(Adv + "/Reward"));
        Assert.Contains("已领取奖励。", play.ClosePopups());
        Assert.Equal(gold + 30, hero.Gold);
    }

    [Fact]
    public void InABattleSpeedSkipFromRound20DpsBondsAndGivingUp()
    {
        NewGameInCity();
        // A long battle: a hero of much life and little strength, with a bond.
        (hero.HpMax, hero.weapon, hero.Ap) = (2000, null, 1);
        hero.UpdateRelate("Career", "Warrior");
        Click(Row(0).Find("Action/Fight"));
        var battle = Find(Battle).GetComponent<BattleVC>().battle;
        Click(Find(Battle + "/Speed"));
        Assert.Equal("x1", Find(Battle + "/Speed/Text").GetComponent<Text>().text);
        Assert.Contains("开通【VIP1】或主角达到5级时可使用『2倍』时间加速", Toasts());
        hero.level = 5;
        Click(Find(Battle + "/Speed"));
        Assert.Equal("x2", Find(Battle + "/Speed/Text").GetComponent<Text>().text);
        Assert.Equal(2, hero.animSpeed);
        Click(Find(Battle + "/Speed"));
        Assert.Equal("x1", Find(Battle + "/Speed/Text").GetComponent<Text>().text);
        Assert.Contains("开通【VIP3】可使用『3倍』时间加速", Toasts());
        Click(Find(Battle + "/Skip"));
        Assert.Contains("第20回合后可开启极速战斗！", Toasts());
        Assert.False(battle.isSkip);

        // The chart: a bar for each role of both sides, the hero's first.
        Click(Find(Battle + "/DpsBtn"));
        Until(() => Find(Battle + "/Dps/Content").childCount == 3);
        Assert.Contains("张三", Play.Texts(Find(Battle + "/Dps/Content").GetChild(1)));
        Click(Find(Battle + "/FriendRelate"));
        Assert.StartsWith("武者队伍：1要求：", Play.Texts(Find(Battle + "/RelatePanel(Clone)/List/Content")));
        Click(Find(Battle + "/RelatePanel(Clone)/Close"));
        Click(Find(Battle + "/EnemyRelate"));
        Assert.Equal(1, Find(Battle + "/RelatePanel(Clone)/List/Content").childCount);
        Click(Find(Battle + "/RelatePanel(Clone)/Close"));

        Until(() => battle.roundNum >= 20);
        Click(Find(Battle + "/Skip"));
        Assert.True(battle.isSkip);
        Until(() => Play.Popups().Count > 0, 20);
        Assert.True(battle.isWin);
        play.ClosePopups();

        // Giving up loses the battle; closing it adds its rounds to the game's time.
        Click(Row(0).Find("Action/Fight"));
        battle = Find(Battle).GetComponent<BattleVC>().battle;
        Click(Find(Battle + "/Close"));
        Assert.Contains("放弃战斗！", Toasts());
        Until(() => Play.Popups().Count > 0, 10);
        DateTime date = GameData.Shared.curDate;
        Assert.Contains("战斗失败!", play.ClosePopups());
        Assert.Equal(date.AddHours(battle.roundNum), GameData.Shared.curDate);
    }
}
