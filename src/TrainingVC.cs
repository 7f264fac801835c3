/*
 * Runs the training screen: a team list whose selection is handed to three training panels, one of
 * which, TrainQuality, raises a role's score. TrainQuality works in two stages for each role.
 * First comes a battle against an opponent built from the role's current quality; once that is
 * won, a paid upgrade adds 60 to the role's score. Wins are kept in a set that lives as long as
 * the screen, and each upgrade clears the role from it, so the next quality needs a new win.
 * Entering and leaving each move the game clock forward one hour.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;

public class TrainingVC : MonoBehaviour
{
    public CityModel city;

    /// <summary>
    /// The three panels share this view and city, and all are refreshed with the same role on each
    /// selection.
    /// </summary>
    TrainQuality trainQuality;
    TrainRealm trainRealm;
    TrainRelate trainRelate;

    Role selectRole;

    void Start()
    {
        // The panels must exist before RefreshTeam runs, because selecting a toggle there calls
        // into all three.
        trainQuality = new TrainQuality(this, city);
        trainRelate = new TrainRelate(this, city);
        trainRealm = new TrainRealm(this, city);

        // The hero starts selected, so the panels show the hero as soon as the list is built.
        selectRole = GameData.Shared.hero;
        RefreshTeam();

        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);


        string buildText = transform.Find("Title/Text").GetComponent<Text>().text;
        GameData.Shared.hero.UpdateTask(transform.root, city.item.name, buildText);
    }

    public void RefreshTeam()
    {
        // 队伍
        AutoListVC teamVC = transform.Find("Team").GetComponent<AutoListVC>();
        teamVC.Clear();
        foreach (Role role in GameData.Shared.teams)
        {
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
                    selectRole = role;

                    trainQuality.RefreshInfoView(role);
                    trainRelate.RefreshInfoView(role);
                    trainRealm.RefreshInfoView(role);
                }
            });

            // Setting isOn after the listener is attached raises onValueChanged when the toggle
            // was off, which fills the panels; this is also how they redraw when RefreshTeam is
            // called after a win or an upgrade.
            if (role == selectRole)
            {
                node.GetComponent<Toggle>().isOn = true;
            }
        }
    }

    private void OnDestroy()
    {
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
    }

}


/// <summary>
/// Quality panel of one training screen; its win set exists only as long as this instance.
/// </summary>
internal class TrainQuality
{
    TrainingVC vc;
    Transform transform;
    CityModel city;

    const int costEnergy = 20;
    /// <summary>
    /// Holds roles that have won the battle for their current quality; a role is added on a win and
    /// removed by the paid upgrade.
    /// </summary>
    HashSet<Role> winRoles = new HashSet<Role>();

    public TrainQuality(TrainingVC vc, CityModel city)
    {
        this.vc = vc;
        // Every lookup in this class is under the "Quality" child of the training screen.
        this.transform = vc.transform.Find("Quality");
        this.city = city;
    }

    public void RefreshInfoView(Role role)
    {
        transform.Find("Name").GetComponent<Text>().text = string.Format("{0} Lv{1}", role.name, role.level);

        // 旧
        RefreshPreview(transform.Find("Old"), role);

        // 新
        Role newRole = role.Clone();
        // A clone with 60 more score serves as both the preview and the battle opponent; the real
        // role is untouched.
        newRole.UpgradeScoreTo(role.Score() + 60);
        RefreshPreview(transform.Find("New"), newRole);

        // 要求
        var limitLevel = GameData.QualityLimit[role.quality];
        // The required level depends on the role's current quality.
        transform.Find("Request").GetComponent<Text>().text = string.Format("要求：角色等级达到{0}级", limitLevel);
        transform.Find("Request").GetComponent<Text>().color = role.level >= limitLevel ? ColorUtil.HexToColor("#90FF7E") : ColorUtil.HexToColor("#FF9B9B");

        // 挑战
        bool hadWon = winRoles.Contains(role);
        transform.Find("Cost").GetComponent<CostVC>().Init("Energy", costEnergy, "");
        // The energy cost is hidden once the battle is won, because the next press pays for the
        // upgrade instead.
        transform.Find("Cost").gameObject.SetActive(!hadWon);

        string costId = ""; int costNum = 0;
        // From Quality.超凡 up, the price is in Gold at one hundredth of the worth difference; below
        // that, it is in Coin at the full difference.
        if (newRole.quality >= (int)Quality.超凡) // 高品质扣钻石
        {
            costId = "Gold";
            var newPrice = newRole.CoinByWorth();
            var oldPrice = role.CoinByWorth();
            costNum = (newPrice - oldPrice) / 100;
        }
        else // 低品质扣金钱
        {
            costId = "Coin";
            var newPrice = newRole.CoinByWorth();
            var oldPrice = role.CoinByWorth(); //价值           
            costNum = newPrice - oldPrice;
        }
        // Either price is then cut to 80% with integer division: a worth rise from 3000 to 5000
        // costs 2000 * 80 / 100 = 1600 Coin, or 20 * 80 / 100 = 16 Gold.
        costNum = costNum * 80 / 100;
        transform.Find("Cost2").GetComponent<CostVC>().Init(costId, costNum, "");

        // 按钮
        GameObject go = transform.Find("Fight").gameObject;
        // hadWon, limitLevel, costId and costNum are captured here, so the handler keeps the
        // values of this refresh until the panel is redrawn.
        go.transform.Find("Text").GetComponent<Text>().text = hadWon ? "升级品质" : "开始挑战";
        go.GetComponent<Button>().onClick.RemoveAllListeners();
        go.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            if (role.level < limitLevel)
            {
                AlertUtil.Show(transform, "提示", "角色未达到指定等级，请先提升等级。");
                return;
            }

            if (hadWon)
            {
                if (GameData.Shared.hero.Cost(costId, costNum))
                {
                    // Removing the entry first makes the next quality step need a new battle.
                    winRoles.Remove(role);
                    // Applies the same +60 step as the preview, now to the real role.
                    role.UpgradeScoreTo(role.Score() + 60);
                    vc.RefreshTeam();
                    Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshPower);
                    var alert = AlertUtil.Show(transform, "升级品质", "恭喜！\n" + StringUtil.ColorStr(role.name, "#5FFF4E") + "品质成功升级到" + StringUtil.ColorStr(GameData.QualityTexts[role.quality], GameData.QualityColors[role.quality]) + "！");
                    alert.audioName = "Upgrade";
                }
                else
                {
                    ToastUtil.Show(transform, "金钱不足！");
                }
            }
            else
            {
                // Energy is only checked here; the battle callback charges it on a win.
                if (GameData.Shared.hero.Energy >= costEnergy)
                {
                    OpenBattle(role, newRole);
                }
                else
                {
                    ToastUtil.Show(transform, "体力不足，请休息或补充后再来挑战吧！");
                }
            }
        });
    }

    private void RefreshPreview(Transform node, Role role)
    {
        node.GetComponent<Image>().color = GameData.QualityColors[role.quality];
        TransformUtil.ImageCenterCrop(node.Find("Image"), "Role/" + role.image);

        Transform att = node.Find("Att");

        att.Find("Quality").GetComponent<Text>().text = "品质：" + GameData.QualityTexts[role.quality];

        att.Find("HP").GetComponent<Text>().text = string.Format("生命值：{0}", role.GetTotalHpMax(true));
        att.Find("HpAdd").GetComponent<Text>().text = string.Format("生命成长：{0}", role.GetTotalHpAdd());

        att.Find("AP").GetComponent<Text>().text = string.Format("攻击力：{0}", role.GetTotalAp());
        att.Find("ApAdd").GetComponent<Text>().text = string.Format("攻击成长：{0}", role.GetTotalApAdd());

        att.Find("Power").GetComponent<Text>().text = string.Format("战斗力：{0}", role.Power());
        att.Find("Score").GetComponent<Text>().text = string.Format("评分：{0}", role.Score());
    }

    private void OpenBattle(Role friend, Role enemy)
    {
        Transform battlePrefab = TransformUtil.BuildPrefab(transform.root, "Prefab/BattlePanel", true);
        BattleVC battleVC = battlePrefab.GetComponent<BattleVC>();
        // The player fights with a clone, so battle effects never reach the real role; the win is
        // still recorded against the original.
        Role[] myTeam = new Role[] { null, friend.Clone(), null, null, null, null };
        Role[] emTeam = new Role[] { null, null, null, null, null, null };

        // The opponent depends on the role's current quality; for a quality not listed here, no
        // enemy is placed.
        if (friend.quality == (int)Quality.普通)
        {
            emTeam[1] = enemy;
        }
        else if (friend.quality == (int)Quality.灵异)
        {
            Role opponent = enemy.Clone();
            // Attack is folded into health at three to one, e.g. Ap 50 and HpMax 1000 become Ap 0
            // and HpMax 1150; then fixed-id gear at the opponent's level is equipped.
            opponent.HpMax += opponent.Ap * 3;
            opponent.Ap = 0;
            opponent.weapon = (Armor)Singleton<DataManager>.Shared.CreateProduct("32B", opponent.level, 1);
            opponent.armor = (Armor)Singleton<DataManager>.Shared.CreateProduct("32A", opponent.level, 1);
            emTeam[1] = opponent;
        }
        else if (friend.quality == (int)Quality.延展)
        {
            // Three copies of the player's own role, each with the same replaced armor, fill enemy
            // slots 0 to 2.
            Role opponent = friend.Clone();
            opponent.armor = (Armor)Singleton<DataManager>.Shared.CreateProduct("54B", opponent.level, 1);
            emTeam[0] = opponent.Clone();
            emTeam[1] = opponent.Clone();
            emTeam[2] = opponent.Clone();
        }
        else if (friend.quality == (int)Quality.精良)
        {
            Role opponent = enemy.Clone();
            // A clone of the +60 opponent is raised with UpgradeRealmTo(5).
            opponent.UpgradeRealmTo(5);
            emTeam[1] = opponent;
        }
        else if (friend.quality == (int)Quality.超凡)
        {
            Role opponent = friend.Clone();
            // Four copies of the player's role, with their Career relate set to "Taoist", fill
            // slots 0, 1, 2 and 4.
            opponent.UpdateRelate("Career", "Taoist");
            emTeam[0] = opponent.Clone();
            emTeam[1] = opponent.Clone();
            emTeam[2] = opponent.Clone();
            emTeam[4] = opponent.Clone();
        }
        battleVC.Init(myTeam, emTeam);
        battleVC.battleDelegate = delegate (BattleVC vc2)
        {
            string alertText = "";
            if (vc2.battle.isWin)
            {
                // Energy is charged only on a win.
                GameData.Shared.hero.Cost("Energy", costEnergy);
                winRoles.Add(friend);
                // Rebuilding the team list refreshes the panels, so the button now offers the
                // upgrade.
                vc.RefreshTeam();

                alertText = "挑战成功，快去升级角色品质吧!";
            }
            else
            {
                alertText = "挑战失败！\n尝试使用不同的装备组合再来重新挑战吧。";
            }

            var alert = AlertUtil.Show(transform.root, "训练结束", alertText, true);
            alert.okDelegate = delegate ()
            {
                // TrainQuality is not a MonoBehaviour, so it calls the static Object.Destroy to
                // remove the battle panel when the alert is closed.
                Object.Destroy(vc2.gameObject);
            };
        };
    }
}
