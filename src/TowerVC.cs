/*
 * Runs the trial-tower screen of a city. It shows the opponent for the layer in
 * city.tower.curStayLayer, lets the player pick a team role, then asks for a weapon and then an
 * armor before starting a one-on-one battle. RefreshView rebuilds every label and button handler
 * for the current layer and runs again whenever the layer changes; RefreshTeam builds the team
 * list that sets selectRole. Battle results and chosen equipment are written to the current layer,
 * and the city is saved after an armor choice and when the screen is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TowerVC : MonoBehaviour
{
    public CityModel city;

    /// <summary>
    /// Set from the team list; every challenge path stops with an alert while it is still null.
    /// </summary>
    Role selectRole = null;
    /// <summary>
    /// Candidate picked in the equipment popup; it is reset to null each time the popup is rebuilt,
    /// so a weapon pick never carries into the armor step.
    /// </summary>
    Armor selectArmor = null;

    /// <summary>
    /// Opponent for the layer being shown, rebuilt by every RefreshView call.
    /// </summary>
    Role trialRole;

    /// <summary>
    /// Indexed by curStayLayer, so the tower must not have more layers than these nine entries.
    /// </summary>
    readonly string[] RoleDatas = new string[] { "41A", "41B", "41C", "41D", "41E", "41F", "41G", "41H", "41I" };
    /// <summary>
    /// Checked before a challenge but only deducted in the battle callback after a win.
    /// </summary>
    const int costEnergy = 10;

    void Start()
    {
        RefreshView();
        RefreshTeam();

        // Entering moves the shared clock forward an hour and tells listeners to redraw the time;
        // OnDestroy does the same, so one visit costs two hours.
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);

        string buildText = transform.Find("Title").Find("Text").GetComponent<Text>().text;
        GameData.Shared.hero.UpdateTask(transform.root, city.item.name, buildText);
    }

    void Update()
    {

    }

    private void OnDestroy()
    {
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);

        // Persists hadWin, curStayLayer and equipment changes made while the screen was open.
        city.Save();
    }

    /// <summary>
    /// Called again from the Up and Down buttons, after an armor choice and after a first win, so
    /// it must leave the screen fully consistent with curStayLayer each time.
    /// </summary>
    public void RefreshView()
    {
        // 当前层级 角色
        trialRole = Singleton<DataManager>.Shared.CreateRole(RoleDatas[city.tower.curStayLayer], "30 30 30");

        RoleInfoVC roleVC = transform.Find("RoleInfo").GetComponent<RoleInfoVC>();
        roleVC.Init(transform, trialRole, false, false);
        roleVC.RefreshView();

        //  名字
        transform.Find("Name").GetComponent<Text>().text = string.Format("第{0}层：{1}", (city.tower.curStayLayer + 1), trialRole.name);
        // 是否通过
        transform.Find("Finish").gameObject.SetActive(city.tower.CurLayer().hadWin);
        // 体力消耗
        transform.Find("Cost").GetComponent<CostVC>().Init("Energy", costEnergy, "");
        // 奖励
        transform.Find("Reward").GetComponent<CostVC>().Init("Gold", GetRewardGold(city.tower.curStayLayer), "");
        // 挑战
        GameObject fightObject = transform.Find("Action").Find("Fight").gameObject;
        // RefreshView reuses the same buttons on every call; without clearing first, one click
        // would fire one handler per earlier refresh.
        fightObject.GetComponent<Button>().onClick.RemoveAllListeners();
        fightObject.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            // Tower challenges always use the first TrialLimit entry as the required level,
            // whatever the layer.
            int limitLevel = GameData.TrialLimit[0];

            if (selectRole == null)
            {
                AlertUtil.Show(transform, "提示", "请先选择要挑战的角色！");
                return;
            }

            if (selectRole.level < limitLevel)
            {
                AlertUtil.Show(transform, "提示", "角色未达到等级要求，请先提升等级。");
                return;
            }

            if (GameData.Shared.hero.Energy >= costEnergy)
            {
                // Starts the weapon step; the armor step and the battle follow from the popup's Ok
                // button.
                SelectArmors(true);
            }
            else
            {
                ToastUtil.Show(transform, "体力不足，请休息或补充后再来挑战吧！");
            }
        });

        // 再次挑战
        GameObject reFightObject = transform.Find("Action").Find("ReFight").gameObject;
        // Replay is offered only when both a weapon and an armor are stored for this layer,
        // because the handler below clones both.
        reFightObject.SetActive(city.tower.CurLayer().lastWeapon != null && city.tower.CurLayer().lastArmor != null);
        reFightObject.GetComponent<Button>().onClick.RemoveAllListeners();
        reFightObject.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            int limitLevel = GameData.TrialLimit[0];

            if (selectRole == null)
            {
                AlertUtil.Show(transform, "提示", "请先选择要挑战的角色！");
                return;
            }

            if (selectRole.level < limitLevel)
            {
                AlertUtil.Show(transform, "提示", "角色未达到等级要求，请先提升等级。");
                return;
            }

            if (GameData.Shared.hero.Energy >= costEnergy)
            {
                // Cloning the role and the stored items keeps the UpgradeTo(30) changes off the
                // team role and off the layer's saved equipment.
                Role copyFriend = selectRole.Clone();

                copyFriend.weapon = city.tower.CurLayer().lastWeapon.Clone() as Armor;
                copyFriend.weapon.UpgradeTo(30);
                copyFriend.armor = city.tower.CurLayer().lastArmor.Clone() as Armor;
                copyFriend.armor.UpgradeTo(30);
                OpenBattle(copyFriend, trialRole);
            }
            else
            {
                ToastUtil.Show(transform, "体力不足，请休息或补充后再来挑战吧！");
            }
        });

        // 上次挑战的装备预览
        transform.Find("Last").Find("Weapon").GetComponent<ArmorVC>().Init(transform, city.tower.CurLayer().lastWeapon);
        transform.Find("Last").Find("Armor").GetComponent<ArmorVC>().Init(transform, city.tower.CurLayer().lastArmor);

        // Flag
        int index = 0;
        foreach (var layer in city.tower.layers)
        {
            // Tower children are named "0", "1", … in layer order, one per layer, and show a flag
            // for each won layer.
            transform.Find("Tower").Find(index.ToString()).gameObject.SetActive(layer.hadWin);
            index++;
        }

        // 上一层
        transform.Find("Up").gameObject.SetActive(city.tower.curStayLayer < city.tower.LayerMax - 1);
        transform.Find("Up").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("Up").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            city.tower.curStayLayer++;
            RefreshView();
        });

        // 下一层
        transform.Find("Down").gameObject.SetActive(city.tower.curStayLayer > 0);
        transform.Find("Down").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("Down").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            city.tower.curStayLayer--;
            RefreshView();
        });
    }

    // 刷新队伍
    void RefreshTeam()
    {
        // 队伍
        AutoListVC teamVC = transform.Find("Team").GetComponent<AutoListVC>();
        teamVC.Clear();
        foreach (Role role in GameData.Shared.teams)
        {
            // Empty team slots are skipped.
            if (role == null) continue;

            Transform node = teamVC.BuildNode();
            node.GetComponent<Image>().color = GameData.QualityColors[role.quality];
            TransformUtil.ImageCenterCrop(node.Find("Image"), "Role/" + role.image);
            node.Find("Name").GetComponent<Text>().text = role.name;
            node.Find("Level").GetComponent<Text>().text = string.Format("Lv{0}", role.level);

            node.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn)
            {
                if (isOn)
                {
                    // The first on-event for a role selects it and shows the level requirement;
                    // another on-event for the role already selected opens its detail view
                    // instead.
                    if (selectRole != role)
                    {
                        selectRole = role;

                        int limitLevel = GameData.TrialLimit[0];
                        transform.Find("Request").GetComponent<Text>().text = string.Format("要求：角色等级达到{0}级", limitLevel);
                        // Green when the role meets TrialLimit[0], red otherwise.
                        transform.Find("Request").GetComponent<Text>().color = role.level >= limitLevel ? ColorUtil.HexToColor("#90FF7E") : ColorUtil.HexToColor("#FF9B9B");
                    }
                    else
                    {
                        RoleInfoVC.Create(transform, selectRole, false, true);
                    }
                }
            });

            if (role == selectRole)
            {
                // Restores the highlight for the earlier selection when the list is rebuilt.
                node.GetComponent<Toggle>().isOn = true;
            }
        }
    }

    // 选择武器/装备
    void SelectArmors(bool isWeapon)
    {
        // Shows the popup for one step: the Fight button calls it with true and its own Ok handler
        // calls it with false, so the Ok listener is replaced each time to capture the current
        // isWeapon.
        Transform node = transform.Find("ArmorSelect");
        node.gameObject.SetActive(true);
        node.Find("Tip").GetComponent<Text>().text = "请选择" + (isWeapon ? "武器" : "装备");

        AutoListVC listView = node.Find("Armors").GetComponent<AutoListVC>();
        listView.Clear();
        selectArmor = null;
        // Three new random candidates are made every time the popup opens.
        for (int i = 0; i < 3; i++)
        {
            Transform item = listView.BuildNode();
            Armor armor = CreateArmor(isWeapon);
            item.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[armor.quality];
            item.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + armor.icon);
            item.Find("Name").GetComponent<Text>().text = armor.name;
            item.Find("Level").GetComponent<Text>().text = string.Format("Lv{0}", armor.level);
            item.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn)
            {
                if (isOn)
                {
                    if (selectArmor != armor)
                    {
                        selectArmor = armor;
                    }
                    else
                    {
                        ProductInfoVC.Create(transform, armor);
                    }
                }
            });
            // selectArmor was just reset, so every candidate starts unselected and the player has
            // to tap one.
            item.GetComponent<Toggle>().isOn = selectArmor == armor;
        }

        // -- 确定
        node.Find("Ok").GetComponent<Button>().onClick.RemoveAllListeners();
        node.Find("Ok").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            if (selectArmor != null)
            {
                if (isWeapon)
                {
                    // The weapon is stored on the layer at once, before the armor step is done.
                    city.tower.CurLayer().lastWeapon = selectArmor;
                    SelectArmors(false);
                }
                else
                {
                    city.tower.CurLayer().lastArmor = selectArmor;
                    // Refreshing first makes the replay button and the last-equipment preview show
                    // the new pair; saving then persists both before the battle opens.
                    RefreshView();
                    city.Save();

                    // Builds the same battle copy as the replay path: a role clone with cloned
                    // stored items, each run through UpgradeTo(30).
                    Role copyFriend = selectRole.Clone();
                    copyFriend.weapon = city.tower.CurLayer().lastWeapon.Clone() as Armor;
                    copyFriend.weapon.UpgradeTo(30);
                    copyFriend.armor = city.tower.CurLayer().lastArmor.Clone() as Armor;
                    copyFriend.armor.UpgradeTo(30);
                    OpenBattle(copyFriend, trialRole);
                    node.gameObject.SetActive(false);
                }
            }
            else
            {
                AlertUtil.Show(transform, "提示", "请选择一件" + (isWeapon ? "武器" : "装备") + "，再点击确定。");
            }
        });
    }

    /// <summary>
    /// Draws one random weapon or armor and tags its description with the 1-based layer number, so
    /// curStayLayer 2 is shown as layer 3.
    /// </summary>
    Armor CreateArmor(bool isWeapon)
    {
        Armor armor = Singleton<DataManager>.Shared.RandomArmor(isWeapon, 540, 1);
        armor.desc = string.Format("来自天师塔第「{0}」层！", city.tower.curStayLayer + 1);
        return armor;
    }

    // 打开战斗页面
    void OpenBattle(Role friend, Role enemy)
    {
        // Each side has six slots, and only slot 1 is filled, which makes a one-on-one fight; the
        // callback below applies the result.
        Transform battlePrefab = TransformUtil.BuildPrefab(transform.root, "Prefab/BattlePanel", true);
        BattleVC battleVC = battlePrefab.GetComponent<BattleVC>();
        Role[] myTeam = new Role[] { null, friend, null, null, null, null };
        Role[] emTeam = new Role[] { null, enemy, null, null, null, null };
        battleVC.Init(myTeam, emTeam);
        battleVC.battleDelegate = delegate (BattleVC vc)
        {
            string alertText = "";
            if (vc.battle.isWin)
            {
                // Energy is charged only for a win; a loss costs nothing.
                GameData.Shared.hero.Cost("Energy", costEnergy);

                if (!city.tower.CurLayer().hadWin)
                {
                    city.tower.CurLayer().hadWin = true;

                    // The reward is computed before the auto-advance below, so it pays for the
                    // layer just won and not the next one.
                    int gold = GetRewardGold(city.tower.curStayLayer);
                    GameData.Shared.hero.Earn("Gold", gold);
                    alertText += string.Format("首次挑战成功！\n获得{0}水晶\n", gold);

                    // On the top layer the player stays where they are.
                    if (city.tower.curStayLayer < city.tower.LayerMax - 1)
                    {
                        // 自动往上走一层
                        city.tower.curStayLayer++;
                        alertText += "已自动进入天师塔高一层！\n";
                    }

                    // The redraw shows the new layer and the won flag before the alert appears.
                    RefreshView();

                    // This check runs only on a first win, so curTrialLevel rises when a first win
                    // leaves no layer unwon.
                    bool allWon = true;
                    foreach (var layer in city.tower.layers)
                    {
                        if (!layer.hadWin)
                        {
                            allWon = false;
                            break;
                        }
                    }

                    if (allWon)
                    {
                        alertText += "恭喜！已完成天师塔所有试炼，可以去继续升级冒险了！\n";
                        GameData.Shared.hero.curTrialLevel++;
                    }
                }
                else
                {
                    // Repeat wins replace the text and pay no gold.
                    alertText = "挑战成功！";
                }
            }
            else
            {
                alertText = "挑战失败！\n尝试选择不同角色或装备再重新挑战吧。";
            }

            var alert = AlertUtil.Show(transform.root, "战斗结束", alertText, true);
            alert.okDelegate = delegate ()
            {
                // Closing the result alert removes the battle panel.
                Destroy(vc.gameObject);
            };
        };
    }

    /// <summary>
    /// Pays 50 more per layer, starting from 100: layer 0 gives (0 + 2) * 50 = 100 and layer 4
    /// gives 300; the reward line shows the same amount.
    /// </summary>
    int GetRewardGold(int layer)
    {
        return (layer + 2) * 50;
    }

}
