/*
 * Builds a city's three-panel trade screen. CocSale runs a refreshable shop with a VIP discount,
 * CocRewardLevel pays gold at every fifth hero level plus a second tier unlocked by a purchase,
 * and CocReward hands out daily gifts for four VIP cards. CocVC.Start creates each panel, and each
 * constructor finds its own child transform and draws itself. Start then advances the shared clock
 * one hour, posts RefreshTime and passes the screen title to the hero's task update; OnDestroy
 * advances the clock again. Level claim state lives in CocRewardLevelModel, shared through
 * GameData.Shared.rewardLevel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Newtonsoft.Json;
using UnityEngine.Networking;
using Parse;
using System.Threading.Tasks;

public class CocVC : MonoBehaviour
{
    public CityModel city;

    CocSale sale;
    CocRewardLevel cocRewardLevel;
    CocReward reward;

    private void Start()
    {
        // Each constructor uses city at once, so city must be set before Start runs.
        sale = new CocSale(this, city);
        cocRewardLevel = new CocRewardLevel(this, city);
        reward = new CocReward(this, city);

        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);

        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);

        string title = transform.Find("Title/Text").GetComponent<Text>().text;
        // The title text shown in the UI is passed along with the city name.
        GameData.Shared.hero.UpdateTask(transform.root, city.item.name, title);
    }

    void OnDestroy()
    {
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
    }
}

class CocSale
{
    CocVC vc;
    Transform transform;
    CityModel city;

    public CocSale(CocVC vc, CityModel city)
    {
        this.vc = vc;
        this.transform = vc.transform.Find("Sale");
        this.city = city;

        // RefreshTime wires the countdown and the paid refresh button, RefreshView fills the shop,
        // and AddAction hooks up the VIP button.
        RefreshTime();
        RefreshView();
        AddAction();
    }

    private void RefreshTime()
    {
        RefreshVC refreshVC = transform.Find("RefreshPanel")
        .GetComponent<RefreshVC>();
        // When the countdown is ready, the stock is refreshed with the reported time. RefreshTime
        // then re-arms the panel with the new refreshTime.
        refreshVC.RefreshView(city.coc.sale.refreshTime, true, "可刷新",
        (isReady, nowTime) =>
        {
            if (isReady)
            {
                city.coc.sale.Refresh(true, nowTime);
                RefreshTime();
                RefreshView();
            }
        });
        // The paid refresh charges costNum of costId, then restocks and redraws the shop without
        // re-arming the countdown.
        refreshVC.AddAction(city.coc.sale.costId, city.coc.sale.costNum, () =>
        {
            city.coc.sale.Refresh(false, default(DateTime));
            RefreshView();
        }, null);
    }

    void RefreshView()
    {
        // The red dot on the sale tab follows RedModel.RedCocSale for this city.
        transform.parent.Find("TabPanel/SaleTab/Red").gameObject.SetActive(Singleton<RedModel>.Shared.RedCocSale(city));
        ShopVC shopVC = transform.Find("ShopPanel")
        .GetComponent<ShopVC>();
        shopVC.Init(city.coc.sale.products);
        shopVC.joinVip = true;
        shopVC.Refresh();
        // Checks run in order: sold out, bag space, then payment. Only a successful payment lowers
        // the stock and adds a single-unit copy to the bag.
        shopVC.buyDelegate = (product) =>
        {
            if (product.Num <= 0)
            {
                ToastUtil.Show(transform, "此物品已售罄。");
                return;
            }
            if (GameData.Shared.hero.bag.CheckSize(product))
            {
                // cocDiscount counts tenths of the price, and the int cast truncates. CostNum 100
                // with discount 8 costs 80, while CostNum 15 with discount 7 costs 10 rather than
                // 10.5.
                if (GameData.Shared.hero.Cost(product.costId,
                (int)(product.CostNum * GameData.Shared.vip.cur.cocDiscount / 10f)))
                {
                    product.Num--;
                    RefreshView();

                    // The bag gets a clone with Num 1 and the discounted CostNum, while the shop
                    // product keeps its own stock count and price.
                    var p = product.Clone();
                    p.CostNum = (int)(product.CostNum * GameData.Shared.vip.cur.cocDiscount / 10f);
                    p.Num = 1;
                    GameData.Shared.hero.bag.Add(p);
                }
                else
                {
                    ToastUtil.Show(transform, "金钱不足。");
                    return;
                }
            }
            else
            {
                ToastUtil.Show(transform, "背包已满，请清理后再试！");
                return;
            }
        };

        transform.Find("Bag").GetComponent<BagFilterVC>()
        .infoParent = transform;
    }

    private void AddAction()
    {
        // The shop is redrawn when the VIP panel reports a change, so the discount for a new VIP
        // level applies.
        transform.Find("Vip").GetComponent<Button>().onClick.AddListener(() =>
        {
            TransformUtil.BuildPrefab(transform.root, "Prefab/VipPanel")
            .GetComponent<VipVC>()
            .refreshDelegate = () =>
            {
                RefreshView();
            };
        });
    }
}

public class CocReward
{
    CocVC vc;
    Transform transform;
    CityModel city;

    public CocReward(CocVC vc, CityModel city)
    {
        this.vc = vc;
        this.transform = vc.transform.Find("Reward");
        this.city = city;

        RefreshView();
    }

    void RefreshView()
    {
        transform.parent.Find("TabPanel/RewardTab/Red").gameObject.SetActive(Singleton<RedModel>.Shared.RedCocReward());

        // Each gift id is paired with one of the hero's VIP cards below; a null card means the
        // card was not bought.
        string[] ids = {
            "LoginCardGift","LoginCardGift2","MonthCardGift","ForeverCardGift" };
        AutoListVC autoListVC = transform.Find("List/Content").GetComponent<AutoListVC>();
        autoListVC.Clear();
        foreach (string productId in ids)
        {
            Product product = DataManager.Shared.CreateProduct(productId, 1, 1);
            VipCard vipCard = null;
            if (productId == "MonthCardGift")
            {
                vipCard = GameData.Shared.vip.monthCard;
            }
            else if (productId == "ForeverCardGift")
            {
                vipCard = GameData.Shared.vip.foreverCard;
            }
            else if (productId == "LoginCardGift") {
                vipCard = GameData.Shared.vip.loginCard;
            }
            else if (productId == "LoginCardGift2") {
                vipCard = GameData.Shared.vip.loginCard2;
            }
            var node = autoListVC.BuildNode();
            node.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[product.quality];
            node.Find("Bg/Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + product.icon);
            node.Find("Bg/Icon").GetComponent<Button>().onClick.AddListener(() =>
            {
                ProductInfoVC.Create(transform, product);
            });
            node.Find("Bg/Num").GetComponent<Text>().text = "";
            node.Find("Bg/Vip").GetComponent<Text>().text = String.Format("VIP{0}", product.vipLimit);
            node.Find("Bg/Vip").gameObject.SetActive(product.vipLimit > 0);
            node.Find("Name").GetComponent<Text>().text = product.name;
            node.Find("Desc").GetComponent<Text>().text = product.desc;
            string timeText = "";
            string getText = "";
            bool canGet = false;
            // A missing card reads as not bought, a default expireTime as permanent, a past
            // expireTime as expired (renew), and anything else shows the expiry date. canGet is
            // set only for permanent or unexpired cards.
            if (vipCard == null)
            {
                timeText = "未购买";
                getText = "购买";
            }
            else
            {
                if (vipCard.expireTime == default(DateTime))
                {
                    timeText = "永久有效";
                    getText = "领取";
                    canGet = true;
                }
                else if (vipCard.expireTime < DateTime.Now) {
                    timeText = "过期时间：已过期";
                    getText = "续费";    
                }
                else
                {
                    timeText = "过期时间：" + vipCard.expireTime.ToString("yyyy年MM月dd日");
                    getText = "领取";
                    canGet = true;
                }

                // The already-claimed label compares local DateTime.Now with getTime. canGet stays
                // true, so the button still goes to the server-time check below.
                if(canGet){
                    if(DateTime.Now.Date <= vipCard.getTime.Date){
                        getText = "已领取";
                    }
                }
            }
            node.Find("Time").GetComponent<Text>().text = timeText;
            // A missing card gives false instead of a null reference.
            node.Find("Red").gameObject.SetActive(vipCard?.CanReward() ?? false);
            node.Find("Get/Text").GetComponent<Text>().text = getText;
            // vipCard, product and canGet are declared inside the loop, so each button's closure
            // sees its own card.
            node.Find("Get").GetComponent<Button>().onClick.AddListener(() => 
            {
                // Without a usable card, the button opens the VIP panel and redraws when that
                // panel reports a change.
                if(!canGet){
                    TransformUtil.BuildPrefab(transform.root, "Prefab/VipPanel")
                    .GetComponent<VipVC>()
                    .refreshDelegate = () =>
                    {
                        RefreshView();
                    };
                    return;
                }
                OnlineModel.GetServerTimeAsync((DateTime time) => {
                    // Claims are limited to one per server calendar day. A server date later than
                    // the last getTime date grants attValue of the gift's attId and records the
                    // server time. The same day or an earlier one shows the already-claimed alert.
                    if(time.Date > vipCard.getTime.Date){
                        vipCard.getTime = time;

                        Product rewardProduct = DataManager.Shared.CreateProduct(product.attId, 1, product.attValue);
                        GameData.Shared.hero.bag.Add(rewardProduct);
                        RewardVC rewardVC = RewardVC.Create(transform.root, "领取奖励", "领取成功，获得：");
                        rewardVC.audioName = "Task";
                        rewardVC.Add(rewardProduct);
                        RefreshView();
                    }
                    else{
                        AlertUtil.Show(transform, "领取奖励", "今日已领取此奖励，请明日再来吧！", false);
                    }
                });
            });
        }
    }
}

public class CocRewardLevel
{
    CocVC vc;
    Transform transform;
    CityModel city;
    CocRewardLevelModel rewardLevel;

    public CocRewardLevel(CocVC vc, CityModel city)
    {
        this.vc = vc;
        this.transform = vc.transform.Find("RewardLevel");
        this.city = city;

        // Keeps the model instance present at construction; if GameData.Shared.rewardLevel is
        // replaced later, this panel keeps the old one.
        rewardLevel = GameData.Shared.rewardLevel;

        RefreshView();
        AddAction();
    }

    private void AddAction()
    {
        transform.Find("Unlock").GetComponent<Button>()
        .onClick.AddListener(() =>
        {
            if (!rewardLevel.hadUnlockHigh)
            {
                WaitVC.Create(this.transform.root, "充值中……");
                // The observer is registered before Purchase is called; FinishPurchase removes it
                // and closes the wait panel.
                Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.Purchase, FinishPurchase);

                string cardId = "Gold1680";
                PlatformModel.Shared.Purchase(cardId, "UnloadHigh");
            }
            else
            {
                AlertUtil.Show(transform, "解锁高级犒赏", "已解锁高级犒赏，无需再次解锁！", false);
            }
        });
    }

    private void FinishPurchase(NotifyEvent evt)
    {
        // Purchase notifications carry their args in this order: product id, success flag, error
        // code, error message.
        string productId = (string)evt.args[0];
        bool isSuccess = (bool)evt.args[1];
        int errorCode = (int)evt.args[2];
        string errorMessage = (string)evt.args[3];
        // On success, 1680 Gold and 1680 Vip are granted and the high tier is unlocked. GameData
        // is saved before the view refreshes.
        if (isSuccess)
        {
            RewardVC rewardVC = RewardVC.Create(transform.root, "充值", "充值成功，获得：");
            rewardVC.audioName = "Task";

            Product product = DataManager.Shared.CreateProduct("Gold", 1, 1680);
            GameData.Shared.hero.bag.Add(product);
            rewardVC.Add(product);

            Product product2 = DataManager.Shared.CreateProduct("Vip", 1, 1680);
            GameData.Shared.hero.bag.Add(product2);
            rewardVC.Add(product2);

            rewardLevel.hadUnlockHigh = true;
            GameData.Save();
            RefreshView();
        }
        else
        {
            AlertUtil.Show(transform.root, "充值", String.Format("充值失败！错误码：{0}。{1}", errorCode, errorMessage), false);
        }
        // Runs on both success and failure, so the observer handles only this one result.
        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.Purchase, FinishPurchase);
        WaitVC.Close(transform.root);
    }

    private void RefreshView()
    {
        transform.Find("../TabPanel/RewardLevelTab/Red").gameObject.SetActive(rewardLevel.CanReward());
        transform.Find("Unlock/Text").GetComponent<Text>().text =
        rewardLevel.hadUnlockHigh ? "已解锁" : "解锁高级犒赏";

        transform.Find("Earn").GetComponent<CostVC>().Init("Vip", 1680);
        transform.Find("Earn2").GetComponent<CostVC>().Init("Gold", 1680);

        AutoListVC autoListVC = transform.Find("List/Content").GetComponent<AutoListVC>();
        autoListVC.Clear();
        // Milestones run every 5 levels up to LevelLimit. At level 20 the base reward is 200 gold,
        // and the high reward is 200 gold plus 20 / 10 + 1 = 3 GuiHuaJiu. At level 5 it is 50 gold
        // and 1 GuiHuaJiu.
        for (int i = 5; i <= GameData.LevelLimit; i += 5)
        {
            // Copied on each iteration, so each button's closure keeps its own milestone.
            int level = i;
            var node = autoListVC.BuildNode();
            node.Find("Name").GetComponent<Text>().text = String.Format("等级{0}", level);

            Product baseGold = DataManager.Shared.CreateProduct("Gold", 1, level * 10);
            RefreshNode(node.Find("Bg"), baseGold);

            Product highGold = DataManager.Shared.CreateProduct("Gold", 1, level * 10);
            RefreshNode(node.Find("Bg2"), highGold);

            Product highGuiHuaJiu = DataManager.Shared.CreateProduct("GuiHuaJiu", 1, level / 10 + 1);
            RefreshNode(node.Find("Bg3"), highGuiHuaJiu);

            CocRewardLevelModel.Item item = rewardLevel.ItemByLevel(level);
            // Same rule as CocRewardLevelModel.CanReward for a single milestone: the level is
            // reached and either nothing is claimed, or the high tier is unlocked and not yet
            // taken.
            node.Find("Red").gameObject.SetActive(
                GameData.Shared.hero.level >= level
                && (item == null || (rewardLevel.hadUnlockHigh && !item.hadGetHigh))
            );
            // No entry means nothing is claimed; an entry without hadGetHigh means only the base
            // part is taken.
            node.Find("Get/Text").GetComponent<Text>().text = item == null ? "领取" :
            (item.hadGetHigh ? "已全部领取" : "继续领取");

            node.Find("Get").gameObject.SetActive(GameData.Shared.hero.level >= level);
            node.Find("Get").GetComponent<Button>().onClick.AddListener(() =>
            {
                // These guards stand in for checks that Get lacks. A fully claimed milestone stops
                // here, and a second claim needs the high tier unlocked, because Get grants the
                // high tier on any later call.
                if (item != null && item.hadGetHigh)
                {
                    AlertUtil.Show(transform, "领取犒赏", "已领取当前等级全部犒赏！", false);
                    return;
                }

                if(item != null && item.hadGet && !rewardLevel.hadUnlockHigh){
                    AlertUtil.Show(transform, "高级犒赏", "请先解锁高级犒赏！", false);
                    return;
                }
                
                // The first claim of a milestone returns false and pays baseGold. A later claim
                // returns true and pays highGold plus GuiHuaJiu, so an unlocked player needs two
                // separate presses to take both tiers.
                bool rewardHigh = rewardLevel.Get(level);
                RewardVC rewardVC = RewardVC.Create(transform.root, "领取奖励", "领取成功，获得：");
                rewardVC.audioName = "Task";
                if (!rewardHigh)
                {
                    rewardVC.Add(baseGold);
                    GameData.Shared.hero.bag.Add(baseGold);
                }
                else
                {
                    rewardVC.Add(highGold);
                    GameData.Shared.hero.bag.Add(highGold);

                    rewardVC.Add(highGuiHuaJiu);
                    GameData.Shared.hero.bag.Add(highGuiHuaJiu);
                }

                RefreshView();
            });
        }
    }

    /// <summary>
    /// Colours the slot by quality, loads the icon from Resources under Product/ and shows the
    /// amount; tapping the icon opens its info panel.
    /// </summary>
    private void RefreshNode(Transform node, Product product)
    {
        node.GetComponent<Image>().color = GameData.QualityColors[product.quality];
        node.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + product.icon);
        node.Find("Icon").GetComponent<Button>().onClick.AddListener(() =>
        {
            ProductInfoVC.Create(transform, product);
        });
        node.Find("Num").GetComponent<Text>().text = product.Num.ToString();
    }
}

/// <summary>
/// Per-level claim record for the level rewards. Keys are milestone levels, and a missing key means
/// nothing has been claimed there.
/// </summary>
public class CocRewardLevelModel
{
    public class Item
    {
        public bool hadGet;
        public bool hadGetHigh;
    }
    public bool hadUnlockHigh;

    public Dictionary<int, Item> items = new Dictionary<int, Item>();

    public Item ItemByLevel(int level){
        if (!items.ContainsKey(level)) {
            return null;
        }
        return items[level];
    }

    /// <summary>
    /// True when any reached milestone is unclaimed or, once the high tier is unlocked, still lacks
    /// its high claim.
    /// </summary>
    public bool CanReward()
    {
        Hero hero = GameData.Shared.hero;
        for (int level = 5; level <= GameData.LevelLimit; level += 5)
        {
            if (hero.level >= level)
            {
                CocRewardLevelModel.Item item = ItemByLevel(level);

                if (item == null || (hadUnlockHigh && !item.hadGetHigh))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The first call for a level creates its entry and marks the base claim. Every later call
    /// marks hadGetHigh and returns true without checking hadUnlockHigh, so callers must gate it.
    /// </summary>
    public bool Get(int level){
        bool rewardHigh = false;
        Item item = null;
        if (!items.ContainsKey(level)) {
            item = new Item();
            items.Add(level, item);
        }
        else
        {
            item = items[level];
        }
        if (!item.hadGet)
        {
            item.hadGet = true;
        }
        else
        {
            item.hadGetHigh = true;
            rewardHigh = true;
        }
        return rewardHigh;
    }
}

public class LevelVC : MonoBehaviour
{
}
