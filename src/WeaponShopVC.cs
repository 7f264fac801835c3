/*
 * Runs the forge-and-smelt shop screen for armor. Nodes for items worn by team members and bag
 * roles, and for armor in the bag, are built into two lists; selecting a node records selectArmor
 * and isSelectEquip and fills the forge and smelt previews through RefreshText. The buttons spend
 * or refund Coin through the hero's Cost and bag, advance GameData.Shared.curDate by hours per
 * action, and rebuild whichever list the selection came from. Entering and leaving each add an
 * hour, and leaving saves the game.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

class WeaponShopVC :MonoBehaviour
{ 
	public CityModel city;
	Armor selectArmor;
	/// <summary>
	/// True when the selection came from the equipped list: it picks which list is rebuilt after
	/// forging and blocks smelting worn gear.
	/// </summary>
	bool isSelectEquip = true;

	void Start()
	{
		RegisterListener();
		RefreshEquip();
		RefreshBag();
		
		// Paired with the RemoveObserver in OnDestroy, so no callback stays registered to a
		// destroyed screen.
		Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.RefreshBag, RefreshBag);
		GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
		Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
		// The place name is read from the title text and matched against task destinations, with
		// any reward dialog shown under transform.root.
		string placeName = transform.Find("Title/Text").GetComponent<Text>().text;
		GameData.Shared.hero.UpdateTask(transform.root, city.item.name, placeName);
	}

	void OnDestroy()
	{
		Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.RefreshBag, RefreshBag);
		GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
		Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
		GameData.Save();
	}

	void RegisterListener()
	{
		transform.Find("ActionPanel").Find("ViewBtn").GetComponent<Button>().onClick.AddListener(()=>
		{
			if (selectArmor != null)
			{
				ProductInfoVC.Create(transform, selectArmor);
			}
		});

		transform.Find("ActionPanel").Find("ForgeBtn").GetComponent<Button>().onClick.AddListener(()=>
		{
			if (selectArmor == null)
			{
				return;
			}
			//锻造限制
			if (selectArmor.level >= GameData.Shared.hero.level)
			{
				ToastUtil.Show(transform, "锻造失败，装备等级不能超过主角等级！");
				return;
			}
			// Forging needs the armor below the hero's level, so it can reach at most the hero's
			// level; the price comes from the armor's own GetForgeCoin.
			int cost = selectArmor.GetForgeCoin();
			if (GameData.Shared.hero.Cost("Coin", cost))
			{
				selectArmor.UpgradeTo(selectArmor.level+1);
				GameData.Shared.curDate = GameData.Shared.curDate.AddHours(2);
				Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
				//更新列表
				if (isSelectEquip)
				{
					// RefreshPower is posted only for worn items; bag items are rebuilt in the bag
					// list instead.
					RefreshEquip();
					Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshPower);
				}
				else
				{
					RefreshBag();
				}
				RefreshText(selectArmor);
				ToastUtil.Show(transform, "锻造成功！");
			}
			else
			{
				AlertUtil.Show(transform, "锻造", "金钱不足！总共需要"+cost+"钻石。");
			}
		});

		//一键满级
		transform.Find("ActionPanel/QuickForgeBtn").GetComponent<Button>().onClick.AddListener(() =>
		{
			if (selectArmor == null)
			{
				return;
			}
			//锻造限制
			if (selectArmor.level >= GameData.Shared.hero.level)
			{
				ToastUtil.Show(transform, "锻造失败，装备等级不能超过主角等级！");
				return;
			}
			// Forges up to 5 levels, stopping at the hero's level. For example, armor at 8 with
			// the hero at 10 gives upLevel 2; armor at 3 with the hero at 20 gives 5.
			int upLevel = selectArmor.level + 5 > GameData.Shared.hero.level
				? GameData.Shared.hero.level - selectArmor.level
				: 5;
			// upLevel is at least 1 here because the guard above keeps the armor below the hero
			// level; time advances two hours per level.
			int cost = selectArmor.GetForgeCoin(upLevel);
			if (GameData.Shared.hero.Cost("Coin", cost))
			{
				selectArmor.UpgradeTo(selectArmor.level + upLevel);
				GameData.Shared.curDate = GameData.Shared.curDate.AddHours(upLevel*2);
				Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
				//更新列表
				if (isSelectEquip)
				{
					RefreshEquip();
					Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshPower);
				}
				else
				{
					RefreshBag();
				}
				RefreshText(selectArmor);
				ToastUtil.Show(transform, "锻造成功！");
			}
			else
			{
				AlertUtil.Show(transform, "锻造", "金钱不足！锻造"+upLevel+"级，总共需要"+cost+"钻石。");
			}
		}); 
		
		transform.Find("ActionPanel/SmeltBtn").GetComponent<Button>().onClick.AddListener(() =>
		{
			if (selectArmor == null)
			{
				return;
			}

			// Worn items must be unequipped first, since smelting acts on the bag.
			if (isSelectEquip)
			{
				ToastUtil.Show(transform, "熔炼失败，需先脱下装备再熔炼！");
				return;
			}
			// A level-1 item is destroyed after confirmation; a higher item is instead reset to
			// level 1 and kept, refunding part of its forge cost.
			if (selectArmor.level == 1)
			{
				AlertUtil.Show(transform, "熔炼装备", "熔炼将销毁当前装备，且不可恢复，确定吗？").okDelegate = () =>
				{
					GameData.Shared.curDate = GameData.Shared.curDate.AddHours(3);
					Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
					GameData.Shared.hero.bag.Remove(selectArmor);
					RefreshBag();
					RewardVC rewardVC = RewardVC.Create(transform,"熔炼装备", "熔炼成功，获得以下物品：");
					rewardVC.audioName = "Task";
					// A level-1 smelt refunds half of the item's worth in coin, rounded down by
					// integer division, plus its smelt irons when there are any.
					int price = selectArmor.CoinByWorth() * 50 / 100;
					GameData.Shared.hero.bag.Add("Coin", 1, price, (Product product) =>
					{
						rewardVC.Add(product);
					});
					var iron = selectArmor.GetSmeltIrons();
					if (iron.Num > 0)
					{
						GameData.Shared.hero.bag.Add(iron);
						rewardVC.Add(iron);
					}
					RefreshText(null);
					selectArmor = null;
					ToastUtil.Show(transform, $"熔炼成功，获得【钻石 x {price}】");
				};
			}
			else
			{
				GameData.Shared.curDate = GameData.Shared.curDate.AddHours(3);
				Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
				RewardVC rewardVC = RewardVC.Create(transform,"熔炼装备", "熔炼成功，获得以下物品：");
				rewardVC.audioName = "Task";
				// The refund is computed before UpgradeTo(1) because GetForgeCoin is called with
				// level - 1; 80% is taken with integer division, so 1234 gives 987.
				int price = selectArmor.GetForgeCoin(1, selectArmor.level-1) * 80 / 100;
				GameData.Shared.hero.bag.Add("Coin", 1, price, (Product product) =>
				{
					rewardVC.Add(product);
				});
				selectArmor.UpgradeTo(1);
				RefreshBag();
				Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTask);
				RefreshText(selectArmor);
				ToastUtil.Show(transform, $"熔炼成功，获得【钻石 x {price}】");
			}
		});
		
		transform.Find("ActionPanel").Find("QuickSmeltBtn").GetComponent<Button>().onClick.AddListener(() =>
		{
			// Bounds for the threshold slider; a max of 0 means the bag holds no level-1 armor, or
			// only ones scoring 0.
			int min = GetArmorScore(true);
			int max = GetArmorScore(false);
			if (max == 0)
			{
				AlertUtil.Show(transform, "快速熔炼", "当前没有可熔炼的1级装备！");
				return;
			}

			SaleVC.Open(transform, "快速熔炼", "熔炼所有评分低于或等于{0}的1级装备", min, max,
				(int value) =>
				{
					// The first callback previews the yield for a chosen threshold: each item's
					// half-worth is rounded down separately, so worths 3 and 5 give 1 + 2 = 3
					// coins, and iron counts are summed into the first item's iron product.
					int price = 0;
					Product iron = null;
					foreach (var product in GameData.Shared.hero.bag.items)
					{
						if (product is Armor armor)
						{
							if (armor.level == 1 && armor.score <= value)
							{ 
								price += armor.CoinByWorth() * 50 / 100;
								if (iron == null)
								{
									iron = armor.GetSmeltIrons();
								}
								else
								{
									iron.Num += armor.GetSmeltIrons().Num;
								}
							}
						} 
					}
					List<Product> pros = new List<Product>();
					var coinProduct = Singleton<DataManager>.Shared.CreateProduct("Coin", 1, price);
					pros.Add(coinProduct);
					if (iron?.Num>0)
					{
						pros.Add(iron);
					}
					return pros; 
				},
				(int value, List<Product> pros) =>
				{
					// The second callback applies the choice: it removes matching armor with
					// RemoveArmorByScore and adds the previewed products, with five hours passing.
					GameData.Shared.curDate = GameData.Shared.curDate.AddHours(5);
					Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);

					GameData.Shared.hero.bag.RemoveArmorByScore(value);
					RewardVC rewardVC = RewardVC.Create(transform, "快速熔炼装备", "熔炼成功，获得以下物品：");
					rewardVC.audioName = "Task";
					foreach (var pro in pros)
					{
						GameData.Shared.hero.bag.Add(pro);
						rewardVC.Add(pro);
					}
				});
		});
	}

	void RefreshEquip()
	{
		// Rebuilds the equipped list from scratch: null team slots are skipped, then every bag
		// role's weapon and armor follow.
		AutoListVC vc = transform.Find("Equip").Find("List").Find("Content").GetComponent<AutoListVC>();
		vc.Clear();
		
		foreach (var role in GameData.Shared.teams)
		{
			if (role != null)
			{
				if (role.weapon != null)
				{
					RefreshNode(vc.BuildNode(), role.weapon, true);
				}
				if (role.armor != null)
				{ 
					RefreshNode(vc.BuildNode(), role.armor, true);
				}
			}
		}
		foreach (Role role in GameData.Shared.hero.roleBag.roles)
		{
			if (role.weapon != null)
			{
				RefreshNode(vc.BuildNode(), role.weapon, true);
			}
			if (role.armor != null)
			{ 
				RefreshNode(vc.BuildNode(), role.armor, true);
			}
		}
	}

	/// <summary>
	/// The optional event argument lets this method double as the RefreshBag observer.
	/// </summary>
	void RefreshBag(NotifyEvent evt = null)
	{
		Bag bag = GameData.Shared.hero.bag;
		// Capacity turns red when bag.CheckSize() fails, otherwise green.
		transform.Find("Bag/Size").GetComponent<Text>().text = "背包容量：" + StringUtil.ColorStr($"{bag.items.Count}/{GameData.Shared.vip.cur.bagMax}", bag.CheckSize()?Color.green:Color.red);
		
		AutoListVC vc = transform.Find("Bag/List/Content").GetComponent<AutoListVC>();
		vc.Clear();
		
		// Only Armor entries are listed; other products stay hidden.
		foreach (Product product in bag.items)
		{
			if (product is Armor armor)
			{
				RefreshNode(vc.BuildNode(), armor, false);
			}
		}
	}

	void RefreshNode(Transform node, Armor armor, bool isEquip)
	{
		node.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[armor.quality];
		node.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + armor.icon);
		node.Find("Name").GetComponent<Text>().text = armor.name;
		node.Find("Level").GetComponent<Text>().text = $"Lv{armor.level}";
		// A count of 1 is left blank.
		node.Find("Num").GetComponent<Text>().text = armor.Num==1?"":armor.Num+"";
		node.Find("Red").gameObject.SetActive(isEquip && Singleton<RedModel>.Shared.RedArmorForge(armor));
		
		Toggle toggle = node.GetComponent<Toggle>();
		// Re-marks the current selection after a rebuild; old listeners are dropped so each node
		// only reports its own armor.
		toggle.isOn = selectArmor == armor;
		toggle.onValueChanged.RemoveAllListeners();
		toggle.onValueChanged.AddListener((bool isOn) =>
		{
			// The handler ignores isOn and records whichever item and list this node belongs to.
			selectArmor = armor;
			isSelectEquip = isEquip;
			RefreshText(armor);
		});
	}
	
	void RefreshText(Armor armor)
	{
		// The forge and smelt panels preview the next step for the given armor and are both hidden
		// when it is null.
		Transform contentTransform = transform.Find("Forge").Find("Content");
		if (armor != null)
		{
			contentTransform.gameObject.SetActive(true);
			contentTransform.Find("Level").GetComponent<Text>().text = $"等级：{armor.level} -> {armor.level+1}";

			Text attText = contentTransform.Find("Att").GetComponent<Text>();
			attText.text = "";
			if (armor.HpAdd>0)
			{
				attText.text += $"生命值：{armor.Hp} -> {armor.Hp+armor.HpAdd}\n";
			}
			if (armor.ApAdd>0)
			{
				attText.text += $"攻击力：{armor.Ap} -> {armor.Ap+armor.ApAdd}";
			}
			
			Text skillText = contentTransform.Find("Skill").GetComponent<Text>();
			skillText.text = "";
			// A skill unlocks at every tenth level: forging from 19 to 20 shows skills[2], if the
			// armor has at least three.
			if ((armor.level+1)%10 == 0)
			{
				int skillIndex = (armor.level+1) / 10;
				if (skillIndex < armor.skills.Count)
				{
					var skill = armor.skills[skillIndex];
					skillText.text = "激活技能：\n"+skill.Title()+"："+ skill.Desc();
				}
			}
			
			contentTransform.Find("Price").GetComponent<CostVC>().Init("Coin", armor.GetForgeCoin());
			contentTransform.Find("Score").GetComponent<Text>().text = $"评分：{armor.score}";

			Transform itemTransform = contentTransform.Find("Armor");
			itemTransform.GetComponent<Image>().color = GameData.QualityColors[armor.quality];
			itemTransform.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/"+armor.icon);
			itemTransform.Find("Level").GetComponent<Text>().text = $"Lv{armor.level+1}"; 
		
		}
		else
		{
			contentTransform.gameObject.SetActive(false);
		}
		
		
		Transform smeltTransform = transform.Find("Smelt/Content");
		if (armor != null)
		{
			smeltTransform.gameObject.SetActive(true);
			Transform itemTransform = smeltTransform.Find("Armor");
			// Above level 1 the smelt preview shows the item back at Lv1 with the 80% refund; at
			// level 1 it shows half the worth and the iron product with its count.
			if (armor.level > 1)
			{
				smeltTransform.Find("Price").GetComponent<CostVC>()
					.Init("Coin", armor.GetForgeCoin(1, armor.level - 1) * 80 / 100);
				itemTransform.GetComponent<Image>().color = GameData.QualityColors[armor.quality];
				itemTransform.Find("Icon").GetComponent<Image>().sprite =
					Resources.Load<Sprite>("Product/" + armor.icon);
				itemTransform.Find("Level").GetComponent<Text>().text = "Lv1";
			}
			else
			{
				smeltTransform.Find("Price").GetComponent<CostVC>().Init("Coin", armor.CoinByWorth() * 50 / 100);
				var iron = armor.GetSmeltIrons();
				itemTransform.GetComponent<Image>().color = GameData.QualityColors[iron.quality];
				itemTransform.Find("Icon").GetComponent<Image>().sprite =
					Resources.Load<Sprite>("Product/" + iron.icon);
				itemTransform.Find("Level").GetComponent<Text>().text = $"x{iron.Num}";
			}
		}
		else
		{
			smeltTransform.gameObject.SetActive(false);
		}
	}

	int GetArmorScore(bool min)
	{
		// Zero means nothing found yet, so the result is 0 when the bag has no level-1 armor;
		// scores 30, 12 and 45 give 12 for min and 45 for max.
		int value = 0;
		foreach (var product in GameData.Shared.hero.bag.items)
		{
			if (product is Armor armor)
			{
				if (armor.level == 1)
				{
					if (value == 0)
					{
						value = armor.score;
					}
					else
					{
						value = min?Mathf.Min(value, armor.score):Mathf.Max(value, armor.score);
					}
				}
			} 
		} 
		return value;
	} 
}
