/*
 * Drives one tower floor screen for a city. It lists the floor's enemy roles with their stats,
 * shows the total power of both sides, the energy cost and the gold reward, and starts a battle
 * from the Fight button. Opening and closing the screen each move the shared game clock forward
 * one hour and post RefreshTime, and closing also saves the city. A won battle charges energy,
 * pays the floor's gold, advances to the next layer, redraws and uploads the city; a lost one only
 * shows an alert.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Newtonsoft.Json;
using UnityEngine.Networking;
using Parse;

public class BabelVC : MonoBehaviour
{
    public CityModel city;
    /// <summary>
    /// Energy needed to fight: it is checked before the battle but deducted only after a win.
    /// </summary>
    int costEnergy = 7;

    void Start()
    {
        RefreshView();
        AddAction();

        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);

        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
    }

    void OnDestroy()
    {
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);

        city.Save();
    }

    private void RefreshView()
    {
        // When the timer is ready, the refresh panel's callback resets the tower through
        // babel.Refresh. It then calls RefreshView again, which re-arms the panel with the new
        // refreshTime.
        transform.Find("RefreshPanel")
        .GetComponent<RefreshVC>()
        .RefreshView(city.babel.refreshTime, true, "已重置", (isReady, nowTime) =>
        {
            if (isReady)
            {
                city.babel.Refresh(nowTime);
                RefreshView();
            }
        });

        transform.Find("Title/Text").GetComponent<Text>().text =
        string.Format("{0} 第{1}层", city.item.babel.name, city.babel.curLayer);

        Transform team = transform.Find("Team");
        // The list is cleared and rebuilt on every refresh, with one node per entry in
        // babel.enemys, null slots included.
        team.GetComponent<AutoListVC>().Clear();
        foreach (Role role in city.babel.enemys)
        {
            Transform node = team.GetComponent<AutoListVC>().BuildNode();

            // A null slot still gets a node, so the positions stay aligned. Its texts are blanked,
            // its image hidden, and it takes the Common quality colour.
            if (role == null)
            {
                node.Find("Name").GetComponent<Text>().text = "";
                node.Find("Relate").GetComponent<Text>().text = "";
                node.Find("Realm").GetComponent<Text>().text = "";
                node.Find("HP").GetComponent<Text>().text = "";
                node.Find("AP").GetComponent<Text>().text = "";
                node.Find("Power").GetComponent<Text>().text = "";
                node.Find("Score").GetComponent<Text>().text = "";
                node.Find("Image").gameObject.SetActive(false);
                node.GetComponent<Image>().color = GameData.QualityColors[GameData.Quality_Common];
                continue;
            }

            node.Find("Name").GetComponent<Text>().text = String.Format("{0} Lv{1}", role.name, role.level);
            string relates = "";
            // Each relate id is looked up and its name placed on its own line.
            foreach (string item in role.relates.Values)
            {
                RelateItem relateItem = DataManager.Shared.RelateById(item);
                relates = relates + relateItem.name + "\n";
            }
            node.Find("Relate").GetComponent<Text>().text = relates;
            node.Find("Realm").GetComponent<Text>().text =
            role.Realm > 0 ? GameData.RealmTexts[role.Realm] : "";
            node.Find("HP").GetComponent<Text>().text = "生命值：" + role.GetHpText();
            node.Find("AP").GetComponent<Text>().text = "攻击力：" + role.GetApText();
            node.Find("Power").GetComponent<Text>().text = String.Format("战斗力：{0}", role.Power());
            node.Find("Score").GetComponent<Text>().text = String.Format("评分：{0}", role.Score());
            node.GetComponent<Image>().color = GameData.QualityColors[role.quality];

            TransformUtil.ImageCenterCrop(node.Find("Image"), "Role/" + role.image);

            // role is a fresh variable on each foreach iteration, so each node's listener opens
            // the info panel for its own role.
            node.GetComponent<Button>().onClick.AddListener(() =>
            {
                RoleInfoVC.Create(transform, role, false, true);
            });
        }

        transform.Find("EnemysPower").GetComponent<Text>().text =
        String.Format("怪物总战斗力：{0}", GameData.GetRolesPower(city.babel.enemys));
        transform.Find("FriendsPower").GetComponent<Text>().text =
        String.Format("我方总战斗力：{0}", GameData.Shared.GetTeamPower());

        transform.Find("Desc").GetComponent<Text>().text = city.item.babel.desc;

        transform.Find("Cost").GetComponent<CostVC>().Init("Energy", costEnergy);
        transform.Find("Reward/Coin").GetComponent<CostVC>().Init("Gold", city.item.babel.reward);
        // This is only the label; the Fight handler itself refuses a cleared tower.
        transform.Find("Fight/Text").GetComponent<Text>().text = city.babel.isClear ? "已通关" : "挑战";
    }

    private void AddAction()
    {
        transform.Find("Fight").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Checks run in order: a cleared tower shows an alert, then too little energy shows a
            // toast. A battle opens only when both checks pass.
            if (city.babel.isClear)
            {
                AlertUtil.Show(transform, "挑战", "已通关此塔，不能再挑战了！", false);
                return;
            }
            if (GameData.Shared.hero.Energy < costEnergy)
            {
                ToastUtil.Show(transform, "体力不足，请休息或补充后再来挑战吧！");
                return;
            }

            // Both sides are deep-cloned, so changes made during the battle do not touch the
            // player's team or the stored tower enemies.
            Role[] friends = (Role[])GameData.Shared.teams.DeepClone();
            Role[] enemys = (Role[])city.babel.enemys.DeepClone();
            OpenBattle(friends, enemys);
        });
    }

    void Update()
    {

    }

    private void OpenBattle(Role[] friends, Role[] enemys)
    {
        BattleVC vc = TransformUtil.BuildPrefab(transform.root, "Prefab/BattlePanel").GetComponent<BattleVC>();
        vc.Init(friends, enemys);
        // Runs when the battle reports back. The battle panel is destroyed only when the reward or
        // alert dialog is dismissed.
        vc.battleDelegate = (BattleVC battleVC) =>
        {
            if (vc.battle.isWin)
            {
                GameData.Shared.hero.Cost("Energy", costEnergy);
                RewardVC rewardVC = RewardVC.Create(this.transform.root, "奖励",
                String.Format("战斗胜利！成功挑战{0}第{1}层！", city.item.babel.name, city.babel.curLayer),
                () =>
                {
                    Destroy(battleVC.gameObject);
                });
                // Gold equal to the floor's reward goes into the bag, and the callback adds each
                // resulting product to the reward dialog.
                GameData.Shared.hero.bag.Add("Gold", 1, city.item.babel.reward,
                (product) =>
                {
                    rewardVC.Add(product);
                });

                // AddLayer runs before RefreshView and the upload, so the title, the enemies and
                // the uploaded data all show the next floor.
                city.babel.AddLayer();
                RefreshView();
                OnlineModel.UploadGameData(city);
            }
            else
            {
                AlertUtil.Show(this.transform.root, "战斗结束", "战斗失败！\n快去提升队伍实力再来挑战吧！", true)
                .okDelegate = () =>
                {
                    Destroy(battleVC.gameObject);
                };
            }
        };
    }
}
