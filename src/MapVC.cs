/*
 * Drives the world-map screen. On start it builds per-city models, adds a click handler to every
 * city node, paints the map, and subscribes to notification-center events so that changes to time,
 * money, map, energy, timed items and hero level update it; OnDestroy removes the same
 * subscriptions and saves. Clicking a city runs the path finder and fills the WayInfo panel with
 * the route, travel time and coin cost. Pressing Start pays and raises the car-animation flag, and
 * Update then moves the car one segment at a time along the FindPathVC path, advancing the game
 * clock, and enters the target city on arrival. Game and online state are saved on pause, quit and
 * destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapVC : MonoBehaviour
{
    /// <summary>
    /// Static access to the instance, assigned in Start, so it holds the most recently started
    /// MapVC.
    /// </summary>
    public static MapVC shared;
	/// <summary>
	/// Keyed by CityItem.id and filled once in LoadCity. RefreshView indexes it by id without a
	/// ContainsKey check, so every opened city needs an entry here.
	/// </summary>
	public Dictionary<string, CityModel> citys = new Dictionary<string, CityModel>();
	/// <summary>
	/// Coin price of one path segment: a route of N path nodes costs (N-1)*50, so 5 nodes cost 200
	/// coins.
	/// </summary>
	public const int CoinPerPoint = 50;
    /// <summary>
    /// Movement state shared by the Start button handler, which sets isMove and target, and Update,
    /// which advances it. City clicks check isMove so a new route is not drawn while the car is
    /// moving.
    /// </summary>
    CarMoveAnim carMoveAnim = new CarMoveAnim();

    void Start()
	{
        shared = this;
		// LoadCity has to run before RefreshView because RefreshView reads citys, and LoadCity may
		// reset curStayCity first.
		LoadCity();
		RegisterListener();
		RefreshTime();
		RefreshMoney();
		RefreshView();
		// RefreshTime has two observers, RefreshTime and RefreshSpecial, so OnDestroy must remove
		// both pairs.
		Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.RefreshTime, RefreshTime);
		Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.RefreshMoney, RefreshMoney);
		Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.RefreshMap, RefreshView);
		Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.RefreshEnergy, RefreshEnergy);
		Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.RefreshTime, RefreshSpecial);

        Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.ChangeMusic, ChangeMusic);
		Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.HeroUpgrade, HeroUpgrade);
        // Targeted at MainVC with false. MapVC's own ChangeMusic ignores it because the type does
        // not match its own.
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.ChangeMusic, typeof(MainVC), false);

		if (GameData.Shared.isPlayMusic)
		{
            transform.GetComponent<AudioSource>().Play();
		}

        OnlineModel.Load();
        // The alert appears only when msg is non-empty; result is not used.
        OnlineModel.Shared.CheckEnergy((result, msg) => {
            if (msg != "")
            {
                AlertUtil.Show(transform, "体力恢复", msg);
            }
        });
        OnlineModel.CheckNotice(transform);
		OnlineModel.CheckGiftAll();
		OnlineModel.CheckGift();
	}

    void OnDestroy()
    {
        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.RefreshTime, RefreshTime);
        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.RefreshMoney, RefreshMoney);
        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.RefreshMap, RefreshView);
        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.RefreshEnergy, RefreshEnergy);
        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.RefreshTime, RefreshSpecial);

        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.ChangeMusic, ChangeMusic);
        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.HeroUpgrade, HeroUpgrade);

        GameData.Save();
        OnlineModel.Save();
        // Mirrors the false posted in Start by sending true to MainVC when the map goes away.
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.ChangeMusic, typeof(MainVC), true);
	}

    /// <summary>
    /// Saving on pause and rechecking energy on resume let time spent in the background count
    /// toward energy recovery when the app returns.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            GameData.Save();
            OnlineModel.Save();
        }
        else
        {
            OnlineModel.Shared.CheckEnergy((result, msg) => {
                if (msg != "")
                {
                    AlertUtil.Show(transform, "体力恢复", msg);
                }
            });
            OnlineModel.Shared.ResetCheckSpeed();
        }
    }

	void OnApplicationQuit()
	{
        GameData.Save();
        OnlineModel.Save();
	}

	//监听
	void RegisterListener()
	{
		// Each child of Citys is named with its city id, and that name is what getCityById looks
		// up.
		Transform content = transform.Find("Map/Content/Citys");
		for (int i = 0; i < content.childCount; i++)
		{
			Transform cityNode = content.GetChild(i);
            // cityNode is declared inside the loop, so each lambda captures its own node rather
            // than the last one.
            cityNode.Find("Image").GetComponent<Button>().onClick.AddListener(()=>{
				var cityItem = Singleton<DataManager>.Shared.getCityById(cityNode.name);
				if (cityItem == null)
				{
					AlertUtil.Show(transform, "提示", "当前城市还未开放，敬请期待！");
					return;
				}
				// Clicks on opened cities do nothing while the car moves; unopened cities still
				// show their alert.
				if (!carMoveAnim.isMove)
				{
					// The start point is read at click time from the hero's current stay city.
					var curCity = Singleton<DataManager>.Shared.getCityById(GameData.Shared.hero.curStayCity);
					RefreshWayInfo(curCity, cityItem);
				}
            });
		}
	}

	/// <summary>
	/// args[0] is a Type and args[1] a bool. It acts only when the Type equals this object's
	/// runtime type: true plays the music only if the music setting is on, false always stops it.
	/// </summary>
	void ChangeMusic(NotifyEvent evt)
	{
		Type type = (Type)evt.args[0];
		bool enable = (bool)evt.args[1];

		if (this.GetType() == type)
		{
			if (enable)
			{
				if (GameData.Shared.isPlayMusic)
				{
					transform.GetComponent<AudioSource>().Play();
				}
			}
			else
			{
				transform.GetComponent<AudioSource>().Stop();
			}
		}
	}

    void Update()
    {
        // Run-time counters and energy regeneration advance every frame, whether or not the car is
        // moving.
        OnlineModel.Shared.lastRunSeconds += Time.deltaTime;
        GameData.Shared.totalRunSeconds += Time.deltaTime;
        GameData.Shared.hero.UpdateEnergy();

        if (carMoveAnim.isMove)
        {
            Transform carNode = transform.Find("Map/Content/Car");
            var pathNodes = transform.GetComponent<FindPathVC>().pathNodes;
            // movePer is the 0-to-1 fraction of the current segment. At carSpeedPer 100 it grows
            // by 2 per second, so one segment takes 0.5 s; at 200 it takes 0.25 s.
            carMoveAnim.movePer += 2 * Time.deltaTime * GameData.Shared.vip.cur.carSpeedPer / 100;
            // The car is placed between path node pathIndex and pathIndex+1.
            carNode.position = Vector3.Lerp(pathNodes[carMoveAnim.pathIndex].trans.position, pathNodes[carMoveAnim.pathIndex + 1].trans.position, carMoveAnim.movePer);
            if (carMoveAnim.movePer >= 1)
            {
                // Any overshoot past 1 is dropped, and the next segment starts from its first
                // node.
                carMoveAnim.movePer = 0;
                carMoveAnim.pathIndex++;
                // Each finished segment adds 100/carSpeedPer game hours: 1 hour at 100, 0.5 at
                // 200. This matches the time that RefreshWayInfo shows, and the float cast keeps
                // the division from being done on integers.
                GameData.Shared.curDate = GameData.Shared.curDate.AddHours((float)100 / GameData.Shared.vip.cur.carSpeedPer);
				Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
                // The last node index is Count-1, so reaching it means every segment has been
                // covered.
                if (carMoveAnim.pathIndex == pathNodes.Count - 1)
                {
                    //移动结束
                    carMoveAnim.pathIndex = 0;
                    carMoveAnim.isMove = false;
                    // Passing the target as both start and end makes the panel show zero cost with
                    // Start hidden, and the equal transforms make every waypoint visible again.
                    RefreshWayInfo(carMoveAnim.target, carMoveAnim.target);
                    transform.Find("WayInfo").gameObject.SetActive(true);
                    TryEnterCity(carMoveAnim.target);
                    // The stay city changes only after TryEnterCity has been called for the
                    // target.
                    GameData.Shared.hero.curStayCity = carMoveAnim.target.id;
                }
                else
                {
                    // Between segments the car turns to face the next one; Atan2 gives the angle
                    // from the x axis in degrees.
                    Vector3 dir = pathNodes[carMoveAnim.pathIndex + 1].trans.position - pathNodes[carMoveAnim.pathIndex].trans.position;
                    float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                    carNode.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
                }
            }
        }
    }

	/// <summary>
	/// Same city returns 0 with no path search. Otherwise it runs FindPath and prices the segments,
	/// using the same formula as RefreshWayInfo.
	/// </summary>
	public int getWayCoin(CityItem startCity, CityItem endCity)
	{
        if (startCity == endCity)
        {
            return 0;
        }
        var startCityTrans = transform.Find("Map/Content/Citys").Find(startCity.id).Find("Image");
        var endCityTrans = transform.Find("Map/Content/Citys").Find(endCity.id).Find("Image");
        FindPathVC findPath = transform.GetComponent<FindPathVC>();
        findPath.FindPath(startCityTrans, endCityTrans);
		int nodeNum = findPath.pathNodes.Count - 1;
        return nodeNum * CoinPerPoint;
	}

    /// <summary>
    /// Runs the path search between two city images, shows only the waypoints on that path, and
    /// rebuilds the WayInfo panel and its Start and Back handlers for this route.
    /// </summary>
    void RefreshWayInfo(CityItem startCity, CityItem endCity)
	{
        var startCityTrans = transform.Find("Map/Content/Citys").Find(startCity.id).Find("Image");
        var endCityTrans = transform.Find("Map/Content/Citys").Find(endCity.id).Find("Image");
		FindPathVC findPath = transform.GetComponent<FindPathVC>();
		findPath.FindPath(startCityTrans, endCityTrans);

		//隐藏路径点
		foreach (var node in findPath.wayNodes)
		{
            // A node stays visible if start equals end (nothing to hide), if it is not tagged
            // WayPoint, or if it lies on the found path.
            node.trans.gameObject.SetActive(startCityTrans == endCityTrans || node.trans.tag != "WayPoint" || findPath.pathNodes.Contains(node));
		}

        //刷新界面
        var nodeInfo = transform.Find("WayInfo");
        nodeInfo.Find("Vehicle").GetComponent<Text>().text = "坐乘：" + GameData.Shared.vip.cur.carName;
        if (startCity == endCity)
		{
            nodeInfo.Find("Title").GetComponent<Text>().text = startCity.name;
            nodeInfo.Find("Time").GetComponent<Text>().text = string.Format("时间：0小时", 0);
			nodeInfo.Find("Price").GetComponent<CostVC>().Init("Coin", 0);
			nodeInfo.Find("Action/Start").gameObject.SetActive(false);
		}
		else
		{
			//设置车的朝向
			if (findPath.pathNodes.Count >= 2)
			{
				// Before departure the car faces from the start city toward the second path node.
				Vector3 dir = findPath.pathNodes[1].trans.position - startCityTrans.transform.position;
				float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
				transform.Find("Map/Content").Find("Car").rotation = Quaternion.AngleAxis(angle, Vector3.forward);
			}

            int nodeNum = findPath.pathNodes.Count - 1;
            nodeInfo.Find("Title").GetComponent<Text>().text = startCity.name + " - " + endCity.name;
            // For example, 4 segments at carSpeedPer 80 give 4*100/80 = 5.0 hours, shown with one
            // decimal.
            nodeInfo.Find("Time").GetComponent<Text>().text = string.Format("时间：{0}小时", (nodeNum * (float)100 / GameData.Shared.vip.cur.carSpeedPer).ToString("F1"));
            int coin = nodeNum * CoinPerPoint;
			nodeInfo.Find("Price").GetComponent<CostVC>().Init("Coin", coin);

			nodeInfo.Find("Action/Start").gameObject.SetActive(true);
            // The Start button is reused, so old handlers are cleared before adding one that
            // captures this call's endCity, coin and nodeNum.
            nodeInfo.Find("Action/Start").GetComponent<Button>().onClick.RemoveAllListeners();
            nodeInfo.Find("Action/Start").GetComponent<Button>().onClick.AddListener(delegate {
				// A city stays locked while the hero's curFightCityIndex is below its index.
				if (GameData.Shared.hero.curFightCityIndex < endCity.index)
				{
                    AlertUtil.Show(transform, "提示", "当前城市还过于凶险，请通关前置城市再去拜访吧！");
					return;
				}

				// Coins are tried first. Only when Cost returns false is the energy option
				// offered.
				if (GameData.Shared.hero.Cost("Coin", coin))
				{
					carMoveAnim.isMove = true;
                    carMoveAnim.target = endCity;
					transform.Find("WayInfo").gameObject.SetActive(false);
				}
				else
				{
                    // The fallback costs 2 energy per segment, so a 4-segment trip asks for 8, and
                    // it is charged only after the alert is confirmed.
                    AlertUtil.Show(transform, "提示", string.Format("金钱不足！是否消耗{0}点体力进行移动？", nodeNum * 2)).okDelegate = delegate {
                        if (GameData.Shared.hero.Cost("Energy", nodeNum * 2))
                        {
                            carMoveAnim.isMove = true;
                            carMoveAnim.target = endCity;
                            transform.Find("WayInfo").gameObject.SetActive(false);
                        }
                        else
                        {
                            AlertUtil.Show(transform, "提示", "当前体力不足，移动失败！");
                        }
                    };
				}
                    
            });
		}

        nodeInfo.Find("Action/Back").GetComponent<Button>().onClick.RemoveAllListeners();
        // Back enters the route's start city, which after arrival is the city just reached.
        nodeInfo.Find("Action/Back").GetComponent<Button>().onClick.AddListener(() =>
        {
            TryEnterCity(startCity);
        });
	}

	/// <summary>
	/// evt is not read, and the null default lets Start call this directly.
	/// </summary>
	void RefreshTime(NotifyEvent evt = null)
	{
		//刷新日期
		transform.Find("Date").GetComponent<Text>().text = GameData.Shared.curDate.ToString("yyyy年MM月dd日 HH点");
        // Birthday and siege checks run on every time refresh, including the one posted after each
        // car segment.
        CheckBirthday();

        // 怪物围攻
        GameData.Shared.monsterSiege.Update(transform);
	}

    void CheckBirthday()
    {
        var hero = GameData.Shared.hero;
        // This fires at most once per calendar year: the month and day must match the birthday and
        // lastBirthday must be in another year. lastBirthday is set at once, so later refreshes on
        // the same day skip.
        if (GameData.Shared.curDate.Year != hero.lastBirthday.Year
            && GameData.Shared.curDate.Month == hero.birthday.Month && GameData.Shared.curDate.Day == hero.birthday.Day)
        {
            hero.lastBirthday = GameData.Shared.curDate;
            // A hero with only one team member and an empty roleBag gets no gift.
            if (GameData.Shared.GetTeamateNum() == 1 && hero.roleBag.roles.Count == 0)
            {
                NewsVC.Create(transform, null, string.Format("{0}：{1}岁生日到了，还没有队友，没有收到礼物= =！", hero.name, GameData.Shared.curDate.Year - hero.birthday.Year));
            }
            else
            {
                int power = 0;
                foreach (var item in hero.roleBag.roles)
                {
                    // Integer math: Power()/500 truncates first. For example, power 1700 gives 3,
                    // and a roll of 80 gives 3*80/100 = 2 gold. Members of the other sex roll from
                    // the higher 60–100 range, and power under 500 adds nothing.
                    power += item.Power() / 500 * (item.isMale != hero.isMale ? RandomUtil.Rand(60, 100) : RandomUtil.Rand(40, 80)) / 100;
                }
                foreach (var item in GameData.Shared.teams)
                {
                    // Null team slots and the hero are skipped, so only companions count.
                    if (item != null && item != hero)
                    {
                        power += item.Power() / 500 * (item.isMale != hero.isMale ? RandomUtil.Rand(60, 100) : RandomUtil.Rand(40, 80)) / 100;
                    }
                }

                // Zero happens when every companion has power under 500 or the truncated shares
                // round down to nothing.
                if (power == 0)
                {
                    NewsVC.Create(transform, null, string.Format("{0}：{1}岁生日到了，但队友们战力太低了，没有送礼物=。=", hero.name, GameData.Shared.curDate.Year - hero.birthday.Year));
                }
                else
                {
                    //赠送黄金
                    Product product = Singleton<DataManager>.Shared.CreateProduct("Gold", 1, power);
                    NewsVC.Create(transform, null, string.Format("{0}：{1}岁生日到了，收到队友们的礼物，获得【{2} x {3}】。^-^", hero.name, GameData.Shared.curDate.Year - hero.birthday.Year, product.name, product.Num));
                    // The gold goes into the bag after the news has shown its name and count.
                    hero.bag.Add(product);
                }
            }
        }
    }

	void RefreshMoney(NotifyEvent evt = null)
	{
		//刷新黄金
		Hero hero = GameData.Shared.hero;
		// Gold is shown raw, while Coin goes through StringUtil.FormatNum.
		transform.Find("Money").Find("Gold").GetComponent<Text>().text = string.Format("{0}", hero.Gold);
		transform.Find("Money").Find("Coin").GetComponent<Text>().text = StringUtil.FormatNum(hero.Coin);
	}

	/// <summary>
	/// Repaints the whole map from GameData: the background for the current world, city colours and
	/// labels, the car and target markers, and the monster siege markers.
	/// </summary>
	void RefreshView(NotifyEvent evt = null)
    {
	    Transform mapNode = transform.Find("Map/Content");

		//刷新背景图
		mapNode.GetComponent<RawImage>().texture = Resources.Load<Texture>("Map/" + GameData.Shared.hero.curStayWorld);

        //当前挑战城市标记
        Transform targetNode = mapNode.Find("Target");
        //主角角色
		Transform carNode = mapNode.Find("Car");

        //城市节点
        Transform cityCtner = mapNode.Find("Citys");

        //刷新城市显示
        var fightCityItem = Singleton<DataManager>.Shared.getCityByIndex(GameData.Shared.hero.curFightCityIndex);
        for (int i = 0; i < cityCtner.childCount; i++) {
            Transform cityNode = cityCtner.GetChild(i);
            CityItem cityItem = Singleton<DataManager>.Shared.getCityById(cityNode.name);
            Transform imageNode = cityNode.Find("Image");
            if (cityItem == null)
            {
                //该城市还未开放
                imageNode.GetComponent<Image>().color = Color.gray;
                cityNode.Find("Limit").GetComponent<Text>().text = "";
            }
            else
            {
                cityNode.Find("Name").GetComponent<Text>().text = cityItem.name;
                string text = "战力" + StringUtil.FormatNum(cityItem.battles[0].power);
                // Assumes 3 stars per battle. For example, 5 stars over 4 battles gives 500/4 =
                // 125, then /3 = 41%, with integer division at each step.
                int adventureStars = citys[cityItem.id].adventure.starNum() * 100 / cityItem.battles.Count / 3;
                // && binds tighter than ||. The percentage shows when it is strictly between 0 and
                // 100, or at 100 while the reward is unclaimed.
                if (adventureStars > 0 && adventureStars < 100 || (adventureStars == 100 && !citys[cityItem.id].adventure.hadRewarded))
                {
                    text += string.Format("({0}%)", adventureStars);
                }
                cityNode.Find("Limit").GetComponent<Text>().text = text;

                if (GameData.Shared.hero.curFightCityIndex < cityItem.index)
                {
                    imageNode.GetComponent<Image>().color = Color.gray;
                }
                else
                {
                    imageNode.GetComponent<Image>().color = ColorUtil.ColorRGB(17, 241, 10, 255);

                    //刷新主角角色所在城市
                    if (GameData.Shared.hero.curStayCity == cityItem.id)
                    {
    	                // The car is moved to its stay city only when that city is unlocked,
    	                // because this is inside the unlocked branch.
    	                carNode.position = imageNode.position;
                    }

                    //最新围城信息
                    if (fightCityItem.id == cityItem.id)
                    {
                        // The marker sits 90 units above the city node, the same offset used for
                        // monster markers.
                        targetNode.localPosition = new Vector2(cityNode.localPosition.x, cityNode.localPosition.y + 90);
                    }
                }
            }
        }

		// 怪物围城
		Transform monsterCtner = mapNode.Find("Monsters");
		var autoListVC = monsterCtner.GetComponent<AutoListVC>();
		var siegeModel = GameData.Shared.monsterSiege;
		foreach (var item in siegeModel.curItems)
		{
			// Markers are named by role id, so Find locates an existing one and each siege gets
			// only one marker.
			var node = monsterCtner.Find(item.role.id);
			if (!item.isFinish)
			{
				if (node == null)
				{
					node = autoListVC.BuildNode();
					node.name = item.role.id;
					var cityItem = Singleton<DataManager>.Shared.getCityByIndex(item.cityIndex);
					Transform cityNode = mapNode.Find("Citys").Find(cityItem.id);
					node.localPosition = new Vector2(cityNode.localPosition.x, cityNode.localPosition.y + 90);
					TransformUtil.ImageCenterCrop(node, "Role/" + item.role.image);
				}
			}
			else
			{
				if (node != null)
				{
					// A finished marker is destroyed only if its item is still in curItems when
					// this runs.
					Destroy(node.gameObject);
				}
			}
		}
    }

    void LoadCity()
	{
		// CityModel.Load runs for every entry, but when ids repeat only the first model is kept.
		foreach (CityItem cityItem in Singleton<DataManager>.Shared.mapData.list)
		{
			CityModel cityModel = CityModel.Load(cityItem);
			if (!citys.ContainsKey(cityItem.id))
			{
				citys.Add(cityItem.id, cityModel);
			}
		}

        //角色所在城市
        var heroCityItem = Singleton<DataManager>.Shared.getCityById(GameData.Shared.hero.curStayCity);
        // An unknown or unset stay city falls back to index 0, and that choice is written back to
        // the hero.
        if (heroCityItem == null)
        {
            heroCityItem = Singleton<DataManager>.Shared.getCityByIndex(0);
            GameData.Shared.hero.curStayCity = heroCityItem.id;
        }
        Transform mapNode = transform.Find("Map/Content");
        Transform heroCityCtner = mapNode.Find("Citys").Find(heroCityItem.id);
        if (heroCityCtner != null)
        {
            // Moving the content by the negative of the city's local position puts the hero's city
            // at the viewport origin.
            mapNode.localPosition = new Vector2(-heroCityCtner.localPosition.x, -heroCityCtner.localPosition.y);
            Debug.Log(string.Format("{0} 位置 地图{1} 城市{2}", heroCityItem.name, mapNode.localPosition, heroCityCtner.localPosition));
            RefreshWayInfo(heroCityItem, heroCityItem);
            // Passing true lets TryEnterCity open the city directly when the hero was inside it at
            // load time.
            TryEnterCity(heroCityItem, true);
        }
    }

    /// <summary>
    /// With an active siege on the city, it opens the city panel at once only on load with
    /// hero.isInCity; otherwise MonsterVC is shown and the panel opens only through its
    /// tollDelegate. Without a siege the panel opens directly.
    /// </summary>
    void TryEnterCity(CityItem cityItem, bool isLoad = false)
    {
		var monster = GameData.Shared.monsterSiege.GetNowMonster(cityItem.index);
		// 怪物围城
		if (monster != null)
		{
			// 加载时被阻塞，直接弹出界面
            if (isLoad && GameData.Shared.hero.isInCity)
			{
				var cityVC = TransformUtil.BuildPrefab(transform.root, "Prefab/CityPanel", true).GetComponent<CityVC>();
				cityVC.Init(cityItem);
			}
			else
			{
				var monsterVC = MonsterVC.Create(transform, monster);
				monsterVC.tollDelegate = () =>
				{
					var cityVC = TransformUtil.BuildPrefab(transform.root, "Prefab/CityPanel", true).GetComponent<CityVC>();
					cityVC.Init(cityItem);
				};
			}
		}
		else
		{
			var cityVC = TransformUtil.BuildPrefab(transform.root, "Prefab/CityPanel", true).GetComponent<CityVC>();
			cityVC.Init(cityItem);
		}
	}

    void RefreshEnergy(NotifyEvent evt = null)
    {
        // args[0] must be an int, and evt cannot be null despite the default, because args is read
        // unconditionally.
        int delta = (int)evt.args[0];
        // Gains of 0 or 1 point produce no toast.
        if (delta > 1)
        {
            ToastUtil.Show(transform, string.Format("体力恢复{0}点", delta));
        }
    }

    //刷新限时道具失效
	void RefreshSpecial(NotifyEvent evt = null)
	{
        // An expired timed item is cleared on the first time refresh at or after specialEndDate,
        // and RefreshSpecial is then posted.
        if (GameData.Shared.hero.special != null && GameData.Shared.curDate >= GameData.Shared.hero.specialEndDate)
		{
            GameData.Shared.hero.special = null;
			Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshSpecial);
		}
	}

    //主角升级
	void HeroUpgrade(NotifyEvent evt)
	{
        var hero = GameData.Shared.hero;

		// hero.level is read here, so the notification must be posted after the level has changed.
		var rewardVC = RewardVC.Create(this.transform.root, "升级奖励", "恭喜主角升级至" + StringUtil.ColorStr(string.Format("{0}级", hero.level), Color.green) + "，获得以下奖励：");
		rewardVC.audioName = "Task";

		Product product = Singleton<DataManager>.Shared.CreateProduct("LongJing", 1, 1);
		// The bag receives product.Clone() and the dialog the product itself.
		GameData.Shared.hero.bag.Add(product.Clone());
		rewardVC.Add(product);
	}

    /// <summary>
    /// Car state for one trip. movePer is the fraction of the current segment and pathIndex the
    /// segment's start node; both return to 0 on arrival.
    /// </summary>
    class CarMoveAnim
    {
        public float movePer;
        public int pathIndex;
        public bool isMove;
        public CityItem target;
    }
}
