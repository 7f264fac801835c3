/*
 * Drives one city's adventure screen. It lists each battle in the city's data with its enemies,
 * drops, stars, and fight and sweep buttons, and it runs those battles. Start draws the refresh
 * timer and the list, wires the buttons, then moves the shared game clock forward one hour;
 * OnDestroy moves it forward again and saves. A real fight opens a battle panel and gets its
 * result through a delegate. A sweep skips the panel and calls the same end-of-battle handler with
 * null. That handler grants rewards, updates stars and the hero's progress pointer, redraws the
 * list and saves the city.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdventureVC : MonoBehaviour
{
    /// <summary>
    /// Holds both the static battle data (item) and this city's progress (adventure). Start reads
    /// it at once, so it must be set before Start runs.
    /// </summary>
    public CityModel city;

    void Start()
    {
        RefrshTime();
        RefreshView(true);
        RegisterListener();

        // Entering the screen costs one in-game hour, and observers of RefreshTime are told about
        // the new date.
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
    }

    void OnDestroy()
    {
        // Leaving the screen costs another hour, and GameData.Save runs after the change so the
        // new date is stored.
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);

        GameData.Save();
    }

    void RegisterListener()
    {
        // The debug-only buttons are shown and wired here. RefreshBtn reloads all data, skips 24
        // hours and redraws the view; TestBtn opens a fixed test battle.
        if (GameData.isDebug)
        {
            transform.Find("RefreshBtn").gameObject.SetActive(true);
            transform.Find("RefreshBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                Singleton<DataManager>.Shared.LoadAll();
                foreach (var item in Singleton<DataManager>.Shared.mapData.list)
                {
                    // After LoadAll, city.item is pointed at the reloaded entry with the same id.
                    // If no entry matches, the old item is kept.
                    if (city.item.id == item.id)
                    {
                        city.item = item;
                        break;
                    }
                }
                GameData.Shared.curDate = GameData.Shared.curDate.AddHours(24);
                Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
                RefreshView();
            });
            transform.Find("TestBtn").gameObject.SetActive(true);
            transform.Find("TestBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                OpenTestBattle();
            });
        }

        transform.Find("Reward").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The three products are built on every click but only go into the bag on the
            // claimable path. Otherwise the panel just previews them. The gold amount grows with
            // the city index: index 2 gives (2 + 1) * 30 = 90.
            if (!city.adventure.hadRewarded)
            {
                var goldProduct = Singleton<DataManager>.Shared.CreateProduct("Gold", 1, (city.item.index + 1) * 30);
                var suNvDan = Singleton<DataManager>.Shared.CreateProduct("SuNvDan", 1, 1);
                var guiHuaJiu = Singleton<DataManager>.Shared.CreateProduct("GuiHuaJiu", 1, 1);
                if (city.adventure.isAll3Stars())
                {
                    // The flag is set first, so any later click goes to the "already claimed"
                    // alert instead of granting the reward again.
                    city.adventure.hadRewarded = true;
                    var reward = RewardVC.Create(transform, "三星通关奖励", "恭喜三星通关所有关卡，获得以下奖励：");
                    reward.audioName = "Task";
                    GameData.Shared.hero.bag.Add(goldProduct);
                    reward.Add(goldProduct);
                    GameData.Shared.hero.bag.Add(suNvDan);
                    reward.Add(suNvDan);
                    GameData.Shared.hero.bag.Add(guiHuaJiu);
                    reward.Add(guiHuaJiu);
                    RefreshView();
                }
                else
                {
                    var reward = RewardVC.Create(transform.root, "三星通关奖励", "需要三星通关所有关卡才可获得此奖励，继续加油吧！可获得奖励：");
                    reward.Add(goldProduct);
                    reward.Add(suNvDan);
                    reward.Add(guiHuaJiu);
                }
            }
            else
            {
                AlertUtil.Show(transform, "三星通关奖励", "已领取奖励。");
            }
        });
    }

    void RefrshTime()
    {
        // Passes adventure.refreshTime to the RefreshPanel countdown. When the callback reports
        // ready, the adventure's Refresh runs with the reported time. The timer is then armed
        // again through this same method and the list is redrawn.
        transform.Find("RefreshPanel").GetComponent<RefreshVC>().RefreshView(city.adventure.refreshTime, true, "可刷新", (isReady, nowTime) =>
        {
            if (isReady)
            {
                city.adventure.Refresh(nowTime);
                RefrshTime();
                RefreshView();
            }
        });
    }

    // 刷新视图
    void RefreshView(bool firstLoad = false)
    {
        // The Reward button animates only when the reward can be claimed (all battles at three
        // stars and not yet claimed). Its Tip child shows once the reward has been claimed.
        var rewardBtn = transform.Find("Reward");
        rewardBtn.GetComponent<Animator>().enabled = city.adventure.isAll3Stars() && !city.adventure.hadRewarded;
        rewardBtn.Find("Tip").gameObject.SetActive(city.adventure.hadRewarded);

        var content = transform.Find("List").Find("Content");
        // The list is rebuilt from scratch on every call, with one node per entry of
        // city.item.battles in order. Index iBattle is also used into adventure.stars, so stars
        // needs at least as many entries as there are battles.
        content.GetComponent<AutoListVC>().Clear();
        for (int iBattle = 0; iBattle < city.item.battles.Count; iBattle++)
        {
            var battle = city.item.battles[iBattle];

            var cloneItem = content.GetComponent<AutoListVC>().BuildNode();

            // 副本视图刷新
            cloneItem.Find("Name").GetComponent<Text>().text = battle.name;
            cloneItem.Find("Desc").GetComponent<Text>().text = battle.desc;
            cloneItem.Find("Cost").GetComponent<CostVC>().Init("Energy", battle.energy);

            // 敌人构建视图
            var enemyContent = cloneItem.transform.Find("Enemy/Content").GetComponent<AutoListVC>();
            enemyContent.Clear();

            // Enemies are grouped by id, so only the first entry with a given id gets an icon. A
            // later entry with a higher level replaces the stored role. Example: the same id at
            // levels 3 and 5 gives one icon whose popup shows the level-5 role.
            var enemys = new Dictionary<string, Role>();
            foreach (var roleItem in battle.roles)
            {
                var role = roleItem.role;
                if (!enemys.ContainsKey(roleItem.id))
                {
                    enemys.Add(roleItem.id, role);

                    var clone = enemyContent.BuildNode();
                    clone.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[role.quality];
                    TransformUtil.ImageCenterCrop(clone.Find("Image"), "Role/" + role.image);
                    clone.Find("Name").GetComponent<Text>().text = role.name;
                    clone.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // The role is looked up when the icon is clicked, not when it is built, so
                        // the popup sees any higher-level replacement made later in the loop.
                        RoleInfoVC.Create(transform, enemys[roleItem.id], false, true);
                    });
                }
                else if (enemys[roleItem.id].level < role.level)
                {
                    enemys[roleItem.id] = role;
                }
            }

            var scoreStr = string.Format("推荐战斗力：{0}", battle.power);
            // In debug mode the power text also shows the gain over the previous battle and an
            // average step of (last power − first power) / 9. For example, powers 100 to 1000 give
            // a step of 100.
            if (GameData.isDebug && iBattle > 0)
            {
                scoreStr += string.Format(" {0}/{1}", battle.power - city.item.battles[iBattle - 1].power, (city.item.battles[city.item.battles.Count - 1].power - city.item.battles[0].power) / 9);
            }
            cloneItem.Find("Score").GetComponent<Text>().text = scoreStr;
            cloneItem.Find("DropPer").GetComponent<Text>().text = "概率：" + getPerstr(battle);

            var dropContent = cloneItem.transform.Find("Drop/Content").GetComponent<AutoListVC>();
            dropContent.Clear();
            foreach (var drop in battle.drops)
            {
                var clone = dropContent.BuildNode();
                var armor = drop.armor;
                clone.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[armor.quality];
                clone.Find("Icon").GetComponent<Image>().sprite = (Sprite)Resources.Load("Product/" + armor.icon, typeof(Sprite));
                // In debug mode each drop name also shows its drop chance with two decimals.
                clone.Find("Name").GetComponent<Text>().text = armor.name + (GameData.isDebug ? "/" + drop.per.ToString("F2") : "");
                clone.GetComponent<Button>().onClick.AddListener(() =>
                {
                    ProductInfoVC.Create(transform, armor);
                });
            }

            var star = cloneItem.Find("Star");
            // A value of 0 hides the whole Star node. Children "1" to "3" each show when the value
            // is at least their number.
            star.gameObject.SetActive(city.adventure.stars[iBattle].value > 0);
            star.Find("1").gameObject.SetActive(city.adventure.stars[iBattle].value >= 1);
            star.Find("2").gameObject.SetActive(city.adventure.stars[iBattle].value >= 2);
            star.Find("3").gameObject.SetActive(city.adventure.stars[iBattle].value >= 3);

            // Target marks the battle the hero is currently up to: the same city index and the
            // same battle index.
            cloneItem.Find("Target").gameObject.SetActive(GameData.Shared.hero.curFightCityIndex == city.item.index && GameData.Shared.hero.curFightBattleIndex == iBattle);

            var fightNode = cloneItem.Find("Action/Fight");
            // Fight shows for every battle in cities already passed, for battles up to and
            // including the current one in this city, and for all battles in debug mode. Example:
            // with the hero at city 2, battle 3, city 2 shows battles 0–3, city 1 shows all, and
            // city 3 shows none.
            fightNode.gameObject.SetActive(GameData.Shared.hero.curFightCityIndex > city.item.index || (GameData.Shared.hero.curFightCityIndex == city.item.index && GameData.Shared.hero.curFightBattleIndex >= iBattle) || GameData.isDebug);
            // Existing listeners are cleared first, so a click runs only this battle's handler.
            fightNode.GetComponent<Button>().onClick.RemoveAllListeners();
            fightNode.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Bag room is checked before energy. Energy is only checked here; it is spent
                // later, in the end-of-battle handler, and only on a win.
                if (GameData.Shared.hero.bag.CheckSize())
                {
                    if (GameData.Shared.hero.Energy >= battle.energy)
                    {
                        OpenBattle(battle, false);
                    }
                    else
                    {
                        ToastUtil.Show(transform, "体力不足，请休息或补充后再来挑战吧！");
                    }
                }
                else
                {
                    ToastUtil.Show(transform, "背包已满，请清理后再试！");
                }
            });

            // The star entry is captured so the sweep handler reads the current star value and
            // sweep counter at click time.
            var starItem = city.adventure.stars[iBattle];
            var cleanTimesText = cloneItem.Find("CleanTimes");
            cleanTimesText.gameObject.SetActive(starItem.value > 0);
            // Shows the sweeps used so far against the limit set by the current VIP tier.
            cleanTimesText.GetComponent<Text>().text = string.Format("({0}/{1})", starItem.cleanTimes, GameData.Shared.vip.cur.cleanTimesMax);

            var cleanNode = cloneItem.Find("Action/Clean");
            cleanNode.gameObject.SetActive(starItem.value > 0);
            cleanNode.GetComponent<Button>().onClick.AddListener(() =>
            {
                // A sweep needs exactly three stars and must stay under the VIP limit. It then
                // runs the same bag and energy checks as a fight. The counter goes up before
                // OpenBattle, so a sweep counts even though it has no battle panel.
                if (starItem.value == 3)
                {
                    if (starItem.cleanTimes >= GameData.Shared.vip.cur.cleanTimesMax)
                    {
                        AlertUtil.Show(transform, "扫荡战场", "今日已达到扫荡次数上限，请明日重置后再来吧。\n提升VIP等级，可提升每日扫荡次数上限哦！");
                    }
                    else
                    {
                        if (GameData.Shared.hero.bag.CheckSize())
                        {
                            if (GameData.Shared.hero.Energy >= battle.energy)
                            {
                                starItem.cleanTimes++;
                                OpenBattle(battle, true);
                            }
                            else
                            {
                                ToastUtil.Show(transform, "体力不足，请休息或补充后再来挑战吧！");
                            }
                        }
                        else
                        {
                            ToastUtil.Show(transform, "背包已满，请清理后再试！");
                        }
                    }
                }
                else
                {
                    AlertUtil.Show(transform, "扫荡战场", "三星通关才能扫荡此战场！战斗胜利后无任何战友离开战场可获得三星评价。");
                }
            });
        }

        // On the first load in the city the hero is fighting in, the content is scrolled so the
        // current battle's node comes into view.
        if (firstLoad && GameData.Shared.hero.curFightCityIndex == city.item.index)
        {
            // The layout is rebuilt immediately so the node positions and sizes read below are up
            // to date in this same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(content.GetComponent<RectTransform>());
            // The node is taken at child index curFightBattleIndex + 1, one more than the battle
            // index.
            var cur = content.GetChild(GameData.Shared.hero.curFightBattleIndex + 1);
            var rect = cur.GetComponent<RectTransform>();
            // 计算滚动高度
            var y = -(rect.localPosition.y - rect.rect.height / 2) - transform.Find("List").GetComponent<RectTransform>().rect.height;
            // Only the vertical position changes: content moves by y, which is computed from the
            // node's local y, half its height and the List's height.
            content.localPosition = new Vector2(content.localPosition.x, content.localPosition.y + y);
        }
    }

    /// <summary>
    /// Puts each enemy clone in the slot given by its pos, so every pos must be below
    /// GameData.TeamMax; empty slots stay null. The team array from DeepClone is what the battle
    /// panel receives as friends.
    /// </summary>
    void OpenBattle(CityBattle battleItem, bool clean)
    {
        var friends = (Role[])GameData.Shared.teams.DeepClone();
        var exp = 0;
        var coin = 0;
        var enemys = new Role[GameData.TeamMax];
        foreach (var item in battleItem.roles)
        {
            var role = item.role.Clone();
            enemys[item.pos] = role;
            // Rewards are summed per enemy using integer division at each step: Power / 5 / level
            // for exp and Power / 12 / level for coin. Example: power 600 at level 2 gives 60 exp
            // and 25 coin.
            exp += role.Power() / 5 / role.level;
            coin += role.Power() / 12 / role.level;
        }

        // A null vc means a sweep, which always takes the win path. On a loss, only the guidance
        // alert is shown and the battle panel is destroyed when OK is pressed; no energy is spent
        // and no rewards are given.
        BattleVC.BattleDelegate onBattleEnd = (vc) =>
        {
            var hero = GameData.Shared.hero;
            if (vc != null && !vc.battle.isWin)
            {
                // 打开战斗失败弹框引导
                AlertUtil.Show(transform.root, "战斗结束", "战斗失败!\n\n如何提升战力：\n1、做任务、吃食物、战斗以获取经验并提升等级\n2、收集并强化装备\n3、招募队友及升级品质\n4、调整阵型及装备搭配", true).okDelegate =
                    () =>
                    {
                        Destroy(vc.gameObject);
                    };
            }
            else
            {
                // Energy is deducted only here, after a win or a sweep.
                hero.Cost("Energy", battleItem.energy);

                // 获取奖励并打开面板
                var rewardVC = RewardVC.Create(transform.root, vc != null ? "冒险" : "扫荡战场", "战斗胜利！获得以下奖励：", () =>
                {
                    if (vc != null)
                    {
                        Destroy(vc.gameObject);
                    }
                });
                if (vc == null)
                {
                    rewardVC.audioName = "task";
                }
                // Exp and coin go into the bag, and the bag's callback hands each resulting
                // product to the reward panel.
                hero.bag.Add("Exp", 1, exp, (product) =>
                {
                    rewardVC.Add(product);
                });
                hero.bag.Add("Coin", 1, coin, (product) =>
                {
                    rewardVC.Add(product);
                });

                // 物品掉落
                foreach (var drop in battleItem.drops)
                {
                    // 计算概率
                    if (RandomUtil.Rand(0, 100) < drop.per)
                    {
                        var product = drop.armor.Clone();
                        hero.bag.Add(product);
                        rewardVC.Add(product);
                    }
                }

                // Stars are recalculated only after a real battle; a sweep leaves them as they
                // are.
                if (vc != null)
                {
                    var teamateNum = GameData.Shared.GetTeamateNum();
                    var battleTeamateNum = 0;
                    foreach (var friend in vc.battle.friends)
                    {
                        // A teammate counts as present if its slot is filled, its Hp is above 0,
                        // and its "Race" relation is not "Cloner".
                        if (friend != null && friend.Hp > 0 && friend.GetRelateId("Race") != "Cloner")
                        {
                            battleTeamateNum += 1;
                        }
                    }
                    var deadNum = teamateNum - battleTeamateNum;
                    // Stars are 3 minus the teammates lost, with a minimum of 1. Example: 5
                    // teammates with 4 present gives 2 stars, and losing 3 gives 1. The stored
                    // value is only ever raised.
                    var star = 3 - deadNum < 1 ? 1 : 3 - deadNum;
                    if (star > city.adventure.stars[battleItem.index].value)
                    {
                        city.adventure.stars[battleItem.index].value = star;
                    }

                    // 3星通关
                    if (city.adventure.isAll3Stars() && !city.adventure.hadRewarded)
                    {
                        AlertUtil.Show(transform.root, "战斗结束", "已三星通关所有关卡，快去领取通关奖励吧！");
                    }
                }

                // Progress moves forward only when the battle just won is the hero's current
                // frontier battle. Replaying an earlier battle changes nothing.
                if (hero.curFightCityIndex == city.item.index && hero.curFightBattleIndex == battleItem.index)
                {
                    hero.curFightBattleIndex += 1;

                    //通知排行版当前关卡数量
                    OnlineModel.UploadGameData(city);
                    
                    // 完成城市所有战斗
                    if (hero.curFightBattleIndex >= city.item.battles.Count)
                    {
                        // After the last battle of the city, the pointer moves to battle 0 of the
                        // next city. The follow-up alert appears only if another city exists in
                        // the map data.
                        hero.curFightBattleIndex = 0;
                        hero.curFightCityIndex += 1;

                        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshMap);
                        if (hero.curFightCityIndex < Singleton<DataManager>.Shared.mapData.list.Count)
                        {
                            AlertUtil.Show(transform.root, "通关提示", "已通关当前城市所有关卡，可出城去往下一城市冒险！").audioName = "Upgrade";
                        }
                        if (hero.isOpenYiJie())
                        {
                            Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshCity);
                            AlertUtil.Show(transform.root, "通关提示", "恭喜，已战胜金龙化身，世界各地开始涌现【异界通道】，获得相关道具即可激活相应通道并去往异界旅行了！").audioName = "Upgrade";
                        }
                    }
                }
                // The list is redrawn so the stars, Target marker and Fight buttons reflect the
                // new progress.
                RefreshView();
            }

            // This runs after both wins and losses: the hero's tasks are updated with this city's
            // name and the city is saved.
            hero.UpdateTask(transform.root, city.item.name, "战场");
            city.Save();
        };

        // A sweep costs five in-game hours and reports every enemy to the hero's task tracking. It
        // then calls the handler directly with null.
        if (clean == true)
        {
            GameData.Shared.curDate = GameData.Shared.curDate.AddHours(5);
            Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
            foreach (var enemyItem in enemys)
            {
                if (enemyItem != null)
                {
                    GameData.Shared.hero.UpdateTaskEnemy(transform, enemyItem);
                }
            }
            onBattleEnd(null);
        }
        else
        {
            // For a real fight, the battle panel is built under the root and the end handler is
            // attached after Init.
            var clone = TransformUtil.BuildPrefab(transform.root, "Prefab/BattlePanel");
            var vc = clone.GetComponent<BattleVC>();

            vc.Init(friends, enemys);
            vc.battleDelegate = onBattleEnd;
        }
    }

    /// <summary>
    /// Builds a battle with fixed test roles: one friend in slot 1 and enemies in slots 0, 1, 2 and
    /// 4. The panel is destroyed when the battle ends, whatever the result, and nothing is
    /// rewarded.
    /// </summary>
    void OpenTestBattle()
    {
        var clone = TransformUtil.BuildPrefab(transform.root, "Prefab/BattlePanel");
        var vc = clone.GetComponent<BattleVC>();

        Role[] friends = new Role[GameData.TeamMax];
        friends[1] = Singleton<DataManager>.Shared.CreateRole("tRole", "1 30 30");
        Role[] enemies = new Role[GameData.TeamMax];
        enemies[0] = Singleton<DataManager>.Shared.CreateRole("tEnemy", "1 30 30");
        enemies[1] = Singleton<DataManager>.Shared.CreateRole("tEnemy", "1 30 30");
        enemies[2] = Singleton<DataManager>.Shared.CreateRole("tEnemy", "1 30 30");
        enemies[4] = Singleton<DataManager>.Shared.CreateRole("tEnemy", "1 30 30");

        vc.Init(friends, enemies);
        vc.battleDelegate = (battleVC) =>
        {
            Destroy(battleVC.gameObject);
        };
    }

    /// <summary>
    /// Averages the drop chances of a battle and maps the average to a label. Example: chances 40
    /// and 10 average 25, which falls in the "&gt; 15" band. With no drops, or only zero chances,
    /// the sum stays 0 and "无" is returned without dividing.
    /// </summary>
    string getPerstr(CityBattle battle)
    {
        var per = 0f;
        foreach (var item in battle.drops)
        {
            per += item.per;
        }
        if (per > 0)
        {
            per /= battle.drops.Count;

            if (per > 50)
            {
                return "极高";
            }
            else if (per > 30)
            {
                return "高";
            }
            else if (per > 15)
            {
                return "中";
            }
            else if (per > 5)
            {
                return "低";
            }
            else
            {
                return "极低";
            }
        }
        return "无";
    }
}
