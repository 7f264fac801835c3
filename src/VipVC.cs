/*
 * Builds the VIP and recharge screen. It shows a shop of cards and gold packs, the current VIP
 * level with progress to the next, and a description of every level's privileges. A purchase
 * registers an observer for the Purchase notification, then asks PlatformModel to buy.
 * FinishPurchase grants the product plus VIP exp, saves, redraws, and removes the observer again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VipVC : MonoBehaviour
{
    /// <summary>
    /// Set in Start from GameData, so RefreshView must not run before Start.
    /// </summary>
    VipModel vip;
    public List<Product> products = new List<Product>();
    public delegate void RefreshDelegate();
    /// <summary>
    /// Called after a successful purchase so the screen's owner can refresh its own view.
    /// </summary>
    public RefreshDelegate refreshDelegate;

    void Start()
    {
        vip = GameData.Shared.vip;
        RefreshView();
    }

    void RefreshView()
    {
        // This fixed list sets both which products the shop offers and their display order.
        var ids = new string[] {"MonthCard", "ForeverCard", "Gold60", "Gold300", "Gold500", "Gold980", "Gold1680", "Gold2680", "Gold4180", "Gold6480"};

        products.Clear();
        foreach (var id in ids)
        {
            var product = Singleton<DataManager>.Shared.CreateProduct(id, 1, 9999);
            VipCard card = null;
            // Only the two cards get a custom action state: "already bought" (buying disabled)
            // while the card is valid, and renewal enabled otherwise. The other products keep
            // their default state.
            if (product.id == "MonthCard")
            {
                card = vip.monthCard;
            }
            else if (product.id == "ForeverCard")
            {
                card = vip.foreverCard;
            }
            if (card != null)
            {
                if (card.IsValid())
                {
                    product.actionState = new Product.ActionState() { name = "已购买", canBuy = false };
                }
                else
                {
                    product.actionState = new Product.ActionState() { name = "续费", canBuy = true };
                }
            }
            products.Add(product);
        }

        transform.Find("VipLevel").GetComponent<Text>().text = string.Format("VIP{0}", vip.level);
        // Below the last VIP level, the tip shows how many crystals are still needed: the next
        // level's expMax minus the current Exp. Example: Exp 200 with a next expMax of 300 gives
        // 100. At the last level, the bar uses the current level's expMax.
        if (vip.level < vip.items.Length - 1)
        {
            transform.Find("Tip").GetComponent<Text>().text = string.Format("再购买【{0}水晶】，即可成为【VIP{1}】：", vip.items[vip.level + 1].expMax - vip.Exp, vip.level + 1);
            transform.Find("ExpNode").GetComponent<ExpVC>().Refresh("", vip.Exp, vip.items[vip.level + 1].expMax);
        }
        else
        {
            transform.Find("Tip").GetComponent<Text>().text = string.Format("已到达最高VIP级别，后续VIP等级敬请期待！");
            transform.Find("ExpNode").GetComponent<ExpVC>().Refresh("", vip.Exp, vip.items[vip.level].expMax);
        }
        var shopVC = transform.Find("ShopPanel").GetComponent<ShopVC>();
        shopVC.Init(products);
        shopVC.showNum = false;
        shopVC.Refresh();
        // After confirmation, a wait panel opens and the observer is registered before Purchase is
        // called, so the result notification is not missed.
        shopVC.buyDelegate = (product) =>
        {
            AlertUtil.Show(transform, "购买物品", "确认购买【" + product.name + "】吗？").okDelegate = () =>
            {
                WaitVC.Create(transform.root, "充值中……");
                Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.Purchase, FinishPurchase);
                PlatformModel.Shared.Purchase(product.id, product.id);
            };
        };

        var powerContent = transform.Find("PowerDesc/Content").GetComponent<AutoListVC>();
        powerContent.Clear();
        // One node per VIP level. The State marker shows for every level the player has reached.
        for (int i = 0; i < vip.items.Length; i++)
        {
            var item = vip.items[i];
            var clone = powerContent.BuildNode();
            clone.Find("Title").GetComponent<Text>().text = string.Format("VIP{0}", i);
            clone.Find("Tip").GetComponent<Text>().text = i == 0 ? "" : string.Format("（累计购买【{0}水晶】，可享受【VIP{1}】特权）", item.expMax, i);
            clone.Find("State").gameObject.SetActive(vip.level >= i);

            var desc = "";
            var newTag = " " + StringUtil.ColorStr("New!", "#FFFC4E") + "\n";
            // Each new privilege gets a highlighted "New!" tag. rewardRole codes map to a quality
            // label inside vip.desc.role, and any other code adds nothing.
            if (item.desc != null)
            {
                desc += item.desc + newTag;
            }
            if (item.rewardRole != null)
            {
                switch (item.rewardRole)
                {
                    case "3":
                        desc += string.Format(vip.desc.role, StringUtil.ColorStr("精良", GameData.QualityColors[GameData.Quality_Better])) + newTag;
                        break;
                    case "4":
                        desc += string.Format(vip.desc.role, StringUtil.ColorStr("史诗", GameData.QualityColors[GameData.Quality_Best])) + newTag;
                        break;
                    case "5":
                        desc += string.Format(vip.desc.role, StringUtil.ColorStr("传说", GameData.QualityColors[GameData.Quality_Legend])) + newTag;
                        break;
                    case "5s":
                        desc += string.Format(vip.desc.role, StringUtil.ColorStr("稀有传说", GameData.QualityColors[GameData.Quality_Legend])) + newTag;
                        break;
                }
            }
            // A privilege is listed as new only when it improves on the previous level. For
            // cocDiscount, a lower value counts as the improvement.
            if (i > 0)
            {
                if (item.fightSpeedMax > vip.items[i - 1].fightSpeedMax)
                {
                    desc += string.Format(vip.desc.fightSpeed, item.fightSpeedMax) + newTag;
                }
                if (item.carSpeedPer > vip.items[i - 1].carSpeedPer)
                {
                    desc += string.Format(vip.desc.car, item.carName,  item.carSpeedPer) + newTag;
                }
                if (item.cocDiscount < vip.items[i - 1].cocDiscount)
                {
                    desc += string.Format(vip.desc.coc, item.cocDiscount) + newTag;
                }
                if (item.wantedMax > vip.items[i - 1].wantedMax)
                {
                    desc += string.Format(vip.desc.wantedMax, item.wantedMax) + newTag;
                }
                if (item.energyMax > vip.items[i - 1].energyMax)
                {
                    desc += string.Format(vip.desc.energyMax, item.energyMax) + newTag;
                }
            }
            // Sweep limit, role bag size and bag size are listed on every level, without the tag.
            desc += string.Format(vip.desc.cleanTimes, item.cleanTimesMax) + "\n";
            desc += string.Format(vip.desc.roleBag, item.roleMax) + "\n";
            desc += string.Format(vip.desc.bag, item.bagMax) + "\n";
            
            clone.Find("Desc").GetComponent<Text>().text = desc;
        }
    }

    /// <summary>
    /// evt.args must hold, in this order, the product id (string), the success flag (bool), an
    /// error code (int) and an error message (string); the casts fail otherwise.
    /// </summary>
    void FinishPurchase(NotifyEvent evt)
    {
        string id = (string)evt.args[0];
        bool result = (bool)evt.args[1];
        int code = (int)evt.args[2];
        string error = (string)evt.args[3];

        if (result)
        {
            var product = Singleton<DataManager>.Shared.CreateProduct(id, 1, 1);
            var reward = RewardVC.Create(transform.root, "充值", "充值成功，获得：");
            reward.audioName = "Task";
            GameData.Shared.hero.bag.Add(product);
            reward.Add(product);

            // VIP exp is ten times the product's CostNum. Example: a CostNum of 6 grants 60.
            var vipProduct = Singleton<DataManager>.Shared.CreateProduct("Vip", 1, product.CostNum * 10);
            GameData.Shared.hero.bag.Add(vipProduct);
            reward.Add(vipProduct);

            GameData.Save();
            RefreshView();
            refreshDelegate?.Invoke();
        }
        else
        {
            AlertUtil.Show(transform.root, "充值", string.Format("充值失败！错误码：{0}。{1}", code, error));
        }
        // The observer is removed and the wait panel closed on both success and failure, so each
        // purchase handles exactly one result notification.
        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.Purchase, FinishPurchase);
        WaitVC.Close(transform.root);
    }
}
