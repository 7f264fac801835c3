/*
 * Runs the tavern screen. TavernVC builds a TavernSale and a TavernRecruit2 on Start. Opening and
 * closing the screen each push the shared game clock forward one hour and post RefreshTime, and
 * closing saves the city and the game. TavernSale handles resting, news, buying from the tavern's
 * stock and selling bag items into it. TavernRecruit2 spends tea or wine items, or gold to cover a
 * shortfall, on weighted companion draws, with luck meters that force a higher quality when full.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class TavernVC : MonoBehaviour
{
    public CityModel city;

    TavernSale tavernSale;
    TavernRecruit2 tavernRecruit;

    public string tabId;

    void Start()
    {
        tavernSale = new TavernSale(this, city);
        tavernRecruit = new TavernRecruit2(this, city);

        // A null or empty tabId leaves the default tab selected. Otherwise the toggle under
        // TabPanel with that name is switched on.
        if (tabId?.Length > 0)
        {
            transform.Find("TabPanel/" + tabId).GetComponent<Toggle>().isOn = true;
        }

        // Together with OnDestroy, this means a full visit moves the in-game clock forward two
        // hours.
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);

        string title = transform.Find("Title/Text").GetComponent<Text>().text;
        GameData.Shared.hero.UpdateTask(transform.root, city.item.name, title);
    }

    private void OnDestroy()
    {
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);

        // The city is saved first so its tavern stock changes are written before the global game
        // data.
        city.Save();
        GameData.Save();
    }
}

class TavernSale
{
    Transform transform;
    CityModel city;

    public TavernSale(TavernVC vc, CityModel city)
    {
        transform = vc.transform.Find("Sale");
        this.city = city;

        RegisterSale();
        RefreshSale();
    }

    void RegisterSale()
    {
        string costId = "Gold";
        int energyPerHour = 1;
        int costPerHour = 1;
        transform.Find("Rest/Price").GetComponent<CostVC>().Init(costId, costPerHour, "/小时");

        transform.Find("Rest").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The dialog is given the room left below the VIP energy cap, one energy and one gold
            // per hour, and a callback for the player's choice.
            RestVC.Open(transform, 1, GameData.Shared.vip.cur.energyMax - GameData.Shared.hero.Energy, energyPerHour, costId, costPerHour,
                  (bool isRest, int hours) =>
                  {
                      if (isRest)
                      {
                          // On confirmation, the rest length and rate are stored on the city and
                          // the tavern is destroyed, which runs OnDestroy's clock advance and
                          // saves. For example, 5 hours produces "恢复5体力".
                          city.animHour.hours = hours;
                          city.animHour.energyPerHour = energyPerHour;
                          city.animHour.desc = string.Format("休息结束，共休息{0}小时，恢复{1}体力。", hours, hours * energyPerHour);
                          GameObject.Destroy(transform.parent.gameObject);
                      }
                  });
        });

        transform.Find("News").GetComponent<Button>().onClick.AddListener(() =>
        {
            NewsVC.Create(transform, city, "");
        });
    }

    /// <summary>
    /// Every change in the tab (a refresh, a purchase or a sale) calls this again to redraw the
    /// refresh panel, shop and bag from the current stock.
    /// </summary>
    void RefreshSale()
    {
        RefreshVC refreshVC = transform.Find("RefreshPanel").GetComponent<RefreshVC>();
        refreshVC.RefreshView(city.tavern.sale.refreshDate);
        refreshVC.AddWatchAd(() =>
        {
            city.tavern.sale.Refresh();
            RefreshSale();
        });

        ShopVC shop = transform.Find("ShopPanel").GetComponent<ShopVC>();
        shop.Init(city.tavern.sale.products);
        shop.Refresh();
        shop.buyDelegate = (Product product) =>
        {
            // Checks run in this order: sold out, then bag space, then payment. Gold is only
            // deducted once the item is known to fit.
            if (product.Num <= 0)
            {
                ToastUtil.Show(transform, "此物品已售罄。");
                return;
            }

            if (GameData.Shared.hero.bag.CheckSize(product))
            {
                if (GameData.Shared.hero.Cost(product.costId, product.CostNum))
                {
                    // Stock drops and the view redraws before a one-unit clone goes to the bag, so
                    // the shop entry keeps the remaining count.
                    product.Num--;
                    RefreshSale();

                    Product boughtProduct = product.Clone();
                    boughtProduct.Num = 1;
                    GameData.Shared.hero.bag.Add(boughtProduct);
                }
                else
                {
                    ToastUtil.Show(transform, "金钱不足。");
                }
            }
            else
            {
                ToastUtil.Show(transform, "背包已满，请清理后再试！");
            }
        };

        BagFilterVC bag = transform.Find("Bag").GetComponent<BagFilterVC>();
        bag.filter = BagFilterVC.Filter.Usable;
        bag.infoParent = transform;
        bag.setAction(ProductInfoVC.Action.Sale, (targetAction, saleProduct) =>
        {
            if (targetAction == ProductInfoVC.Action.Sale)
            {
                bool found = false;
                // A sold product is merged into the first stock entry that matches by
                // isSameAndCost. Products with an empty id, or with no match, are added as a new
                // clone. Example: selling 3 of an item stocked at 2 leaves one entry of 5.
                if (saleProduct.id != "")
                {
                    foreach (Product p in city.tavern.sale.products)
                    {
                        if (saleProduct.isSameAndCost(p))
                        {
                            p.Num += saleProduct.Num;
                            found = true;
                            break;
                        }
                    }
                }

                if (!found)
                {
                    Product p = saleProduct.Clone();
                    city.tavern.sale.products.Add(p);
                }

                RefreshSale();
            }
        });
    }
}


class TavernRecruit
{
    Transform transform;
    CityModel city;

    public TavernRecruit(TavernVC vc, CityModel city)
    {
        transform = vc.transform.Find("Recruit");
        this.city = city;

        RegisterRecruit();
        RefreshRecruit();
    }

    void RegisterRecruit()
    {

    }


    public void RefreshRecruit()
    {
        RefreshVC refreshVC = transform.Find("RefreshPanel").GetComponent<RefreshVC>();
        refreshVC.RefreshView(city.tavern.recruit.refreshDate);
        refreshVC.AddAction(city.tavern.recruit.costId, city.tavern.recruit.costNum, () =>
        {
            city.tavern.recruit.Refresh();
            RefreshRecruit();
        });

        AutoListVC list = transform.Find("Content").GetComponent<AutoListVC>();
        list.Clear();

        foreach (Role role in city.tavern.recruit.roles)
        {
            Transform trans = list.BuildNode();
            trans.Find("Name").GetComponent<Text>().text = role.name + " Lv" + role.level;
            trans.Find("Sex").GetComponent<Text>().text = role.isMale ? "男" : "女";
            trans.Find("Sex").GetComponent<Text>().color = role.isMale ? ColorUtil.HexToColor("#64FF61") : ColorUtil.HexToColor("#FF64E9");

            Text quality = trans.Find("Quality").GetComponent<Text>();
            quality.color = GameData.QualityColors[role.quality];
            quality.text = GameData.QualityTexts[role.quality];

            TransformUtil.ImageCenterCrop(trans.Find("Role"), "Role/" + role.image);

            trans.Find("HP").GetComponent<Text>().text = string.Format("生命值：{0}", role.GetTotalHpMax());
            trans.Find("AP").GetComponent<Text>().text = string.Format("攻击力：{0}", role.GetTotalAp());
            trans.Find("HpAdd").GetComponent<Text>().text = string.Format("生命成长：{0}", role.GetTotalHpAdd());
            trans.Find("ApAdd").GetComponent<Text>().text = string.Format("攻击成长：{0}", role.GetTotalApAdd());

            trans.Find("Power").GetComponent<Text>().text = string.Format("战斗力：{0}", role.Power());
            trans.Find("Score").GetComponent<Text>().text = string.Format("评分：{0}", role.Score());

            CostVC priceVC = trans.Find("Price").GetComponent<CostVC>();
            string costId = "Gold";
            int costNum = role.CoinByWorth() / 100;
            priceVC.Init(costId, costNum);
            trans.Find("Ok").GetComponent<Button>().onClick.AddListener(() =>
            {
                AlertUtil.Show(transform, "招募", "确认花费" + priceVC.Desc() + "招募 " + role.name + " 吗？").okDelegate = () =>
                {
                    if (GameData.Shared.hero.roleBag.CheckSize())
                    {
                        if (GameData.Shared.hero.Cost(costId, costNum))
                        {
                            city.tavern.recruit.roles.Remove(role);
                            RefreshRecruit();
                            GameData.Shared.hero.roleBag.Add(role);
                            ToastUtil.Show(transform, "招募成功！");
                        }
                        else
                        {
                            ToastUtil.Show(transform, "招募失败，金钱不足！");
                        }
                    }
                    else
                    {
                        ToastUtil.Show(transform, "队友人数已达上限，无法再招募更多队友了！");
                    }
                };
            });
        }
    }
}

/// <summary>
/// Drives the gathering recruit tab: low (tea) and high (wine) gatherings, each offered as a single
/// or a ten-pull.
/// </summary>
class TavernRecruit2
{
    Transform transform;
    CityModel city;

    public TavernRecruit2(TavernVC vc, CityModel city)
    {
        transform = vc.transform.Find("Recruit2");
        this.city = city;

        RefreshView();
        RefreshPreview();
    }

    void RefreshView()
    {
        // The tab's red dot follows RedModel's tavern-recruit check and is re-evaluated after each
        // recruit through RefreshView.
        transform.parent.Find("TabPanel/Recruit2Tab/Red").gameObject.SetActive(Singleton<RedModel>.Shared.RedTavernRecruit());

        Init(transform.Find("Low1"), false, 1);
        Init(transform.Find("Low10"), false, 10);
        // Below the maximum, the meter shows progress. At or above it, the meter shows the message
        // that the next gathering is guaranteed.
        if (GameData.Shared.lowLuck.Exp < GameData.Shared.lowLuck.GetExpMax())
        {
            transform.Find("LowLuck/ExpNode").GetComponent<ExpVC>().Refresh("幸运", GameData.Shared.lowLuck.Exp, GameData.Shared.lowLuck.GetExpMax());
        }
        else
        {
            transform.Find("LowLuck/ExpNode").GetComponent<ExpVC>().Limit("下次茶会必定招募精良伙伴");
        }

        Init(transform.Find("High1"), true, 1);
        Init(transform.Find("High10"), true, 10);
        if (GameData.Shared.highLuck.Exp < GameData.Shared.highLuck.GetExpMax())
        {
            transform.Find("HighLuck/ExpNode").GetComponent<ExpVC>().Refresh("幸运", GameData.Shared.highLuck.Exp, GameData.Shared.highLuck.GetExpMax());
        }
        else
        {
            transform.Find("HighLuck/ExpNode").GetComponent<ExpVC>().Limit("下次酒会必定招募传说伙伴");
        }
    }

    void RefreshPreview()
    {
        // The Preview button only toggles the panel's visibility. The list below is built once,
        // when this object is constructed.
        transform.Find("Preview").GetComponent<Button>().onClick.AddListener(() =>
        {
            GameObject panel = transform.Find("PreviewPanel").gameObject;
            panel.SetActive(!panel.activeSelf);
        });

        AutoListVC list = transform.Find("PreviewPanel/List").GetComponent<AutoListVC>();
        list.Clear();

        int index = 0;
        foreach (string roleId in DataManager.SpecialRoleIds)
        {
            Transform trans = list.BuildNode();

            // Each special role is built with fixed arguments and stripped of weapon and armor so
            // the preview shows it without equipment.
            Role role = Singleton<DataManager>.Shared.MakeScoreRole("420,780,780", roleId, string.Format("{0} {1} {2}", 1, 1, 1));
            role.weapon = null;
            role.armor = null;

            trans.Find("Text").GetComponent<Text>().text = role.name;
            trans.GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    RoleInfoVC roleInfo = transform.Find("PreviewPanel/RoleInfo").GetComponent<RoleInfoVC>();
                    roleInfo.Init(transform, role, false, false);
                    roleInfo.RefreshView();
                }
            });

            // The listener is attached before isOn is set, so switching the first node on shows
            // that role in RoleInfo right away.
            trans.GetComponent<Toggle>().isOn = index == 0;
            index++;
        }
    }


    void Init(Transform trans, bool isHigh, int requestNum)
    {
        // Prices: one portion costs 30 (low) or 300 (high). A ten-pull gets 28/30 of ten times
        // that, for example 30*10*28/30 = 280 and 3000*28/30 = 2800.
        int costPerNum = isHigh ? 300 : 30;//每份成本
        int costTotalNum = costPerNum;//消耗成本
        if (requestNum == 10) costTotalNum = (costPerNum * requestNum) * 28 / 30;

        trans.Find("Cost").GetComponent<CostVC>().Init("Gold", costTotalNum);

        string productId = isHigh ? "GuiHuaJiu" : "LongJing";
        // curNum is read again on each click, since the sale tab can change the count without a
        // redraw.
        int curNum = GameData.Shared.hero.bag.GetNum(productId);
        Product product = Singleton<DataManager>.Shared.CreateProduct(productId); ;
        // The label reads item name, portions held, then portions needed, for example
        // "name(4/10)".
        trans.Find("Use/Name").GetComponent<Text>().text = string.Format("{0}({1}/{2})", product.name, GameData.Shared.hero.bag.GetNum(productId), requestNum);

        // RefreshView calls Init again after every recruit. Without clearing, each click would run
        // every handler added so far.
        trans.GetComponent<Button>().onClick.RemoveAllListeners();
        trans.GetComponent<Button>().onClick.AddListener(() =>
        {
            curNum = GameData.Shared.hero.bag.GetNum(productId);
            if (GameData.Shared.hero.roleBag.CheckSize())
            {
                if (curNum >= requestNum)
                {
                    // With enough items on hand, only the items are spent and no gold is charged.
                    GameData.Shared.hero.bag.Remove(product, requestNum);
                    Recruit(isHigh, requestNum);
                }
                else
                {
                    // A shortfall is priced per missing portion at the full rate. Example: a low
                    // ten-pull with 4 held costs (10-4)*30 = 180. Holding none uses the discounted
                    // total, 280, instead.
                    int costNum = (requestNum - curNum) * costPerNum;
                    if (curNum == 0)
                    {
                        costNum = costTotalNum;
                    }
                    string title = isHigh ? requestNum == 1 ? "举办小型酒会" : "举办大型酒会" : requestNum == 1 ? "举办小型茶会" : "举办大型茶会";
                    AlertUtil.Show(transform, title, string.Format("【{0}】不足，是否花费【水晶x{1}】购买【{2}份】并举办？", product.name, costNum, requestNum - curNum)).okDelegate = () =>
                    {
                        // Items are removed only after payment succeeds, and all held portions are
                        // consumed along with the gold.
                        if (GameData.Shared.hero.Cost("Gold", costNum))
                        {
                            GameData.Shared.hero.bag.Remove(product, curNum);
                            Recruit(isHigh, requestNum);
                        }
                        else
                        {
                            ToastUtil.Show(transform, "金钱不足！");
                        }
                    };
                }
            }
            else
            {
                ToastUtil.Show(transform, "队友人数已达上限，无法再招募更多队友了！");
            }
        });
    }

    /// <summary>
    /// Low and high gatherings differ only in the weight string, the luck meter they charge and the
    /// quality that meter forces.
    /// </summary>
    void Recruit(bool isHigh, int num)
    {
        string lowQualityWeights = "0,27,1,9,2,3,3,1";
        string highQualityWeights = "2,27,3,9,4,3,5,1";
        string qualityWeights = lowQualityWeights;
        if (isHigh) qualityWeights = highQualityWeights;
        string msg = "";
        // All num draws share one msg string, so the player sees a single alert listing every
        // companion.
        RandomUtil.RandItems(qualityWeights, num, num, 1, 1, false, (string id, int _) =>
        {
            // Each of the num draws yields one quality id from the weighted quality string.
            int quality = int.Parse(id);

            // Every draw charges the matching luck meter. When FetchOneExp returns true, the
            // rolled quality is replaced by Quality_Better (low) or Quality_Legend (high).
            if (!isHigh)
            {
                if (GameData.Shared.lowLuck.FetchOneExp())
                {
                    quality = GameData.Quality_Better;
                }
            }
            else
            {
                if (GameData.Shared.highLuck.FetchOneExp())
                {
                    quality = GameData.Quality_Legend;
                }
            }

            // Levels are rolled within 20 below the hero's level, never starting below 1. A hero
            // at level 35 rolls between 15 and 35, and one at level 12 rolls between 1 and 12.
            int level = RandomUtil.Rand((GameData.Shared.hero.level <= 20 ? 1 : GameData.Shared.hero.level - 20), GameData.Shared.hero.level);
            // A legend-quality result gets a further roll: when Rand(0,100) falls under 20, a
            // random special role is given instead of an ordinary legend role.
            if (quality == GameData.Quality_Legend && RandomUtil.Rand(0, 100) < 20)//稀有
            {
                Role role = Singleton<DataManager>.Shared.RandomSpecialRole(level);
                GameData.Shared.hero.roleBag.Add(role);
                msg += "恭喜，招募到" + StringUtil.ColorStr("稀有" + GameData.QualityTexts[role.quality], GameData.QualityColors[role.quality])
                    + "品质伙伴【" + StringUtil.ColorStr(role.name, GameData.QualityColors[role.quality]) + "】\n";
            }
            else
            {
                Role role = Singleton<DataManager>.Shared.RandomRole(quality, level);
                GameData.Shared.hero.roleBag.Add(role);
                msg += "恭喜，招募到" + StringUtil.ColorStr(GameData.QualityTexts[role.quality], GameData.QualityColors[role.quality])
                    + "品质伙伴【" + StringUtil.ColorStr(role.name, GameData.QualityColors[role.quality]) + "】\n";
            }
        });

        // After all draws the roster is sorted once, the combined message is shown on the map
        // root, and the view is redrawn so item counts and luck meters update.
        GameData.Shared.hero.roleBag.Sort();
        AlertUtil.Show(MapVC.shared.transform.root, "伙伴招募", msg).audioName = "Task";
        RefreshView();
    }
}
