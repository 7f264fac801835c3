/*
 * Runs the city screen: it fills the HUD, wires the place and menu buttons, plays a city music
 * track and keeps the view in step with game state through NotificationCenter events. Init must
 * set the city before Start runs, since Start and every refresh read it. Start registers nine
 * observers and OnDestroy removes the same nine, so the two lists must change together. Game time
 * moves forward one hour on entry, one hour on leaving by button and 24 hours on a world switch.
 * While the city's animHour has hours left, Update turns real seconds into in-game hours and
 * energy. The city is saved on destroy, on pause and on quit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class CityVC : MonoBehaviour
{
    /// <summary>
    /// Comes from MapVC.shared.citys through Init; every method in this class reads it.
    /// </summary>
    public CityModel city;

    void Start()
    {
        RegisterListener();
        RefreshView();
        NotificationCenter.Shared.AddObserver(NotifyType.SwitchWorld, SwitchWorld);
        NotificationCenter.Shared.AddObserver(NotifyType.RefreshCity, RefreshView);
        NotificationCenter.Shared.AddObserver(NotifyType.RefreshTime, RefreshTime);
        NotificationCenter.Shared.AddObserver(NotifyType.RefreshPower, RefreshPower);
        NotificationCenter.Shared.AddObserver(NotifyType.RefreshMoney, RefreshMoney);
        NotificationCenter.Shared.AddObserver(NotifyType.RefreshEnergy, RefreshEnergy);
        NotificationCenter.Shared.AddObserver(NotifyType.RefreshSpecial, RefreshSpecial);
        NotificationCenter.Shared.AddObserver(NotifyType.ChangeMusic, ChangeMusic);
        NotificationCenter.Shared.AddObserver(NotifyType.GotoPlace, GotoPlace);
        GameData.Shared.hero.isInCity = true;
        // The false argument reaches MapVC's ChangeMusic handler and stops the map track;
        // OnDestroy posts true to start it again.
        NotificationCenter.Shared.PostNotification(NotifyType.ChangeMusic, typeof(MapVC), false);
        // Picks one of the numbered city tracks; a roll of 3, for example, gives "Audio/City03".
        var cityAudioPath = string.Format("Audio/City0{0}", RandomUtil.Rand(1, 7));
        Debug.Log("AudioPath " + cityAudioPath);
        transform.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>(cityAudioPath);
        if (GameData.Shared.isPlayMusic)
        {
            transform.GetComponent<AudioSource>().Play();
        }
        // The clip is always assigned, but it only plays when music is enabled in GameData.
        NewsVC.Create(transform, city, "");
        //增加时间
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        // Posted after the hour is added so every listener redraws with the new date.
        NotificationCenter.Shared.PostNotification(NotifyType.RefreshTime);
        OnlineModel.UploadGameData(city);
    }

    void OnDestroy()
    {
        NotificationCenter.Shared.RemoveObserver(NotifyType.SwitchWorld, SwitchWorld);
        NotificationCenter.Shared.RemoveObserver(NotifyType.RefreshCity, RefreshView);
        NotificationCenter.Shared.RemoveObserver(NotifyType.RefreshTime, RefreshTime);
        NotificationCenter.Shared.RemoveObserver(NotifyType.RefreshPower, RefreshPower);
        NotificationCenter.Shared.RemoveObserver(NotifyType.RefreshMoney, RefreshMoney);
        NotificationCenter.Shared.RemoveObserver(NotifyType.RefreshEnergy, RefreshEnergy);
        NotificationCenter.Shared.RemoveObserver(NotifyType.RefreshSpecial, RefreshSpecial);
        NotificationCenter.Shared.RemoveObserver(NotifyType.ChangeMusic, ChangeMusic);
        NotificationCenter.Shared.RemoveObserver(NotifyType.GotoPlace, GotoPlace);
        // Brings the map music back and refreshes the map, because the map is shown again once
        // this screen goes away.
        NotificationCenter.Shared.PostNotification(NotifyType.ChangeMusic, typeof(MapVC), true);
        NotificationCenter.Shared.PostNotification(NotifyType.RefreshMap);
        AssetUtil.Release();
        // Saves before the upload so the local copy matches what is sent.
        city.Save();
        OnlineModel.UploadGameData(city);
    }

    void OnApplicationPause(bool pause)
    {
        // Only saves when the app goes to the background, not when it comes back.
        if (pause)
        {
            city.Save();
        }
    }

    void OnApplicationQuit()
    {
        city.Save();
    }

    void SwitchWorld(NotifyEvent evt)
    {
        GameData.Shared.hero.isInCity = false;
        //离开城市，推动一天
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(24);
        NotificationCenter.Shared.PostNotification(NotifyType.RefreshTime);
        Destroy(gameObject);
    }

    public void Init(CityItem cityItem)
    {
        // Looks the city up by the item's id; Start depends on this having run first.
        city = MapVC.shared.citys[cityItem.id];
    }

    void Update()
    {
        //update energy
        var hero = GameData.Shared.hero;
        var cdTrans = transform.Find("Energy").Find("CD");
        var cd = cdTrans.GetComponent<Image>();
        // The cooldown ring is hidden while energy is at the VIP cap and shown with its fill while
        // energy is below it.
        if (hero.Energy >= GameData.Shared.vip.cur.energyMax)
        {
            if (cd.gameObject.activeSelf)
            {
                cdTrans.gameObject.SetActive(false);
            }
        }
        else
        {
            if (cd.gameObject.activeSelf == false)
            {
                cd.gameObject.SetActive(true);
            }
            // The fill follows hero.energyTime measured against a 60-unit regen period.
            cd.fillAmount = hero.energyTime / 60;
        }

        //update anim
        if (city.animHour.hours > 0)
        {
            // Real seconds add up in curTime; each time they reach totalTime, one in-game hour
            // passes.
            city.animHour.curTime += Time.deltaTime;
            if (city.animHour.curTime >= city.animHour.totalTime)
            {
                // The overshoot is kept rather than reset to zero, so no time is lost. With
                // totalTime 1 and curTime 1.3, the next hour starts at 0.3. At most one hour
                // passes per frame.
                city.animHour.curTime -= city.animHour.totalTime;
                GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
                hero.Energy += city.animHour.energyPerHour;
                city.animHour.hours--;
                // The rest message is shown once, on the hour that brings the count to zero, and
                // only if desc is not empty.
                if (city.animHour.hours == 0 && city.animHour.desc != "")
                {
                    AlertUtil.Show(transform, "休息提示", city.animHour.desc);
                }
                NotificationCenter.Shared.PostNotification(NotifyType.RefreshTime);
            }
        }
    }


    /** 循环注册上下文 */
    void RegisterListener()
    {

        // Clear runs first so rebuilding cannot leave stale place nodes behind.
        AutoListVC list = transform.Find("Places").GetComponent<AutoListVC>();
        list.Clear();
        var places = city.item.places.Split(',');

        for (int i = 0; i < places.Length; i++)
        {

            var place = places[i];
            var item = list.BuildNode();
            // The node is named with the raw place id. GotoPlace(NotifyEvent) finds it by
            // "Places/" + id, and RefreshTime finds its red dot the same way.
            item.name = place;
            var text = CityModel.PlaceNameById(place, city.item);
            item.Find("Name").GetComponent<Text>().text = text;

            // place is declared inside the loop body, so each closure keeps its own id.
            item.GetComponent<Button>().onClick.AddListener(delegate () {
                GotoPlace(place, "");
            });
        }

        transform.Find("Adventure").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            var adventure = TransformUtil.BuildPrefab(transform, "Prefab/AdventurePanel").GetComponent<AdventureVC>();
            adventure.city = city;
        });

        transform.Find("LeaveCity").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            // Leaving is blocked while a monster is besieging this city; the same leave steps then
            // run only through the MonsterVC toll callback.
            var monster = GameData.Shared.monsterSiege.GetNowMonster(city.item.index);

            if (monster == null)
            {
                GameData.Shared.hero.isInCity = false;
                GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
                NotificationCenter.Shared.PostNotification(NotifyType.RefreshTime);
                Destroy(gameObject);
            }
            else
            {
                var monsterVc = MonsterVC.Create(transform, monster);
                monsterVc.tollDelegate = delegate ()
                {
                    GameData.Shared.hero.isInCity = false;
                    GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
                    NotificationCenter.Shared.PostNotification(NotifyType.RefreshTime);
                    Destroy(gameObject);
                };
            }
        });

        transform.Find("YiJie").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            TransformUtil.BuildPrefab(transform, "Prefab/YiJiePanel");
        });

        

        transform.Find("RolebagBtn").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            TransformUtil.BuildPrefab(transform, "Prefab/RoleBagPanel");
        });

        transform.Find("ArmorbagBtn").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            var bag = TransformUtil.BuildPrefab(transform, "Prefab/BagPanel").GetComponent<BagVC>();
            bag.Init(BagFilterVC.Filter.None);
        });



        transform.Find("SetBtn").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            TransformUtil.BuildPrefab(transform, "Prefab/SetPanel");
        });

        transform.Find("TaskBtn").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            var vc = TransformUtil.BuildPrefab(transform, "Prefab/PhonePanel").GetComponent<PhoneVC>();
            vc.city = city;
        });

        transform.Find("Hero/Vip").GetComponent<Button>().onClick.AddListener(delegate () {
            var vipVC = TransformUtil.BuildPrefab(transform.root, "Prefab/VipPanel").GetComponent<VipVC>();
        });

        transform.Find("Money/Gold/Add").GetComponent<Button>().onClick.AddListener(delegate () {
            var vipVC = TransformUtil.BuildPrefab(transform.root, "Prefab/VipPanel").GetComponent<VipVC>();
        });
    }

    /// <summary>
    /// Handles GotoPlace events. args[0] is the place id and args[1] the tab id. A place with no
    /// node under Places in this city brings up an error alert.
    /// </summary>
    void GotoPlace(NotifyEvent evt = null)
    {
        var placeId = (string)evt.args[0];
        var tabId = (string)evt.args[1];

        if (placeId != null && transform.Find("Places/" + placeId) != null)
        {
            GotoPlace(placeId, tabId);
        } else
        {
            AlertUtil.Show(transform, "去往地点", "错误，当前城市无法找到该地点【" + placeId + "】");
        }
    }


    void GotoPlace(string placeId, string tabId)
    {
        // Only Tavern receives the tab id. An unknown id falls through to default and opens
        // nothing.
        switch (placeId)
        {
            case "Tavern":
                var tavern = TransformUtil.BuildPrefab(transform, "Prefab/TavernPanel").GetComponent<TavernVC>();
                tavern.city = city;
                tavern.tabId = tabId;
                break;
            case "WeaponShop":
                var weaponShop = TransformUtil.BuildPrefab(transform, "Prefab/WeaponShopPanel").GetComponent<WeaponShopVC>();
                weaponShop.city = city;
                break;
            case "Recast":
                var recast = TransformUtil.BuildPrefab(transform, "Prefab/RecastPanel").GetComponent<RecastVC>();
                recast.city = city;
                break;
            case "Training":
                var training = TransformUtil.BuildPrefab(transform, "Prefab/TrainingPanel").GetComponent<TrainingVC>();
                training.city = city;
                break;
            case "Coc":
                var coc = TransformUtil.BuildPrefab(transform, "Prefab/CocPanel").GetComponent<CocVC>();
                coc.city = city;
                break;
            case "Tower":
                var tower = TransformUtil.BuildPrefab(transform, "Prefab/TowerPanel").GetComponent<TowerVC>();
                tower.city = city;
                break;
            case "Arena":
                var arena = TransformUtil.BuildPrefab(transform, "Prefab/ArenaPanel").GetComponent<ArenaVC>();
                arena.city = city;
                break;
            case "TV":
                var tv = TransformUtil.BuildPrefab(transform, "Prefab/TVPanel").GetComponent<TVVC>();
                tv.city = city;
                break;
            case "Babel":
                var babel = TransformUtil.BuildPrefab(transform, "Prefab/BabelPanel").GetComponent<BabelVC>();
                babel.city = city;
                break;
            default:
                break;
        }
    }

    void RefreshView(NotifyEvent evt = null)
    {
        // Runs every partial refresh first, then the static parts: city name, the YiJie button and
        // the background.
        RefreshTime();
        RefreshPower();
        RefreshMoney();
        RefreshEnergy();
        RefreshSpecial();
        //界面
        transform.Find("CityName").GetComponent<Text>().text = city.item.name;
        // YiJie is shown only when the hero has unlocked it and the city's sPlaces lists it. A
        // null sPlaces counts as not listed.
        transform.Find("YiJie").gameObject.SetActive(
            GameData.Shared.hero.isOpenYiJie() &&
            (city.item.sPlaces?.Contains("YiJie") ?? false)
        );
        transform.Find("Bg").GetComponent<RawImage>().texture = Resources.Load<Texture>("Map/" + city.item.id);
        Debug.Log("Refresh city bg");
    }

    void RefreshTime(NotifyEvent evt = null)
    {
        //界面
        var dateText = transform.Find("Date");
        dateText.GetComponent<Text>().text = GameData.Shared.curDate.ToString("yyyy年MM月dd日 HH点");
        // The city model is refreshed on every time change, before the sky and the red dots read
        // from it.
        city.Refresh();
        var skyImage = transform.Find("Sky").GetComponent<Image>();
        // While resting, the sky overlay darkens by hour: clear from 7 to 17, alpha 64 at 6 and
        // 18, alpha 128 otherwise. With raycastTarget on, the overlay catches clicks aimed at the
        // UI behind it.
        if (city.animHour.hours > 0)
        {
            var curHour = GameData.Shared.curDate.Hour;
            if (curHour == 6 || curHour == 18)
            {
                skyImage.color = ColorUtil.ColorRGB(0, 0, 0, 64);
            } else if (curHour >= 7 && curHour <= 17)
            {
                skyImage.color = ColorUtil.ColorRGB(0, 0, 0, 0);
            } else
            {
                skyImage.color = ColorUtil.ColorRGB(0, 0, 0, 128);
            }
            skyImage.raycastTarget = true;
        } else
        {
            skyImage.color = ColorUtil.ColorRGB(0, 0, 0, 0);
            skyImage.raycastTarget = false;
        }

        RefreshSpecial(evt);
        transform.Find("RolebagBtn/Red").gameObject.SetActive(RedModel.Shared.RedRoleBag());
        transform.Find("ArmorbagBtn/Red").gameObject.SetActive(RedModel.Shared.RedBag());
        transform.Find("TaskBtn/Red").gameObject.SetActive(RedModel.Shared.RedTaskBtn(city));

        // Found with ?. because not every city has each place node.
        transform.Find("Places/WeaponShop/Red")?.gameObject.SetActive(RedModel.Shared.RedWeaponShop());
        transform.Find("Places/TV/Red")?.gameObject.SetActive(RedModel.Shared.RedTVBtn());
        transform.Find("Places/Coc/Red")?.gameObject.SetActive(RedModel.Shared.RedCocBtn(city));
        transform.Find("Places/Tavern/Red")?.gameObject.SetActive(RedModel.Shared.RedTavernBtn());
    }

    void RefreshPower(NotifyEvent evt = null)
    {
        var hero = GameData.Shared.hero;
        transform.Find("Hero/Name").GetComponent<Text>().text = string.Format("{0} Lv.{1}", hero.name, hero.level);
        transform.Find("Hero/Power").GetComponent<Text>().text = string.Format("队伍战斗力：{0}", GameData.Shared.GetTeamPower());
        transform.Find("Hero/Vip").GetComponent<Text>().text = string.Format("VIP{0}", GameData.Shared.vip.level);

        // Below GameData.LevelLimit the bar shows experience progress; at the limit it shows a
        // full-level label.
        if (hero.level < GameData.LevelLimit)
        {
            transform.Find("Exp").GetComponent<ExpVC>().Refresh("经验", hero.Exp, hero.GetExpMax());
        } else
        {
            transform.Find("Exp").GetComponent<ExpVC>().Limit("已满级");
        }
        
    }

    void RefreshMoney(NotifyEvent evt = null)
    {
        var hero = GameData.Shared.hero;
        transform.Find("Money").Find("Gold").GetComponent<Text>().text = string.Format("{0}", hero.Gold);
        // Gold is shown as a plain number, while Coin goes through StringUtil.FormatNum.
        transform.Find("Money").Find("Coin").GetComponent<Text>().text = StringUtil.FormatNum(hero.Coin);
    }

    void RefreshEnergy(NotifyEvent evt = null)
    {
        var hero = GameData.Shared.hero;
        transform.Find("Energy").GetComponent<ExpVC>().Refresh("体力", hero.Energy, GameData.Shared.vip.cur.energyMax);
    }

    void RefreshSpecial(NotifyEvent evt = null)
    {
        var hero = GameData.Shared.hero;
        var spNode = transform.Find("Special");
        if (hero.special != null)
        {
            spNode.gameObject.SetActive(true);
            // The panel colour is indexed by the special item's quality in GameData.QualityColors.
            spNode.GetComponent<Image>().color = GameData.QualityColors[hero.special.quality];
            spNode.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + hero.special.icon);
            // Remaining time is specialEndDate minus the current game date, given as TotalHours.
            spNode.Find("Time").GetComponent<Text>().text = string.Format ("{0}小时", (hero.specialEndDate - GameData.Shared.curDate).TotalHours);
            // Old listeners are removed first so repeated refreshes don't stack click handlers.
            spNode.GetComponent<Button>().onClick.RemoveAllListeners();
            spNode.GetComponent<Button>().onClick.AddListener(() =>
            {
                ProductInfoVC.Create(transform, hero.special);
            });
        } else
        {
            spNode.gameObject.SetActive(false);
        }
    }

    void ChangeMusic(NotifyEvent evt)
    {
        var type = (Type)evt.args[0];
        var value = (bool)evt.args[1];
        // Each screen receives every ChangeMusic post; only the one whose type matches args[0]
        // reacts. true resumes its track if music is enabled, and false stops it.
        if (GetType() == type)
        {
            if (value)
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
}
