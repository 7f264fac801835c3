/*
 * Computes the boolean flags the UI shows as red dots, reading shared state from GameData.Shared
 * and the hero's bag without changing anything. Small predicates test one item, role or model, and
 * the button-level ones OR them together. RedRoleBag combines RedTeam with RedRole for each team
 * slot, RedCocBtn combines sale, level-reward and VIP checks, and RedTaskBtn combines accepted
 * tasks, the city board and wanted quests. Screens reach it through Singleton<RedModel>.Shared and
 * pass in the city or time a check needs.
 */
using System;

public class RedModel : Singleton<RedModel>
{
    /**装备*/
    public bool RedRoleBag()
    {
        if (RedTeam() == true)
        {
            return true;
        }
        foreach (var item in GameData.Shared.teams)
        {
            if (RedRole(item) == true)
            {
                return true;
            }
        }
        return false;
    }
    public bool RedTeam()
    {
        // Lights when fewer teammates are set than the team allows, e.g. 2 of a maximum 4.
        if (GameData.Shared.GetTeamMaxNum() > GameData.Shared.GetTeamateNum())
        {
            return true;
        }
        return false;
    }
    public bool RedRole(Role role)
    {
        if (role == null)
        {
            return false;
        }
        // An empty weapon or armor slot is enough to light the role without scanning the bag.
        if ((role.weapon == null) || (role.armor == null))
        {
            return true;
        }
        // Each bag armor is compared only against the slot of its own kind. With a weapon score of
        // 40, a bag weapon scoring 55 lights the role, while a bag armor scoring 55 is checked
        // against the armor slot instead.
        foreach (var product in GameData.Shared.hero.bag.items)
        {
            if (product is Armor)
            {
                Armor bagArmor = (Armor)product;
                if ((role.weapon != null) &&
                    (bagArmor.isWeapon == true) &&
                    (bagArmor.score > role.weapon.score))
                {
                    return true;
                }
                if ((role.armor != null) &&
                    (bagArmor.isWeapon == false) &&
                    (bagArmor.score > role.armor.score))
                {
                    return true;
                }
            }
        }
        return false;
    }
    public bool RedArmor(Armor curArmor)
    {
        // A null piece means an empty slot, which counts as something to fill.
        if (curArmor == null)
        {
            return true;
        }
        foreach (var product in GameData.Shared.hero.bag.items)
        {
            if (product is Armor)
            {
                Armor bagArmor = (Armor)product;
                if ((curArmor.isWeapon == bagArmor.isWeapon) &&
                    (bagArmor.score > curArmor.score))
                {
                    return true;
                }
            }
        }
        return false;
    }
    public bool RedArmor(Product oldPro, Product newPro)
    {
        // Both products must be Armor of the same kind, and the new one must score strictly
        // higher; equal scores give false.
        if ((oldPro != null) && (newPro != null) && (oldPro is Armor) && (newPro is Armor))
        {
            Armor oldArmor = (Armor)oldPro;
            Armor newArmor = (Armor)newPro;
            if ((oldArmor.isWeapon == newArmor.isWeapon) && (newArmor.score > oldArmor.score))
            {
                return true;
            }
        }
        return false;
    }
    /**礼包*/
    public bool RedGift(Product product)
    {
        return product != null && product is Gift;
    }
    public bool RedBag()
    {
        foreach (var product in GameData.Shared.hero.bag.items)
        {
            if (product is Gift)
            {
                return true;
            }
        }
        return false;
    }
    /**武器强化*/
    public bool RedArmorForge(Armor armor)
    {
        // True while the piece's level is below the hero's, e.g. level 3 against hero level 5;
        // null gives false.
        return armor != null && armor.level < GameData.Shared.hero.level;
    }
    public bool RedWeaponShop()
    {
        // Covers equipment on the active team and on roles kept in the role bag, stopping at the
        // first piece that can be raised.
        foreach (var role in GameData.Shared.teams)
        {
            if (role != null)
            {
                if (RedArmorForge(role.weapon) == true)
                {
                    return true;
                }
                if (RedArmorForge(role.armor) == true)
                {
                    return true;
                }
            }
        }
        foreach (var role in GameData.Shared.hero.roleBag.roles)
        {
            if (role != null)
            {
                if (RedArmorForge(role.weapon) == true)
                {
                    return true;
                }
                if (RedArmorForge(role.armor) == true)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /**看电视*/
    public bool RedTVBtn()
    {
        return DateTime.Now >= GameData.Shared.tv.nextWatchTime;
    }
    /**商城*/
    public bool RedCocBtn(CityModel city)
    {
        return RedCocSale(city) || RedCocRewardLevel() || RedCocReward();
    }
    public bool RedCocSale(CityModel city)
    {
        foreach (var product in city.coc.sale.products)
        {
            if (product is Gift)
            {
                Gift gift = (Gift)product;
                if ((gift.Num > 0))
                {
                    return true;
                }
            }
        }
        return false;
    }
    public bool RedCocRewardLevel()
    {
        return GameData.Shared.rewardLevel.CanReward();
    }
    public bool RedCocReward()
    {
        return GameData.Shared.vip.CanReward();
    }
    public bool RedCocGift(Product pro)
    {
        if (pro is Gift)
        {
            Gift gift = (Gift)pro;
            if ((gift.Num > 0))
            {
                return true;
            }
        }
        return false;
    }
    /**酒馆*/
    public bool RedTavernBtn()
    {
        return RedTavernRecruit();
    }
    public bool RedTavernRecruit()
    {
        // Both items are looked up at level 1; having either one in the bag is enough.
        return GameData.Shared.hero.bag.GetNum("LongJing", 1) > 0 || GameData.Shared.hero.bag.GetNum("GuiHuaJiu", 1) > 0;
    }
    /**任务*/
    public bool RedTaskBtn(CityModel city)
    {
        return RedTaskAccepted(city) || RedTaskUnaccepted(city) || RedWanted(DateTime.Now);
    }
    public bool RedTaskAccepted(CityModel city)
    {
        Hero hero = GameData.Shared.hero;
        bool isComplete = false;
        // A task is complete when the bag holds at least Num of every listed product. A task
        // needing 3 of one item and 2 of another, with 3 and 1 in the bag, breaks at the second
        // item and leaves index at 1, short of 2.
        foreach (var task in hero.tasks)
        {
            // Tasks without products are skipped, so they never light the badge.
            if (task.products.Count <= 0)
            {
                continue;
            }
            int index = 0;
            foreach (var product in task.products)
            {
                if (hero.bag.GetNum(product.id, product.level) < product.Num)
                {
                    break;
                }
                index++;
            }
            if (index == task.products.Count)
            {
                isComplete = true;
                break;
            }
        }
        return isComplete;
    }
    public bool RedTaskUnaccepted(CityModel city)
    {
        return city.board.tasks.Count > 0;
    }
    /**悬赏*/
    public bool RedWanted(DateTime nowTime)
    {
        WantedModel wantedModel = GameData.Shared.wantedModel;
        foreach (var item in wantedModel.questItems)
        {
            // needRed lights the badge only while there is at least one quest item, because the
            // check runs inside the loop; an empty list returns false.
            if (wantedModel.needRed == true || (item.isAccept == true && nowTime >= item.finishTime))
            {
                return true;
            }
        }
        return false;
    }
}
