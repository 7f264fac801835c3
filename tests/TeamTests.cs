/*
 * Drives the first city's team screens through Play scripts and checks both the drawn panels and
 * the live GameData behind them. Each test starts a new game as 甲 and then sets the hero, the
 * bench (roleBag) and the teams slots directly before clicking. That way the UI opens on a
 * prepared state. The helpers give the live GameData and hero, a bench companion of a chosen
 * career, and a team whose slot 0 is empty.
 */
using System.Linq;
using Xunit;

// In the first city: recruit, team and bench, equipment, ChuanGong, quality, realm, bonds.
public class TeamTests
{
    /// <summary>
    /// Panel paths under the city; Ok is the confirm button of whichever alert is open.
    /// </summary>
    const string City = "Canvas/CityPanel(Clone)";
    const string Tavern = City + "/TavernPanel(Clone)";
    const string Bag = City + "/RoleBagPanel(Clone)";
    const string Info = Bag + "/RoleInfoNode";
    const string Train = City + "/TrainingPanel(Clone)";
    const string Ok = Play.Alert + "/Action/Ok";

    /// <summary>
    /// These are expression-bodied, so every use reads GameData.Shared afresh rather than a value
    /// captured once.
    /// </summary>
    static GameData Data => GameData.Shared;
    static Hero Hero => GameData.Shared.hero;

    static Play Game() => new Play().NewGame("甲");

    /// <summary>
    /// A random companion whose Career bond is set to career, Taoist unless given; tests put it on
    /// the bench or straight into teams.
    /// </summary>
    static Role Mate(string career = "Taoist")
    {
        Role role = DataManager.Shared.RandomRole(1, 1);
        role.UpdateRelate("Career", career);
        return role;
    }

    // Moves the hero to the last slot, as a save holds a team the player has rearranged.
    static void HeroLast()
    {
        // Emptying slot 0 makes the first formation item a free slot. A level 3 hero may fill it,
        // and a level 1 hero may not.
        Data.teams[0] = null;
        Data.teams[5] = Hero;
    }

    [Fact]
    public void RecruitPaysGoldOrItemsAndTheLuckMeterGuaranteesAQuality()
    {
        Play play = Game();
        // Gold 1000 with one 龙井 held. The ten-cup party buys the 9 missing at 30 each, 270. The
        // later single party buys one more for 30. That leaves 1000 - 270 - 30 = 700.
        Hero.Gold = 1000;
        Hero.bag.Add(DataManager.Shared.CreateProduct("LongJing", 1, 1));

        // The held LongJing and Gold for the 9 missing pay the big tea party.
        string alert = play.Run($"click {City}/Places/Tavern\nwait 1\nclick {Tavern}/Recruit2/Low10", Play.Alert);
        Assert.Contains("【龙井】不足，是否花费【水晶x270】购买【9份】并举办？", alert);
        Assert.Contains("伙伴招募", play.Run($"click {Ok}\nwait 1", Play.Alert));
        Assert.Equal(10, Hero.roleBag.roles.Count);
        Assert.Equal(0, Hero.bag.GetNum("LongJing"));
        Assert.Contains("下次茶会必定招募精良伙伴", play.Run($"click {Ok}", Tavern + "/Recruit2/LowLuck"));

        // The full luck meter makes the next recruit 精良.
        Assert.Contains("精良</color>品质伙伴", play.Run($"click {Tavern}/Recruit2/Low1\nclick {Ok}\nwait 1", Play.Alert));
        Assert.Equal(11, Hero.roleBag.roles.Count);
        Assert.Equal(700, Hero.Gold);

        string preview = play.Run($"click {Tavern}/Recruit2/Preview\nwait 1", Tavern + "/Recruit2/PreviewPanel/RoleInfo");
        Assert.Contains("Quality \"传说\"", preview);

        // A 龙井 sold in the sale tab is no longer counted by the recruit buttons.
        Hero.bag.Add(DataManager.Shared.CreateProduct("LongJing", 1, 1));
        // Closes and reopens the tavern so the new 龙井 appears in the sale list, then sells it. The
        // next single party again asks to buy its one 龙井.
        play.Run($"click {Ok}\nclick {Tavern}/Close\nwait 3\nclick {City}/Places/Tavern\nwait 1\nclick {Tavern}/Sale/Bag/List/Content/Item(Clone)\nwait 1\nclick {Tavern}/Sale/ProductInfoPanel/Action/Sale\nwait 1");
        Assert.Contains("【龙井】不足，是否花费【水晶x30】购买【1份】并举办？", play.Run($"click {Tavern}/Recruit2/Low1", Play.Alert));
    }

    [Fact]
    public void DragACompanionIntoTheTeamAndBackToTheBench()
    {
        Play play = Game();
        // Level 3 opens the first slot, which HeroLast leaves empty for the drag.
        Hero.level = 3;
        HeroLast();
        Role mate = Mate();
        Hero.roleBag.Add(mate);

        string view = play.Run($"click {City}/RolebagBtn\nwait 1\ndrag {Bag}/List/Content/RoleNode/RoleImage {Bag}/FormationPanel/Item(Clone)\nwait 1", Bag);
        Assert.Same(mate, Data.teams[0]);
        Assert.Empty(Hero.roleBag.roles);
        Assert.Contains($"Name \"{mate.name} Lv1\"", view);
        // Only the companion is Taoist here, since the hero has no bond yet, so the count reads 1.
        Assert.Contains("RelateDesc [button]\n    Text \"羁绊：道士(1)", view);
        Assert.Contains($"队伍战斗力：{Data.GetTeamPower()}", view);

        // Dragging the team image back onto the bench list empties slot 0. It returns the same
        // object to the bench and blanks the bond text.
        view = play.Run($"drag {Bag}/FormationPanel/Item(Clone)/TeamImage {Bag}/List\nwait 1", Bag);
        Assert.Null(Data.teams[0]);
        Assert.Same(mate, Hero.roleBag.roles[0]);
        Assert.Contains("Text \"羁绊：\"", view);
    }

    [Fact]
    public void EquipReplaceAndTakeOffGearFromTheFilteredBag()
    {
        Play play = Game();
        Hero.bag.Add(DataManager.Shared.CreateProduct("32A", 1, 1));
        Hero.bag.Add(DataManager.Shared.CreateProduct("32B", 1, 1));
        play.Run($"click {City}/RolebagBtn\nwait 1\nclick {Bag}/FormationPanel/Item(Clone)\nwait 1");

        // An empty slot opens the bag on armours alone.
        string list = play.Run($"click {Info}/Armor\nwait 1", Info + "/BagPanel(Clone)/BagFilterPanel/List");
        Assert.Contains("布衣", list);
        Assert.DoesNotContain("铁剑", list);
        play.Run($"click {Info}/BagPanel(Clone)/BagFilterPanel/List/Content/Item(Clone)\nwait 1\nclick {Info}/BagPanel(Clone)/BagFilterPanel/ProductInfoPanel/EquipPanel/Equip\nwait 1");
        Assert.Equal("布衣", Hero.armor.name);

        // The hero already holds a weapon, so its slot shows the equipped item, and Replace opens
        // a bag at Canvas level rather than under the info node.
        play.Run($"click {Info}/Weapon\nwait 1\nclick {Info}/ProductInfoPanel/EquipPanel/Replace\nwait 1\nclick Canvas/BagPanel(Clone)/BagFilterPanel/List/Content/Item(Clone)\nwait 1\nclick Canvas/BagPanel(Clone)/BagFilterPanel/ProductInfoPanel/EquipPanel/Replace\nwait 1");
        Assert.Equal("铁剑", Hero.weapon.name);
        Assert.Contains("Name \"铁剑\"", play.Run("", Info + "/Weapon"));

        play.Run($"click {Info}/Armor\nwait 1\nclick {Info}/ProductInfoPanel/EquipPanel/Takeoff\nwait 1");
        Assert.Null(Hero.armor);
        // The replace and the take-off both return gear to the bag: the old 木剑 and 布衣, one each.
        // Ordering by n == "木剑" puts false first.
        Assert.Equal(new[] { "布衣", "木剑" }, Hero.bag.items.Select(p => p.name).OrderBy(n => n == "木剑"));
        Assert.All(Hero.bag.items, p => Assert.Equal(1, p.Num));
    }

    [Fact]
    public void ChuanGongReturnsTheGearAndGivesTheTeammateTheCultivation()
    {
        Play play = Game();
        Role mate = Mate();
        mate.armor = (Armor)DataManager.Shared.CreateProduct("32A", 1, 1);
        Hero.roleBag.Add(mate);
        // The companion sits both on the bench and in slot 1, and exp is its total cultivation
        // taken before the transfer.
        Data.teams[1] = mate;
        int exp = mate.TotalRealmExp();

        // The teammate giving the transfer is not offered as its own receiver.
        string team = play.Run($"click {City}/RolebagBtn\nwait 1\nclick {Bag}/List/Content/RoleNode\nwait 1\nclick {Info}/Action/ChuanGong", Info + "/Team");
        Assert.DoesNotContain($"Name \"{mate.name}\"", team);
        // The first listed teammate, the hero, receives the transfer. After Ok the giver leaves
        // the bench and its armour lands in the hero's bag.
        string alert = play.Run($"click {Info}/Team/Item(Clone)", Play.Alert);
        Assert.Contains($"指定队友将获得<color=#00FF00>{exp}修为</color>", alert);
        play.Run($"click {Ok}\nwait 1");
        Assert.Empty(Hero.roleBag.roles);
        Assert.Equal(exp, Hero.RealmExp);
        Assert.Equal("布衣", Hero.bag.items.Single().name);
    }

    [Fact]
    public void QualityRisesAfterAWonChallengeForThePrice()
    {
        // Seeds Unity's random generator so the challenge fights repeat the same way on every run.
        UnityEngine.Random.InitState(4);
        Play play = Game();
        Hero.UpgradeTo(15);
        Hero.Coin = 10000;
        // A 兵书 in use gives the hero's side 暴击3 against its stronger copy.
        Hero.special = (Special)DataManager.Shared.CreateProduct("BingShu", 1, 1);
        Hero.specialEndDate = Data.curDate.AddHours(24);

        string quality = play.Run($"click {City}/Places/Training\nwait 1", Train + "/Quality");
        Assert.Contains("Fight [button]\n    Text \"开始挑战\"", quality);
        // The price is the first quoted value after Cost2 in the dump: split on Cost2, then on
        // quotes, and take index 1.
        int price = int.Parse(quality.Split("Cost2")[1].Split('"')[1]);
        // A lost challenge costs nothing and may be fought again.
        for (int i = 0; i < 10 && !play.Run("", Train + "/Quality/Fight").Contains("升级品质"); i++)
        {
            Assert.Contains("训练结束", play.Run($"click {Train}/Quality/Fight\nwait 10", Play.Alert));
            play.Run($"click {Ok}\nwait 1");
        }
        // Energy below the starting 120 shows that at least one fight was fought before the
        // upgrade appeared.
        Assert.True(Hero.Energy < 120);
        Assert.Contains("品质成功升级到<color=#EAD7B0>出众</color>！", play.Run($"click {Train}/Quality/Fight", Play.Alert));
        Assert.Equal(1, Hero.quality);
        Assert.Equal(10000 - price, Hero.Coin);
    }

    [Fact]
    public void RealmTakesTheBenchCultivationBreaksThroughAndComprehends()
    {
        Play play = Game();
        Role mate = Mate();
        // The companion already holds realm 1 with the Baoji talent and goes first in teams, with
        // the hero second.
        mate.UpgradeRealmTo(1, "Baoji");
        Data.teams[0] = mate;
        Data.teams[1] = Hero;
        Hero.level = 10;
        Hero.RealmExp = 499;
        Hero.roleBag.Add(Mate());
        Hero.roleBag.Add(Mate());
        Hero.Gold = 100;

        play.Run($"click {City}/Places/Training\nwait 1\nclick {Train}/Realm/AddRealm\nwait 1");
        // Set to 1000, the slider shows Num equal to the bench's summed TotalRealmExp, so it stops
        // at what the bench holds. OK then absorbs it all.
        string sale = play.Run($"set {Train}/Realm/SalePanel(Clone)/Change/Slider 1000", Train + "/Realm/SalePanel(Clone)");
        Assert.Contains("Num \"" + (Hero.roleBag.roles.Sum(r => r.TotalRealmExp())), sale);
        play.Run($"click {Train}/Realm/SalePanel(Clone)/OK\nwait 1");
        Assert.Empty(Hero.roleBag.roles);
        Assert.Contains("AddRealm [button]\n    Text \"突破\"", play.Run("", Train + "/Realm"));

        Assert.Contains("恭喜！成功突破至【筑基】境界！获得天赋技能【", play.Run($"click {Train}/Realm/AddRealm\nwait 1", Play.Alert));
        Assert.Equal(1, Hero.Realm);

        // The teammate (first in the list) comprehends one of three talents for 100 Gold.
        string select = play.Run($"click {Ok}\nclick {Train}/Team/Item(Clone)\nwait 1\nclick {Train}/Realm/Comprehend\nwait 1", Train + "/Realm/SkillSelect/Skills");
        string first = select.Split('\n').First(l => l.Contains("Name \"")).Split('"')[1];
        // Rage talents are not offered: the pool holds none.
        Assert.DoesNotContain("怒气", select);
        // The pool string from GetSkillIdStr(2, true) is also checked directly for the QiongDing
        // id.
        Assert.DoesNotContain("QiongDing,", DataManager.Shared.GetSkillIdStr(2, true));
        play.Run($"click {Train}/Realm/SkillSelect/Skills/Item(Clone)/Ok\nwait 1");
        Assert.Equal(first, mate.talentSkill.Title());
        Assert.Equal(0, Hero.Gold);
        Assert.True(mate.comprehendTime > System.DateTime.Now);

        // A rare talent is comprehended again at 大乘.
        mate.talentSkill = DataManager.Shared.CreateSkill("YanMie", 10);
        mate.Realm = 11;
        // A past comprehendTime allows another comprehension, and Gold falling to 0 shows the 100
        // was charged again.
        mate.comprehendTime = System.DateTime.Now.AddDays(-1);
        Hero.Gold = 100;
        play.Run($"click {Train}/Team/Item(Clone)\nwait 1\nclick {Train}/Realm/Comprehend\nwait 1");
        Assert.Equal(0, Hero.Gold);
    }

    [Fact]
    public void BondsActivateFreeAndChangeForTheItem()
    {
        Play play = Game();
        Role mate = Mate("Warrior");
        Data.teams[0] = mate;
        // The Warrior companion is first in teams and the hero second, and one Transfer item is in
        // the bag.
        Data.teams[1] = Hero;
        Hero.bag.Add(DataManager.Shared.CreateProduct("Transfer", 1, 1));
        const string Node = Train + "/Relate/List/Content/Item(Clone)";

        // The hero has no bond: 道士 is activated after a warning.
        Assert.Contains("角色职业被激活后只能通过转职令修改", play.Run($"click {City}/Places/Training\nwait 1\nclick {Node}/List/Item(Clone)\nclick {Node}/Active", Play.Alert));
        Assert.Contains("恭喜！甲已激活职业羁绊：【道士】", play.Run($"click {Ok}", Play.Alert));
        Assert.Equal("Taoist", Hero.relates["Career"]);
        Assert.Contains("当前职业：道士", play.Run($"click {Ok}", Node));

        // The teammate's 武者 changes to 道士 for a 转职令.
        string view = play.Run($"click {Train}/Team/Item(Clone)\nwait 1\nclick {Node}/List/Item(Clone)\nclick {Node}/Active\nclick {Ok}\nclick {Ok}", Train + "/Relate");
        Assert.Equal("Taoist", mate.relates["Career"]);
        Assert.Equal(0, Hero.bag.GetNum("Transfer"));
        Assert.Contains("羁绊：道士(2)", view);

        // RelatePanel: what each bond of the team gives.
        string panel = play.Run($"click {Train}/Relate/RelateDesc\nwait 1", "Canvas/RelatePanel(Clone)/List/Content");
        Assert.Contains("Name \"道士\"\n    Num \"队伍：2\"", panel);
        Assert.Contains("Desc \"治疗生命最低的队友", panel);
    }

    [Fact]
    public void RefusalsAnswerAsCoded()
    {
        Play play = Game();
        Role mate = Mate();
        Hero.roleBag.Add(mate);

        // The hero cannot leave the team, nor give up its slot to a companion.
        Assert.Contains("主角本身不能下阵!", play.Run($"click {City}/RolebagBtn\nwait 1\ndrag {Bag}/FormationPanel/Item(Clone)/TeamImage {Bag}/List"));
        Assert.Contains("主角本身不能下阵!", play.Run($"wait 3\ndrag {Bag}/List/Content/RoleNode/RoleImage {Bag}/FormationPanel/Item(Clone)"));
        // Level too low: a new slot opens at level 3.
        HeroLast();
        // The hero is still level 1, so the emptied slot 0 rejects the drag and stays null.
        Assert.Contains("主角达到<color=#00ff00ff>3级</color>可上阵新队友", play.Run($"click {Bag}/Close\nwait 3\nclick {City}/RolebagBtn\nwait 1\ndrag {Bag}/List/Content/RoleNode/RoleImage {Bag}/FormationPanel/Item(Clone)"));
        Assert.Null(Data.teams[0]);

        // Not enough Gold for a party; a full bench takes no more.
        play.Run($"click {Bag}/Close\nwait 3\nclick {City}/Places/Tavern\nwait 1\nclick {Tavern}/Recruit2/High1");
        Assert.Contains("金钱不足！", play.Run($"click {Ok}"));
        // The one companion already there plus 19 more fills the bench at 20, and the refused
        // party adds none.
        Hero.roleBag.roles.AddRange(Enumerable.Range(0, 19).Select(i => Mate()));
        Assert.Contains("队友人数已达上限，无法再招募更多队友了！", play.Run($"wait 3\nclick {Tavern}/Recruit2/Low1"));
        Assert.Equal(20, Hero.roleBag.roles.Count);

        // Quality and realm need the level; a change of bond needs its item; Comprehend once a server day.
        Hero.RealmExp = 500;
        play.Run($"click {Tavern}/Close\nwait 3\nclick {City}/Places/Training\nwait 1");
        Assert.Contains("角色未达到指定等级，请先提升等级。", play.Run($"click {Train}/Quality/Fight", Play.Alert));
        Assert.Contains("角色未达到指定等级，请先提升等级。", play.Run($"click {Ok}\nclick {Train}/Realm/AddRealm\nwait 1", Play.Alert));
        Hero.UpdateRelate("Career", "Warrior");
        Role sage = Mate();
        sage.UpgradeRealmTo(1, "Baoji");
        // sage has a realm 1 talent, but its comprehendTime is 20 hours ahead, so the Comprehend
        // below is refused.
        sage.comprehendTime = System.DateTime.Now.AddHours(20);
        Data.teams[0] = sage;
        play.Run($"click {Ok}\nclick {Train}/Close\nwait 3\nclick {City}/Places/Training\nwait 1");
        const string Node = Train + "/Relate/List/Content/Item(Clone)";
        Assert.Contains("转职令不足!", play.Run($"click {Node}/List/Item(Clone)\nclick {Node}/Active", Play.Alert));
        Assert.Contains("还未吸取到足够的天地灵气，尚不能领悟新天赋技能！", play.Run($"click {Ok}\nclick {Train}/Team/Item(Clone)\nwait 1\nclick {Train}/Realm/Comprehend\nwait 1", Play.Alert));

        // The top realm still shows, and breaks through no further.
        Hero.Realm = 12;
        Hero.RealmExp = Hero.GetRealmExpMax();
        // Item(Clone)#2 picks the second team item, the hero, which HeroLast moved to slot 5
        // behind sage.
        Assert.Contains("境界：渡劫", play.Run($"click {Ok}\nclick {Train}/Team/Item(Clone)#2\nwait 1", Train + "/Realm/Realm"));
        Assert.Contains("当前已是最高境界。", play.Run($"click {Train}/Realm/AddRealm\nwait 1", Play.Alert));
        Assert.Equal(12, Hero.Realm);
    }
}
