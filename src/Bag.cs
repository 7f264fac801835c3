using System;
using System.Collections.Generic;
using UnityEngine;

public class Bag
{
    public delegate void AddDelegate(Product product);
    public delegate void RemoveDelegate(bool isAllRemove);

    public List<Product> items = new List<Product>();

    public bool CheckSize(Product product = null)
    {
        int bagMax = GameData.Shared.vip.cur.bagMax;
        if (product == null)
        {
            return items.Count < bagMax;
        }
        if (product is Cost)
        {
            return true;
        }
        if (product.canStack)
        {
            foreach (Product item in items)
            {
                if (item.isSameAndCost(product))
                {
                    return true;
                }
            }
            return items.Count < bagMax;
        }
        return items.Count < bagMax;
    }

    public void Add(string id, int level, int num, AddDelegate addDelegate = null)
    {
        Product product = Singleton<DataManager>.Shared.CreateProduct(id, level, num);
        Add(product);
        if (addDelegate != null)
        {
            addDelegate(product);
        }
    }

    public void Add(Product product)
    {
        Hero hero = GameData.Shared.hero;
        if (product is Cost)
        {
            if (product.attId == "Gold")
            {
                hero.Gold += product.attValue * product.Num;
            }
            else if (product.attId == "Coin")
            {
                hero.Coin += product.attValue * product.Num;
            }
            else if (product.attId == "Energy")
            {
                hero.Energy += product.attValue * product.Num;
            }
            else if (product.attId == "Exp")
            {
                GameData.Shared.FetchTeamExp(product.attValue * product.Num);
            }
            else if (product.attId == "Vip")
            {
                GameData.Shared.FetchVipExp(product.attValue * product.Num);
            }

            VipModel vip = GameData.Shared.vip;
            if (product.id == "MonthCard")
            {
                vip.monthCard = new VipCard();
                vip.monthCard.expireTime = DateTime.Now.AddDays(30);

                OnlineModel.GetServerTimeAsync((DateTime time) =>
                {
                    vip.monthCard.expireTime = time.AddDays(30);
                });
            }
            else if (product.id == "ForeverCard")
            {
                vip.foreverCard = new VipCard();
            }
        }
        else if (product.canStack)
        {
            bool hasFind = false;
            foreach (Product item in items)
            {
                if (item.isSameAndCost(product))
                {
                    hasFind = true;
                    item.Num += product.Num;
                    break;
                }
            }
            if (!hasFind)
            {
                items.Add(product);
            }
        }
        else
        {
            items.Add(product);
        }
        Sort();
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshBag);
    }

    public bool Remove(Product product, int num = 1, bool getOut = false, RemoveDelegate removeDelegate = null)
    {
        bool result = false;
        bool hasFind = items.Contains(product);
        for (int i = items.Count - 1; i >= 0; i--)
        {
            Product item = items[i];
            if ((hasFind && item == product) || (!hasFind && item.id == product.id && item.level == product.level))
            {
                if (item.Num > num)
                {
                    item.Num -= num;
                    num = 0;
                    result = true;
                    break;
                }
                num -= item.Num;
                if (!getOut)
                {
                    item.Num = 0;
                }
                items.RemoveAt(i);
                if (removeDelegate != null)
                {
                    removeDelegate(true);
                }
                result = true;
                if (num == 0)
                {
                    break;
                }
            }
        }
        Sort();
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshBag);
        return result;
    }

    public void RemoveArmorByScore(int minScore)
    {
        for (int i = items.Count - 1; i >= 0; i--)
        {
            Product product = items[i];
            if (product is Armor)
            {
                Armor armor = (Armor)product;
                if (armor.level == 1 && armor.score <= minScore)
                {
                    items.Remove(armor);
                }
            }
        }
        Sort();
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshBag);
    }

    private void Sort()
    {
        items.Sort(delegate (Product left, Product right) {
            int order = 0;
            order = right.type.CompareTo(left.type);
            if (order == 0)
            {
                if (right is Armor)
                {
                    order = ((Armor)right).score.CompareTo(((Armor)left).score);
                    if (order == 0)
                    {
                        order = right.level.CompareTo(left.level);
                    }
                }
                else if (right is Food)
                {
                    order = right.quality.CompareTo(left.quality);
                    if (order == 0)
                    {
                        order = right.costId.CompareTo(left.costId);
                        if (order == 0)
                        {
                            order = right.CostNum.CompareTo(left.CostNum);
                        }
                    }
                }
            }
            if (order == 0)
            {
                order = right.name.CompareTo(left.name);
            }
            return order;
        });
    }

    public int GetNum(string id, int level = 1)
    {
        int total = 0;
        foreach (Product item in items)
        {
            if (item.id == id && item.level == level)
            {
                total += item.Num;
            }
        }
        return total;
    }

    public bool Use(Transform trans, Product product, Role role = null)
    {
        bool used = false;
        int useNum = 1;
        if (!items.Contains(product))
        {
            used = false;
            AlertUtil.Show(trans.root, "物品使用", "物品已全部使用！");
        }
        else if (product is Food)
        {
            Food food = (Food)product;
            switch (food.attId)
            {
                case "Energy":
                    GameData.Shared.hero.Energy += food.attValue;
                    used = true;
                    break;
                case "Exp":
                    if (!(role == null))
                    {
                        if (!(role is Hero))
                        {
                            if (role.level >= GameData.Shared.hero.level)
                            {
                                AlertUtil.Show(trans.root, "物品使用", "角色等级已赶上主角，不能再通过食物获取经验了！");
                            }
                            else
                            {
                                useNum = (int)Math.Ceiling((float)(role.GetExpMax() - role.Exp) / (float)food.attValue);
                                if (useNum > product.Num)
                                {
                                    useNum = product.Num;
                                }
                                role.FetchExp(food.attValue * useNum, delegate (bool isUpgrade, bool result, string msg) {
                                    if (result)
                                    {
                                        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshPower);
                                        used = true;
                                    }
                                    if (msg != "")
                                    {
                                        AlertUtil.Show(trans.root, "物品使用", msg);
                                    }
                                });
                            }
                        }
                        else
                        {
                            AlertUtil.Show(trans.root, "物品使用", "主角不能通过食物直接获取经验！");
                        }
                    }
                    else
                    {
                        AlertUtil.Show(trans.root, "物品使用", "角色不能为空！");
                    }
                    break;
                case "XiuWei":
                    if (!(role == null))
                    {
                        if (role.RealmExp < role.GetRealmExpMax())
                        {
                            used = true;
                            role.RealmExp += food.attValue;
                        }
                        else
                        {
                            used = false;
                            AlertUtil.Show(trans.root, "物品使用", "当前角色修为已达到瓶颈，请到【训练所】中突破到新境界！");
                        }
                    }
                    else
                    {
                        used = false;
                        AlertUtil.Show(trans.root, "物品使用", "角色不能为空！");
                    }
                    break;
                case "Recruit":
                    Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.GotoPlace, "Tavern", "Recruit2Tab");
                    break;
                case "Log":
                    TransformUtil.BuildPrefab(trans.root, "Prefab/LogPanel");
                    break;
                case "Debug":
                    GameData.isDebug = !GameData.isDebug;
                    break;
            }
        }
        else if (product is Special)
        {
            Hero hero = GameData.Shared.hero;
            hero.special = (Special)product;
            hero.specialEndDate = GameData.Shared.curDate.AddHours(hero.special.hours);
            AlertUtil.Show(trans.root, "物品使用", "使用成功！获得『" + StringUtil.ColorStr(product.name, Color.green) + "』效果。");
            Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshSpecial);
            used = true;
        }
        else if (product is Gift)
        {
            Gift gift = (Gift)product;
            RewardVC rewardVC = RewardVC.Create(trans.root, "物品使用", "打开礼包后，获得以下物品：");
            foreach (Product giftProduct in gift.products)
            {
                GameData.Shared.hero.bag.Add(giftProduct);
                rewardVC.Add(giftProduct);
            }
            used = true;
        }
        if (used)
        {
            Remove(product, useNum, false, delegate (bool isAllRemove) {
                if (isAllRemove && product.UseForRole())
                {
                    AlertUtil.Show(trans.root, "物品使用", "物品已全部使用！");
                }
            });
            Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshBag);
        }
        return used;
    }
}
