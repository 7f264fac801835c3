/*
 * Runs the arena screen, which has three divisions. Each division is described by one entry in
 * Items, and switching tabs builds a fresh ArenaDetail for that division. An ArenaDetail checks
 * the client version and the player's level, then builds a cloned roster of the player's team,
 * scaled to the division's level where the rules require it. It then queries the division's Parse
 * table for the player's own entry and the rivals ranked just above it. The player picks a rival,
 * pays energy and a ticket, and fights. The battle result changes score, grade and streak, which
 * are saved back to the table. Entering the screen and leaving it each advance the game clock by
 * one hour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Parse;
using System.Linq;

public class ArenaVC : MonoBehaviour
{
    /// <summary>
    /// TopIndex, LimitIndex and SoloIndex index into this array. Each name is also the Parse table
    /// name queried and saved to, and the tab selected in the rank panel. Each content value names
    /// the child under List that shows rows: Top and Limit share "Content", and Solo uses
    /// "Content2".
    /// </summary>
    public static ArenaItem[] Items =
    {
        new ArenaItem
        {
            name = "ArenaTop_3_0",
            tip = "说明：此赛区所有满15级队伍可参赛，并按当前队伍配置进行比赛。（点击队伍左侧选择队伍进行挑战）",
            limitLevel = 15,
            content = "Content"
        },
        new ArenaItem
        {
            name = "ArenaLimit_3_0",
            tip = "说明：此赛区所有满40级队伍均可参赛，队伍中所有角色及其装备将自动调整到40级来进行比赛。（点击队伍左侧选择队伍进行挑战）",
            limitLevel = 40,
            content = "Content"
        },
        new ArenaItem
        {
            name = "ArenaSolo_3_0",
            tip = "说明：此赛区满70级主角可参赛，主角及其装备将自动调整到70级来进行比赛。",
            limitLevel = 70,
            content = "Content2"
        }
    };

    
    /// <summary>
    /// Static settings for one division, read through Items by tab index and never changed by this
    /// class.
    /// </summary>
    public class ArenaItem
    {
        public string name;
        public string tip;
        /// <summary>
        /// Minimum level checked in CheckVersion. Limit and Solo also use it as the level that
        /// rosters and NPCs are built at.
        /// </summary>
        public int limitLevel;
        public string content;
    }

    /// <summary>
    /// Dereferenced in Start for the task update, so it must be assigned before Start runs.
    /// </summary>
    public CityModel city;
    /// <summary>
    /// The detail for the tab that is currently on. Async list results check against it so that a
    /// tab the user has already left does not fill the shared UI.
    /// </summary>
    ArenaDetail detail;

    /// <summary>
    /// AddAction runs first so that tab 0 is turned on and its detail is created before the clock
    /// and task updates.
    /// </summary>
    private void Start()
    {
        AddAction();
        // Together with OnDestroy, one visit to the arena advances curDate by two hours, and both
        // places post RefreshTime so that clock displays update.
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);

        // The title label's current text is passed as the source id for the hero's task update,
        // alongside the city item's name.
        string sourceId = transform.Find("Title/Text").GetComponent<Text>().text;
        GameData.Shared.hero.UpdateTask(transform.root, city.item.name, sourceId);
    }

    void OnDestroy()
    {
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
    }

    /// <summary>
    /// Wires one toggle per TabPanel child. Every time a toggle turns on, it replaces detail with a
    /// new ArenaDetail for that tab index.
    /// </summary>
    void AddAction()
    {
        var tabPanel = transform.Find("TabPanel");
        for (int i = 0; i < tabPanel.childCount; i++)
        {
            // This local copy gives each closure its own tab number. Capturing i directly would
            // make every listener see the loop's final value.
            int index = i;
            var toggle = tabPanel.GetChild(i).GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(delegate (bool isOn)
            {
                if (isOn)
                {
                    detail = new ArenaDetail(this, index);
                }
            });
            // Only the first tab is set on. When this switches it on, its listener builds the
            // first detail.
            toggle.isOn = i == 0;
        }
    }

    /// <summary>
    /// These constants are both positions in Items and the values tabIndex is compared against
    /// throughout ArenaDetail.
    /// </summary>
    public const int TopIndex = 0;
    public const int LimitIndex = 1;
    public const int SoloIndex = 2;

    /// <summary>
    /// Controller for one division tab. All instances drive the same "Detail" transform, so each
    /// one resets that UI and removes old button listeners before adding its own.
    /// </summary>
    public class ArenaDetail
    {
        ArenaVC vc;
        Transform transform;
        public int tabIndex;

        /// <summary>
        /// The player's own entry. It is set by Join, or by RefreshContent when a loaded row's
        /// captain id equals the hero id.
        /// </summary>
        ArenaParseItem selfItem;
        /// <summary>
        /// The rival row chosen in the list. It stays null until a non-self row is toggled on, and
        /// InitInfo sets it back to null.
        /// </summary>
        ArenaParseItem selectItem;
        /// <summary>
        /// Roster built by CreateSelfRoles, with one slot per team position; empty positions stay
        /// null.
        /// </summary>
        Role[] selfRoles;
        Role[] selectRoles;
        /// <summary>
        /// Slot of the hero inside selfRoles, passed to ArenaParseItem.Init as the captain slot.
        /// </summary>
        int heroIndex;

        /// <summary>
        /// The order matters: InitView resets the shared widgets, InitInfo hides the challenge
        /// panel, AddAction rebinds the buttons, and CheckVersion starts the async work. selfRoles
        /// therefore stays null until the version and level checks pass.
        /// </summary>
        public ArenaDetail(ArenaVC vc, int tabIndex)
        {
            this.vc = vc;
            transform = vc.transform.Find("Detail");
            this.tabIndex = tabIndex;

            InitView();
            InitInfo();
            AddAction();
            CheckVersion();
        }

        /// <summary>
        /// Only when the version is current and the level rule for this tab holds does it build
        /// selfRoles and load the list. Otherwise an alert is shown and the list stays hidden.
        /// </summary>
        void CheckVersion()
        {
            OnlineModel.CheckVersion(delegate (bool needUpgrade, string msg)
            {
                if (needUpgrade)
                {
                    AlertUtil.Show(transform, "版本检查", msg+"请更新到最新版本再来参加比赛吧！");
                }
                else
                {
                    if (tabIndex == TopIndex)
                    {
                        // Top and Limit require every teammate to reach the division's level,
                        // whereas Solo further down checks only the hero's own level.
                        if (GameData.Shared.isTeamatesReachLevel(Items[TopIndex].limitLevel))
                        {
                            CreateSelfRoles();
                            RefreshContent();
                        }
                        else
                        {
                            AlertUtil.Show(transform, "提示", $"有队友尚未达到{Items[TopIndex].limitLevel}级，请所有队友达到限定等级后再来挑战吧！");
                        }
                    }
                    else if (tabIndex == LimitIndex)
                    {
                        if (GameData.Shared.isTeamatesReachLevel(Items[LimitIndex].limitLevel))
                        {
                            CreateSelfRoles();
                            RefreshContent();
                        }
                        else
                        {
                            AlertUtil.Show(transform, "提示", $"有队友尚未达到{Items[LimitIndex].limitLevel}级，请所有队友达到限定等级后再来挑战吧！");
                        }
                    }
                    else if (tabIndex == SoloIndex)
                    {
                        if (GameData.Shared.hero.level >= Items[SoloIndex].limitLevel)
                        {
                            CreateSelfRoles();
                            RefreshContent();
                        }
                        else
                        {
                            AlertUtil.Show(transform, "提示", $"主角尚未达到{Items[SoloIndex].limitLevel}级，请升级后再来挑战吧！");
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Binds three buttons. AddData is debug-only and seeds NPC entries, Join registers the
        /// player's roster, and Rank opens the ranking panel for this division.
        /// </summary>
        void AddAction()
        {
            // The seeding button is visible only when GameData.isDebug is set. Each click saves 50
            // random NPC rows for the current tab.
            transform.Find("AddData").gameObject.SetActive(GameData.isDebug);
            transform.Find("AddData").GetComponent<Button>().onClick.RemoveAllListeners();
            transform.Find("AddData").GetComponent<Button>().onClick.AddListener(delegate () {
                var list = new List<ArenaParseItem>();
                for (int i = 0; i < 50; i++)
                {
                    var npcItem = new ArenaParseItem();
                    list.Add(npcItem);
                    npcItem.isNpc = true;
                    // per maps the grade onto a 0–1 scale used to bias every later roll. For
                    // example, with five grade names, grade 2 gives per = 2 / 4 = 0.5.
                    npcItem.grade = RandomUtil.Rand(0, GameData.ArenaGradeNames.Length);
                    npcItem.score = RandomUtil.Rand(0, 100);
                    npcItem.winTimes = RandomUtil.Rand(10, 100);
                    float per = (float)npcItem.grade / (GameData.ArenaGradeNames.Length-1);
                    Role[] roles = new Role[GameData.TeamMax];
                    if (tabIndex == TopIndex)
                    {
                        int levelLimit = Items[TopIndex].limitLevel;
                        int level = RandomUtil.RandByPer(per, GameData.LevelLimit-levelLimit)+levelLimit;
                        // The team starts with four members and gains one per recruit threshold
                        // reached. A level at or above RecruitLimit[3] but below RecruitLimit[4]
                        // yields five roles; reaching both yields six.
                        int roleCount = 4;
                        if (level >= GameData.RecruitLimit[roleCount - 1])
                        {
                            roleCount++;
                            if (level >= GameData.RecruitLimit[roleCount - 1])
                            {
                                roleCount++;
                            }
                        }
                        for (int slot = 0; slot < roleCount; slot++)
                        {
                            // Role group is the biased roll plus 1. Role level, both item scores
                            // and both item levels are each rolled separately, so one NPC can mix
                            // strong and weak pieces.
                            var group = RandomUtil.RandByPer(per, 5)+1;
                            int roleLevel = RandomUtil.RandByPer(per, GameData.LevelLimit - levelLimit) + levelLimit;
                            var role = Singleton<DataManager>.Shared.RandomRole(group, roleLevel);
                            var score = RandomUtil.RandByPer(per, 570) + 210;
                            var weaponLevel = RandomUtil.RandByPer(per, GameData.LevelLimit - levelLimit) + levelLimit;
                            role.weapon = Singleton<DataManager>.Shared.RandomArmor(true, score, weaponLevel);
                            score = RandomUtil.RandByPer(per, 570) + 210;
                            var armorLevel = RandomUtil.RandByPer(per, GameData.LevelLimit - levelLimit) + levelLimit;
                            role.armor = Singleton<DataManager>.Shared.RandomArmor(false, score, armorLevel);
                            // The realm roll uses the same per bias and is applied through
                            // UpgradeRealmTo after the equipment has been assigned.
                            var realm = RandomUtil.RandByPer(per, 6);
                            role.UpgradeRealmTo(realm);
                            roles[slot] = role;
                        }
                        // The captain is drawn with the same bounds as the slot loop above and is
                        // passed to Init along with the roster.
                        int captainIndex = RandomUtil.Rand(0, roleCount);
                        npcItem.Init(Items[TopIndex].name, roles, captainIndex);
                    }
                    else if (tabIndex == LimitIndex)
                    {
                        int levelLimit = Items[LimitIndex].limitLevel;
                        // Limit NPCs always fill six slots, and every role and item is built at
                        // exactly the division level, so only group, item score and realm vary
                        // with per.
                        for (int slot = 0; slot < 6; slot++)
                        {
                            var group = RandomUtil.RandByPer(per, 2) + 3;
                            var role = Singleton<DataManager>.Shared.RandomRole(group, levelLimit);
                            var score = RandomUtil.RandByPer(per, 270) + 510;
                            role.weapon = Singleton<DataManager>.Shared.RandomArmor(true, score, levelLimit);
                            score = RandomUtil.RandByPer(per, 270) + 510;
                            role.armor = Singleton<DataManager>.Shared.RandomArmor(false, score, levelLimit);
                            var realm = RandomUtil.RandByPer(per, 6);
                            role.UpgradeRealmTo(realm);
                            roles[slot] = role;
                        }
                        int captainIndex = RandomUtil.Rand(0, 6);
                        npcItem.Init(Items[LimitIndex].name, roles, captainIndex);
                    }
                    else if (tabIndex == SoloIndex)
                    {
                        int levelLimit = Items[SoloIndex].limitLevel;
                        var group = RandomUtil.RandByPer(per, 2) + 3;
                        var role = Singleton<DataManager>.Shared.RandomRole(group, levelLimit);
                        var score = RandomUtil.RandByPer(per, 180) + 600;
                        role.weapon = Singleton<DataManager>.Shared.RandomArmor(true, score, levelLimit);
                        score = RandomUtil.RandByPer(per, 180) + 600;
                        role.armor = Singleton<DataManager>.Shared.RandomArmor(false, score, levelLimit);
                        var realm = RandomUtil.RandByPer(per, 6);
                        role.UpgradeRealmTo(realm);
                        // Solo NPCs fill only slot 1 and name it captain, matching the player's
                        // solo layout where heroIndex is 1.
                        roles[1] = role;
                        npcItem.Init(Items[SoloIndex].name, roles, 1);
                    }
                }
                // All generated rows are saved in one call. The list view does not refresh here,
                // so they appear on the next RefreshContent.
                ArenaParseItem.SaveAllAsync(list);
            });

            transform.Find("Join").GetComponent<Button>().onClick.RemoveAllListeners();
            // The button is hidden first so it cannot be pressed twice while the save is pending,
            // and it is shown again if the save fails. It is shown only by RefreshContent, which
            // runs after selfRoles exists.
            transform.Find("Join").GetComponent<Button>().onClick.AddListener(delegate () {
                transform.Find("Join").gameObject.SetActive(false);
                selfItem = new ArenaParseItem();
                selfItem.Init(Items[tabIndex].name, selfRoles, heroIndex);
                selfItem.SaveAsync(delegate (bool result, string msg)
                {
                    if (result)
                    {
                        // After a successful save, reloading the list makes FindAsync find the new
                        // row, which hides Join and fills selfItem.
                        RefreshContent();
                        AlertUtil.Show(transform, "竞技所", "参赛成功！");
                    }
                    else
                    {
                        transform.Find("Join").gameObject.SetActive(true);
                        AlertUtil.Show(transform, "竞技所", "参赛失败！" + msg);
                    }
                });
            });

            transform.Find("Rank").GetComponent<Button>().onClick.RemoveAllListeners();
            transform.Find("Rank").GetComponent<Button>().onClick.AddListener(delegate () {
                // The rank panel is built under the Detail's parent and opens on the current
                // division's table name.
                var rankPanel = TransformUtil.BuildPrefab(transform.parent, "Prefab/RankPanel");
                var rankVC = rankPanel.GetComponent<RankVC>();
                rankVC.curTab = Items[tabIndex].name;
            });
            
        }
        /// <summary>
        /// Shows this tab's list container, clears it, and fills it once FindAsync returns. If the
        /// player has no entry it shows Join; otherwise it builds one row per entry and wires row
        /// toggles to the challenge panel.
        /// </summary>
        void RefreshContent()
        {
            var content = transform.Find("List/"+Items[tabIndex].content);
            content.gameObject.SetActive(true);
            var listVC = content.GetComponent<AutoListVC>();
            listVC.Clear();
            FindAsync(tabIndex, delegate (bool needJoin, string msg, List<ArenaParseItem> list)
            {
                // Results are applied only while this instance is still vc.detail, so a slow query
                // from a previous tab cannot overwrite the current tab's list.
                if (this != null && this == vc.detail)
                {
                    if (needJoin)
                    {
                        transform.Find("Join").gameObject.SetActive(true);
                    }
                    else
                    {
                        transform.Find("Join").gameObject.SetActive(false);
                        if (list != null)
                        {
                            foreach (var item in list)
                            {
                                var node = listVC.BuildNode();
                                // A row counts as the player's own when its captain id equals the
                                // hero id. That row is stored as selfItem and marked with the Self
                                // badge.
                                if (item.captain.id == GameData.Shared.hero.id)
                                {
                                    selfItem = item;
                                    node.Find("Self").gameObject.SetActive(true);
                                }
                                else
                                {
                                    node.Find("Self").gameObject.SetActive(false);
                                }
                                node.Find("Name").GetComponent<Text>().text = item.captain.name;
                                node.Find("Grade").GetComponent<Text>().text = GameData.ArenaGradeNames[item.grade];
                                node.Find("Score").GetComponent<Text>().text = "胜点：" + item.score;
                                // The node named WinTimes is used to show the formatted team
                                // power, not the win count.
                                node.Find("WinTimes").GetComponent<Text>().text = "战力：" + StringUtil.FormatNum(item.teamPower);
                                var autoListVC = node.Find("Roles").GetComponent<AutoListVC>();
                                autoListVC.Clear();
                                // Top and Limit draw a node for every slot, with empty slots shown
                                // in the common-quality color and no image, name or level. Solo
                                // draws nodes only for filled slots, so a solo row shows a single
                                // role.
                                if (tabIndex == TopIndex || tabIndex == LimitIndex)
                                {
                                    for (int i = 0; i < item.roles.Length; i++)
                                    {
                                        var role = item.roles[i];
                                        var roleNode = autoListVC.BuildNode();
                                        if (role != null)
                                        {
                                            roleNode.GetComponent<Image>().color = GameData.QualityColors[role.quality];
                                            TransformUtil.ImageCenterCrop(roleNode.Find("Image"), $"Role/{role.image}");
                                            roleNode.Find("Name").GetComponent<Text>().text = role.name;
                                            roleNode.Find("Level").GetComponent<Text>().text = $"Lv{role.level}";
                                            // Each role node opens a role info view on the Detail
                                            // transform for the captured role.
                                            roleNode.GetComponent<Button>().onClick.AddListener(delegate ()
                                            {
                                                RoleInfoVC.Create(transform, role, false, true);
                                            });
                                        }
                                        else
                                        {
                                            roleNode.GetComponent<Image>().color = GameData.QualityColors[GameData.Quality_Common];
                                            roleNode.Find("Image").gameObject.SetActive(false);
                                            roleNode.Find("Name").gameObject.SetActive(false);
                                            roleNode.Find("Level").gameObject.SetActive(false);
                                        }
                                    }
                                }
                                else if (tabIndex == SoloIndex)
                                {
                                    for (int i = 0; i < item.roles.Length; i++)
                                    {
                                        var role = item.roles[i];
                                        if (role != null)
                                        {
                                            var roleNode = autoListVC.BuildNode();
                                            roleNode.GetComponent<Image>().color = GameData.QualityColors[role.quality];
                                            TransformUtil.ImageCenterCrop(roleNode.Find("Image"), $"Role/{role.image}");
                                            roleNode.Find("Name").GetComponent<Text>().text = role.name;
                                            roleNode.Find("Level").GetComponent<Text>().text = $"Lv{role.level}";
                                            roleNode.GetComponent<Button>().onClick.AddListener(delegate ()
                                            {
                                                RoleInfoVC.Create(transform, role, false, true);
                                            });
                                        }
                                    }
                                }
                                // Selecting the player's own row closes the challenge panel.
                                // Selecting any other row makes it the target and fills the panel
                                // with scores, reward and costs for that rival.
                                node.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn)
                                {
                                    if (isOn)
                                    {
                                        if (item == selfItem)
                                        {
                                            InitInfo();
                                        }
                                        else
                                        {
                                            selectItem = item;
                                            selectRoles = item.roles;
                                            RefreshInfo();
                                        }
                                    }
                                });
                            }
                            // The grade label is filled from selfItem after the loop, which relies
                            // on the player's own row, appended last by FindAsync, having matched
                            // above.
                            transform.Find("Grade").GetComponent<Text>().text = GameData.ArenaGradeNames[selfItem.grade];
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Resets the shared widgets for this tab: it sets the tip text, hides both list containers
        /// and the Join button, and shows the not-yet-entered grade label.
        /// </summary>
        void InitView()
        {
            transform.Find("Tip").GetComponent<Text>().text = Items[tabIndex].tip;
            transform.Find("List/Content").gameObject.SetActive(false);
            transform.Find("List/Content2").gameObject.SetActive(false);
            transform.Find("Grade").GetComponent<Text>().text = "尚未参赛";
            transform.Find("Join").gameObject.SetActive(false);
        }
        /// <summary>
        /// Clears the chosen rival and hides the challenge panel. It runs on construction, when
        /// selecting the player's own row, and after a battle result has been saved.
        /// </summary>
        void InitInfo()
        {
            selectItem = null;
            selectRoles = null;
            transform.Find("Info").gameObject.SetActive(false);
        }

        /// <summary>
        /// Fills the challenge panel for selectItem. Win and loss amounts come from
        /// selfItem.WinScore and LostScore against the rival. Gold reward is (grade + 1) * 5, so
        /// grade 0 shows 5 and grade 3 shows 20, the same formula OpenBattle pays on a win. Each
        /// fight costs 6 Energy plus one ArenaTicket.
        /// </summary>
        void RefreshInfo()
        {
            var info = transform.Find("Info");
            info.gameObject.SetActive(true);
            info.Find("TeamName").GetComponent<Text>().text = "挑战【"+selectItem.captain.name+"】的队伍";
            info.Find("WinTip").GetComponent<Text>().text = $"胜利获得胜点：{selfItem.WinScore(selectItem)}";
            info.Find("LostTip").GetComponent<Text>().text = $"失败失去胜点：{selfItem.LostScore(selectItem)}";
            // The next grade's name is shown unless selfItem is already at the last index of
            // ArenaGradeNames.
            if (selfItem.grade < GameData.ArenaGradeNames.Length - 1)
            {
                info.Find("GradeTip").GetComponent<Text>().text = "下一段位【"+GameData.ArenaGradeNames[selfItem.grade+1]+"】";
            }
            else
            {
                info.Find("GradeTip").GetComponent<Text>().text = "已达到最高段位!";
            }
            info.Find("Reward").GetComponent<CostVC>().Init("Gold", (selfItem.grade+1)*5);
            string costId = "Energy";
            int costValue = 6;
            info.Find("Cost").GetComponent<CostVC>().Init(costId, costValue);
            var ticketCostVC = info.Find("Cost2").GetComponent<CostVC>();
            ticketCostVC.Init("ArenaTicket", 1);
            info.Find("Fight").GetComponent<Button>().onClick.RemoveAllListeners();
            info.Find("Fight").GetComponent<Button>().onClick.AddListener(delegate () {
                // The ticket is checked first, then Cost tries to spend the energy. The ticket is
                // removed only after the energy is spent, so a lack of energy does not consume a
                // ticket.
                if (ticketCostVC.isEnough)
                {
                    if (GameData.Shared.hero.Cost(costId, costValue))
                    {
                        GameData.Shared.hero.bag.Remove(ticketCostVC.product, 1);
                        OpenBattle();
                    }
                    else
                    {
                        AlertUtil.Show(transform, "提示", "体力不足，请休息或补充后再来挑战吧！", true);
                    }
                }
                else
                {
                    AlertUtil.Show(transform, "提示", "竞技场门票不足，可前往异界商店购买！", true);
                }
            });
        }
        /// <summary>
        /// Builds selfRoles from clones so the arena roster can be altered without touching the
        /// live team. Top copies teammates as they are. Limit also raises each role, weapon and
        /// armor to level 40. Solo uses only the hero, at level 70, in slot 1.
        /// </summary>
        void CreateSelfRoles()
        {
            Role[] roles = new Role[GameData.TeamMax];
            if (tabIndex == TopIndex)
            {
                // i follows the position in GameData.Shared.teams, so empty team slots stay null
                // at the same index.
                int i = 0;
                foreach (var teammate in GameData.Shared.teams)
                {
                    if (teammate != null)
                    {
                        roles[i] = teammate.Clone();
                        // The cloned hero keeps the real hero's id, which is what later lets
                        // FindAsync and RefreshContent recognize the player's row. Its bag and
                        // roleBag are set to null, and in Top its tasks too.
                        if (roles[i] is Hero)
                        {
                            ((Hero)roles[i]).id = teammate.id;
                            ((Hero)roles[i]).bag = null;
                            ((Hero)roles[i]).roleBag = null;
                            ((Hero)roles[i]).tasks = null;
                            heroIndex = i;
                        }
                    }
                    else
                    {
                        roles[i] = null;
                    }
                    i++;
                }
            }
            else if (tabIndex == LimitIndex)
            {
                int i = 0;
                foreach (var teammate in GameData.Shared.teams)
                {
                    if (teammate != null)
                    {
                        roles[i] = teammate.Clone();
                        if (roles[i] is Hero)
                        {
                            ((Hero)roles[i]).id = teammate.id;
                            ((Hero)roles[i]).bag = null;
                            ((Hero)roles[i]).roleBag = null;
                            heroIndex = i;
                        }
                        // UpgradeTo is called with the Limit level on the role and on whichever of
                        // weapon and armor are present; missing items are skipped.
                        roles[i].UpgradeTo(Items[LimitIndex].limitLevel);
                        if (roles[i].weapon != null)
                        {
                            roles[i].weapon.UpgradeTo(Items[LimitIndex].limitLevel);
                        }
                        if (roles[i].armor != null)
                        {
                            roles[i].armor.UpgradeTo(Items[LimitIndex].limitLevel);
                        }
                    }
                    else
                    {
                        roles[i] = null;
                    }
                    i++;
                }
            }
            else if (tabIndex == SoloIndex)
            {
                var hero = GameData.Shared.hero.Clone() as Hero;
                hero.id = GameData.Shared.hero.id;
                hero.bag = null;
                hero.roleBag = null;
                hero.UpgradeTo(Items[SoloIndex].limitLevel);
                if (hero.weapon != null)
                {
                    hero.weapon.UpgradeTo(Items[SoloIndex].limitLevel);
                }
                if (hero.armor != null)
                {
                    hero.armor.UpgradeTo(Items[SoloIndex].limitLevel);
                }
                // Solo always places the hero in slot 1, the same slot the seeded solo NPCs use.
                heroIndex = 1;
                roles[heroIndex] = hero;
            }
            selfRoles = roles;
        }
        /// <summary>
        /// Opens the battle with DeepClone results of both rosters. When the battle ends it applies
        /// the outcome to selfItem, saves it, and reloads the list.
        /// </summary>
        void OpenBattle()
        {
            var battlePanel = TransformUtil.BuildPrefab(transform.root, "Prefab/BattlePanel");
            var battleVC = battlePanel.GetComponent<BattleVC>();
            battleVC.Init((Role[])selfRoles.DeepClone(), (Role[])selectRoles.DeepClone());
            // Called when the battle ends. totalTimes is counted for every fight before the result
            // branches.
            battleVC.battleDelegate = delegate (BattleVC vc)
            {
                selfItem.totalTimes ++;
                string content = "";
                if (vc.battle.isWin)
                {
                    // Gold is computed from the grade before any promotion. For example, grade 2
                    // gives 15, matching the reward RefreshInfo showed.
                    int winGold = (selfItem.grade+1)*5;
                    int score = selfItem.WinScore(selectItem);
                    selfItem.score += score;
                    content = $"挑战成功！\n获得胜点{score}。";
                    bool firstUpgrade = false;
                    // Promotion needs 100 points and is blocked at the top grade, where score
                    // keeps accumulating. For example, score 90 plus a 25-point win gives 115,
                    // which promotes to the next grade with 15 points.
                    if (selfItem.score >= 100 && selfItem.grade < GameData.ArenaGradeNames.Length - 1)
                    {
                        selfItem.score = selfItem.score - 100;
                        selfItem.grade++;
                        content += "\n恭喜晋级至【"+GameData.ArenaGradeNames[selfItem.grade]+"】段位！";
                        // Reaching a grade above maxGrade for the first time adds grade * 5 gold
                        // on top of the normal win gold. The reward panel appears at once, but the
                        // gold is only paid after the save.
                        if (selfItem.grade > selfItem.maxGrade)
                        {
                            selfItem.maxGrade = selfItem.grade;
                            var rewardVC = RewardVC.Create(transform.root, "首次晋级", "首次晋升至【" + GameData.ArenaGradeNames[selfItem.grade] + "】段位，获得如下奖励：");
                            rewardVC.Add(Singleton<DataManager>.Shared.CreateProduct("Gold", 1, selfItem.grade*5));
                            firstUpgrade = true;
                        }
                    }
                    selfItem.winTimes ++;
                    selfItem.streakWinTimes++;
                    // Init is run again with the current selfRoles before saving, so the stored
                    // roster reflects the team at the moment of the fight.
                    selfItem.Init(Items[tabIndex].name, selfRoles, heroIndex);
                    selfItem.SaveAsync(delegate (bool result, string msg) 
                    {
                        if (result)
                        {
                            // Gold is granted only after the save reports success, and the list is
                            // then reloaded so the new score and rank show.
                            GameData.Shared.hero.Earn ("Gold", winGold);
                            if (firstUpgrade)
                            {
                                GameData.Shared.hero.Earn ("Gold", selfItem.grade * 5);
                            }
                            InitInfo();
                            RefreshContent();
                        }
                    });
                }
                else
                {
                    // Any loss resets the win streak. The score changes and the row is saved only
                    // when LostScore is positive; otherwise nothing is stored.
                    selfItem.streakWinTimes = 0;
                    int score = selfItem.LostScore(selectItem);
                    content = $"挑战失败！\n失去胜点{score}。";
                    if (score > 0)
                    {
                        selfItem.score -= score;
                        // Demotion borrows 100 points from the grade below. For example, score 10
                        // minus 25 gives -15, which becomes 85 one grade lower. At grade 0 no
                        // demotion happens.
                        if (selfItem.score < 0)
                        {
                            if (selfItem.grade > 0)
                            {
                                selfItem.score = 100 + selfItem.score;
                                selfItem.grade--;
                                content += "\n很遗憾，回落至【" + GameData.ArenaGradeNames[selfItem.grade] + "】段位";
                            }
                        }
                        selfItem.Init(Items[tabIndex].name, selfRoles, heroIndex);
                        selfItem.SaveAsync(delegate (bool result, string msg)
                        {
                            if (result)
                            {
                                InitInfo();
                                RefreshContent();
                            }
                        });
                    }
                }
                // The result alert opens over the battle panel, and pressing OK destroys the
                // battle view.
                var alert = AlertUtil.Show(battlePanel.transform, "战斗结束", content, true);
                alert.okDelegate = delegate ()
                {
                    Destroy(vc.gameObject);
                };
            };
        }
        /// <summary>
        /// First looks up the player's row by heroId. If none exists, it reports needJoin with a
        /// message and no list. Otherwise it loads NPC or same-server rows that either have a
        /// higher grade, or have the same grade, a score at least the player's, and a different
        /// heroId. These are sorted by grade then score ascending and limited to 5 for Top and
        /// Limit or 17 for Solo.
        /// </summary>
        async void FindAsync(int tabIndex, FindDelegate findDelegate)
        {
            string tableName = Items[tabIndex].name;
            var heroQuery = new ParseQuery<ParseObject>(tableName).WhereEqualTo("heroId", GameData.Shared.hero.id).Limit(1);
            try
            {
                List<ParseObject> heroItems = (await heroQuery.FindAsync()).ToList();
                if (heroItems.Count > 0)
                {
                    ArenaParseItem heroItem = new ArenaParseItem();
                    heroItem.Load(heroItems[0]);
                    var npcQuery = new ParseQuery<ParseObject>(tableName).WhereEqualTo("isNpc", true);
                    var serverQuery = new ParseQuery<ParseObject>(tableName).WhereEqualTo("Server", GameData.Shared.serverId);
                    List<ParseObject> rivalRows = (await npcQuery.Or(serverQuery)
                        .WhereGreaterThan("grade", heroItem.grade)
                        .Or(npcQuery.Or(serverQuery)
                        .WhereNotEqualTo("heroId", heroItem.captain.id)
                        .WhereEqualTo("grade", heroItem.grade)
                        .WhereGreaterThanOrEqualTo("score", heroItem.score))
                        .OrderBy("grade")
                        .ThenBy("score")
                        .Limit(tableName == Items[TopIndex].name || tableName == Items[LimitIndex].name ? 5 : 17)
                        .FindAsync()).ToList();
                    // The ascending order picks the rivals nearest above the player, and reversing
                    // puts the strongest first. The player's own row is then appended at the
                    // bottom.
                    rivalRows.Reverse();
                    List<ArenaParseItem> items = new List<ArenaParseItem>();
                    rivalRows.ForEach(delegate (ParseObject row)
                    {
                        ArenaParseItem item = new ArenaParseItem();
                        item.Load(row);
                        items.Add(item);
                    });
                    items.Add(heroItem);
                    findDelegate?.Invoke(false, "", items);
                }
                else
                {
                    findDelegate?.Invoke(true, "尚未参赛！请点击【参赛】来开始比赛。", null);
                }
            }
            catch (Exception e)
            {
                // On an exception the error is only logged and the delegate is never called, so
                // the list cleared by RefreshContent stays empty.
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// The callback receives needJoin, a message for the player, and the loaded rows; items is
        /// null whenever needJoin is true.
        /// </summary>
        delegate void FindDelegate(bool needJoin, string msg, List<ArenaParseItem> items);
    }
}
