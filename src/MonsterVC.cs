/*
 * Shows a confirmation panel for a monster band occupying a city, and lets the player fight it or
 * escape by watching an ad. Create sets the siege item and rolls the enemy team and its coin and
 * exp rewards before Unity calls Start. Start then draws the panel and wires the buttons. A win
 * goes through OpenBattle: it charges energy, pays the rewards, clears the siege item and closes
 * the panel. A rewarded ad goes through OnEscape, which invokes tollDelegate and closes the panel.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static MonsterModel;

public class MonsterVC : MonoBehaviour
{
    /// <summary>
    /// Energy needed to start a fight. It is checked when Fight is pressed but only charged after a
    /// win, so a lost battle costs nothing.
    /// </summary>
    private int costEnergy = 10;
    private MonsterItem item;
    private Role[] enemys;
    /// <summary>
    /// Reward totals that InitEnemys sums over the rolled enemies. They are shown in RefreshView
    /// and paid out in OpenBattle on a win.
    /// </summary>
    private int exp, coin;
    public delegate void TollDelegate();
    /// <summary>
    /// Invoked only after a rewarded escape ad, just before this panel is destroyed.
    /// </summary>
    public TollDelegate tollDelegate;


    private void Start()
    {
        RefreshView();

        AddAction();
        // Each time the panel opens, the game clock moves forward one hour, and listeners are told
        // to redraw the time.
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
    }

    public static MonsterVC Create(Transform parent, MonsterItem item)
    {
        var vc = TransformUtil.BuildPrefab(parent, "Prefab/MonsterPanel", true).GetComponent<MonsterVC>();
        // item must be set before InitEnemys, which reads item.role.dataId. Both run here rather
        // than in Start so that enemys, exp and coin exist before RefreshView draws them.
        vc.item = item;
        vc.InitEnemys();
        return vc;
    }

    void InitEnemys()
    {
        enemys = new Role[GameData.TeamMax];

        // This is how many slots get an enemy. The array keeps GameData.TeamMax slots, so the
        // layout always matches the player's full team grid.
        var teamSize = GameData.Shared.GetTeamMaxNum();

        var slotWeights = "0, 20, 1, 20, 2, 20, 3, 20, 4, 20, 5, 20";

        var hero = GameData.Shared.hero;
        var city = Singleton<DataManager>.Shared.getCityByIndex(hero.curFightCityIndex);
        var battle = city.battles[city.battles.Count - 1];
        // Enemy strength is scaled from the last battle of the hero's current fight city, not from
        // item.cityIndex. For example, a battle power of 6000 split over a team of 3 gives 2000
        // per slot.
        var power = battle.power / teamSize;

        var targetRole = battle.roles[battle.roles.Count - 1];
        var scoreStr = targetRole.scores;

        // Fills teamSize of the six slots; the rest stay null and are drawn as empty cards in
        // RefreshView.
        RandomUtil.RandItems(slotWeights, teamSize, teamSize, 1, 1, true, (string id, int count) =>
        {
            int index = int.Parse(id);
            // Integer percent roll offset by hero level. At level 10 the roll is drawn from
            // Rand(60, 90): with 2000 per slot, a roll of 75 gives 2000 * 75 / 100 = 1500.
            int currentPower = power * RandomUtil.Rand(50 + hero.level, 80 + hero.level) / 100;
            enemys[index] = Singleton<DataManager>.Shared.MakePowerRole(item.role.dataId, currentPower, scoreStr, targetRole.role.Realm);
        });

        foreach (var enemy in enemys)
        {
            if (enemy != null)
            {
                // Each division truncates, so weak or high-level enemies can add 0. Only filled
                // slots count.
                exp += enemy.Power() / GameData.EXP2POWER / enemy.level;
                coin += enemy.Power() / GameData.COIN2POWER / enemy.level;
            }
        }
        // The summed rewards are tripled after the loop, not per enemy.
        exp *= 3;
        coin *= 3;
    }

    private void RefreshView()
    {
        Transform team = transform.Find("Team");
        team.GetComponent<AutoListVC>().Clear();
        foreach (var role in enemys)
        {
            Transform node = team.GetComponent<AutoListVC>().BuildNode();
            if (role == null)
            {
                // Empty slots still get a node so the grid keeps its positions, but all their text
                // is blanked and the portrait is hidden.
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

            node.Find("Name").GetComponent<Text>().text = string.Format("{0} Lv{1}", role.name, role.level);
            string relateText = "";
            // Relation names are stacked one per line. Each relate id is resolved through
            // DataManager.
            foreach (var relateId in role.relates.Values)
            {
                RelateItem relate = Singleton<DataManager>.Shared.RelateById(relateId);
                relateText += relate.name + "\n";
            }
            node.Find("Relate").GetComponent<Text>().text = relateText;
            // Realm text is shown only for realms above 0, so index 0 of RealmTexts is never used.
            node.Find("Realm").GetComponent<Text>().text = role.Realm > 0 ? GameData.RealmTexts[role.Realm] : "";
            node.Find("HP").GetComponent<Text>().text = "生命值：" + role.GetHpText();
            node.Find("AP").GetComponent<Text>().text = "攻击力：" + role.GetApText();
            node.Find("Power").GetComponent<Text>().text = string.Format("战斗力：{0}", role.Power());
            node.Find("Score").GetComponent<Text>().text = string.Format("评分：{0}", role.Score());
            TransformUtil.ImageCenterCrop(node.Find("Image"), "Role/" + role.image);
            node.GetComponent<Image>().color = GameData.QualityColors[role.quality];
            // The lambda captures this iteration's role, so each card opens its own enemy's
            // details.
            node.GetComponent<Button>().onClick.AddListener(() =>
            {
                RoleInfoVC.Create(transform, role);
            });
        }

        // The city name in the description comes from the siege item's city, which can differ from
        // the city used to scale enemy power.
        var city = Singleton<DataManager>.Shared.getCityByIndex(item.cityIndex);

        transform.Find("EnemysPower").GetComponent<Text>().text = string.Format("怪物总战斗力：{0}", GameData.GetRolesPower(enemys));
        transform.Find("FriendsPower").GetComponent<Text>().text = string.Format("我方总战斗力：{0}", GameData.Shared.GetTeamPower());
        transform.Find("Desc").GetComponent<Text>().text = "当前【" + city.name + "】正在被【" + item.role.name + "】率领的一帮怪物掠夺中，无法进出此城，是否前去战斗，解救此城？";

        transform.Find("Cost").GetComponent<CostVC>().Init("Energy", costEnergy);
        transform.Find("Reward/Coin").GetComponent<CostVC>().Init("Coin", coin);
        transform.Find("Reward/Exp").GetComponent<CostVC>().Init("Exp", exp);
    }

    void AddAction()
    {
        transform.Find("Fight").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (GameData.Shared.hero.Energy >= costEnergy)
            {
                // The battle gets the DeepClone result, not the live GameData teams array.
                var friends = (Role[])Extension.DeepClone(GameData.Shared.teams);
                OpenBattle(friends, enemys);
            }
            else
            {
                ToastUtil.Show(transform, "体力不足，请休息或补充后再来挑战吧！");
            }
        });


        // The return value is discarded. The amount is a fifth of the coin reward, with a minimum
        // of 1.
        Singleton<DataManager>.Shared.CreateProduct("Coin", 1, Math.Max(coin / 5, 1));

        transform.Find("Escape").GetComponent<Button>().onClick.AddListener(() =>
        {
            WaitVC.Create(transform.root, "光影遁……！");
            // The observer is added before the ad is shown, so the WatchTV result can be caught.
            // OnEscape removes it again.
            Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.WatchTV, OnEscape);
            PlatformModel.Shared.ShowAd("Monster");

        });
    }

    void OnEscape(NotifyEvent evt)
    {
        // The event args are read by position: reward flag, message, ad tag. Events tagged for
        // other ads are ignored and leave the observer in place.
        bool rewarded = (bool)evt.args[0];
        string msg = (string)evt.args[1];
        if ((string)evt.args[2] == "Monster")
        {
            if (rewarded)
            {
                // On a rewarded escape, the caller's toll logic runs first, and then the panel
                // closes without a battle.
                tollDelegate?.Invoke();
                Destroy(gameObject);
            }
            else
            {
                AlertUtil.Show(transform.root, "光影遁失败", msg, false);
            }
            // The observer is removed and the wait overlay closed on both outcomes, so a failed ad
            // lets the player try again.
            Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.WatchTV, OnEscape);
            WaitVC.Close(transform.root);
        }
    }

    private void OpenBattle(Role[] friends, Role[] enemys)
    {
        var battle = TransformUtil.BuildPrefab(transform.root, "Prefab/BattlePanel", true).GetComponent<BattleVC>();
        battle.Init(friends, enemys);

        // Runs when the battle panel reports its end. The battle panel itself is closed only from
        // the reward or alert callbacks.
        battle.battleDelegate = (BattleVC vc) =>
        {
            if (battle.battle.isWin)
            {
                // Energy is deducted only here, on a win.
                GameData.Shared.hero.Cost("Energy", costEnergy);
                var rewardVC = RewardVC.Create(transform.root, "驱逐奖励", "战斗胜利！成功驱逐了掠夺城市的怪物!", () =>
                {
                    Destroy(vc.gameObject);
                });

                // Each product the bag adds is listed on the reward panel. Closing that panel
                // destroys the battle panel.
                GameData.Shared.hero.bag.Add("Coin", 1, coin, (Product product) =>
                {
                    rewardVC.Add(product);
                });
                GameData.Shared.hero.bag.Add("Exp", 1, exp, (Product product) =>
                {
                    rewardVC.Add(product);
                });
                // Removes the siege from the game data before this panel destroys itself.
                GameData.Shared.monsterSiege.WipeItem(item);
                Destroy(this.gameObject);

            }
            else
            {
                // On a loss, this panel stays open under the alert, so the player can try again or
                // escape.
                AlertUtil.Show(transform.root, "战斗结束", "战斗失败！\n快去提升队伍实力再来挑战吧！").okDelegate = () =>
                {
                    Destroy(vc.gameObject);
                };
            }
        };
    }


}
