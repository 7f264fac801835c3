/*
 * Holds the game's configuration records, the saved player state and the per-city shop, adventure,
 * tower and tower-climb state. Configuration classes such as CityItem, VipItem and CityBabel are
 * plain data that the models read but never change. GameData.Shared is the one live save;
 * CityModel.Load reads a city file and Init re-attaches the CityItem, then passes the CityModel to
 * each sub-model so they can read city.item and GameData.Shared. Both saves use
 * TypeNameHandling.All, so subclasses come back as their own types. Refreshes are gated by in-game
 * dates or times compared against GameData.Shared.curDate or a caller-supplied time.
 */
using Newtonsoft.Json;

public class ProductItem
{
    public string type;
    public string id;
    public int quality;
    public string icon;
    public string name,desc;
    public string costId;
    public int costNum;
    public int vipLimit;
    public string attId;
    public int attValue;
    public string skillId;
    public int skillLevel;
    public string skillPos;
    public int hours;
    public bool isWeapon;
    public int hp, ap;
    public ProductSkillItem[] skills;
    public bool isRandom;
}
public class ProductSkillItem
{
    public string id;
    public int level;
}

public class WorldData
{
    public System.Collections.Generic.List<WorldItem> list;
}

public class WorldItem
{
    public string id,name,color;
    public int limit;
}

public class MapData
{
    public System.Collections.Generic.List<CityItem> list;
}
/// <summary>
/// Static city configuration: products is the weighted item string rolled by Tavern.Sale,
/// battles.Count sizes Adventure.stars, maxArmorScore sets the Coc armor gift range, and a null
/// babel means the city has no tower climb.
/// </summary>
public class CityItem
{
    public string id;
    public int index;
    public string name;
    public int limit;
    public string places;
    public System.Collections.Generic.List<string> sPlaces;
    public string products;
    public int maxArmorScore;
    public System.Collections.Generic.List<CityBattle> battles;
    public string armors;
    public System.Collections.Generic.List<LevelBattleDrop> specialDrops;
    public CityBabel babel;
}
public class CityBattle {
    public int index;
    public string name;
    public string desc;
    public int power;
    public int energy;
    public System.Collections.Generic.List<LevelBattleDrop> drops;
    public System.Collections.Generic.List<LevelBattleRole> roles;
}
/// <summary>
/// Read by Babel.AddLayer: layer N needs startPower + N * stepPower, and reaching maxLayer marks
/// the climb as cleared.
/// </summary>
public class CityBabel
{
    public string name;
    public string desc;
    public int maxLayer;
    public int startPower;
    public int stepPower;
    public int reward;
}

public class LevelBattleDrop
{
    public string id;
    public int level;
    public float per;
    public int score;
    public Armor armor;
}

/// <summary>
/// In Babel.AddLayer, pos is the slot index in the enemy array, and scores plus role.Realm of a
/// city's last battle's first role shape generated enemies.
/// </summary>
public class LevelBattleRole
{
    public string id;
    public string levels;
    public int pos;
    public string scores;
    public Role role;
}

public class SkillData
{
    public SkillItem[] list;
}
public class SkillItem
{
    public string id;
    public string name;
    public string desc;
    public string group;
    public int type;
    public bool canRecast = true;
}

public class NameData
{
    public string Surname;
    public string Male, Female,ArmorFront;
}

public class NewsData
{
    public NewsItem[] list;
}
public class NewsItem
{
    public string id;
    public string msg;
    public int city;
    public NewsType type;
}
public class VipData
{
    public VipItem[] list;
    public VipDesc desc;
}
public class VipDesc
{
    public string cleanTimes,fightSpeed,car,roleBag,energyMax,wantedMax,bag,role,coc;
}
/// <summary>
/// rewardRole is matched in GameData.FetchVipExp against "3", "4", "5" and "5s"; any other value
/// gives no role.
/// </summary>
public class VipItem
{
    public int expMax;
    public string desc;
    public int cleanTimesMax, wantedMax, fightSpeedMax;
    public string carName;
    public int carSpeedPer;
    public float cocDiscount;
    public int roleMax;
    public int bagMax;
    public int energyMax;
    public string rewardRole;
}
public class RelateData
{
    public RelateType[] types;
    public RelateItem[] list;
}
public class RelateType
{
    public string id;
    public string name;
    public string changeId, changeName;
    public string color;
    public bool isOpen = true;
}
public class RelateItem
{
    public string type;
    public string id, name, skill;
    public int[] levels;
    public bool canActive = true;
}

public class WantedData
{
    public string[] rewards;
    public WantedQuality[] qualitys;
    public WantedItem[] list;
}
public class WantedItem
{
    public string title, desc;
    public string[] relates;
}
public class WantedQuality
{
    public string per;
    public int expMax;
}

/// <summary>
/// OptIn means only [JsonProperty] members reach the save file, so hero is not written directly and
/// Load finds it again among teams.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class GameData
{
    public static GameData Shared;
    // 0一般 1出众 2优秀 3精良 4史诗 5传说 6神
    public const int Quality_Common = 0, Quality_NotBad = 1, Quality_Good = 2,
    Quality_Better = 3, Quality_Best = 4, Quality_Legend = 5, Quality_God = 6;
    /// <summary>
    /// Indexed by quality, from Quality_Common (0) to Quality_God (6), in parallel with
    /// QualityTexts; a quality outside 0..6 would index past the end.
    /// </summary>
    public static UnityEngine.Color[] QualityColors = {
UnityEngine.Color.white,ColorUtil.ColorRGB(234, 215, 176),ColorUtil.ColorRGB(31, 204, 43),ColorUtil.ColorRGB(81, 184, 238),ColorUtil.ColorRGB(214, 89, 228),ColorUtil.ColorRGB(247, 125, 10),ColorUtil.ColorRGB(246, 5, 4)
    };
    public static string[] QualityTexts = { "一般", "出众", "优秀", "精良", "史诗", "传说", "神" };
    public static int[] QualityLimit = { 15, 22, 32, 50, 70, 100, 999 };

    public static string[] RealmTexts = {"无","筑基","开光","融合","心动","金丹","元婴","出窍","分神", "合体", "洞虚", "大乘", "渡劫"};

    /// <summary>
    /// Of these, only GOLD2COIN is read in this file: Coc gifts that cost over 1000 coins are
    /// divided by it to get a gold price.
    /// </summary>
    public const int HP2AP = 3, BaseHpToHpAdd = 2, GOLD2COIN = 100, RMB2GOLD = 10, EXP2POWER = 5, COIN2POWER=12;
    /// <summary>
    /// Hero level thresholds for team slots, read by GetTeamMaxNum; the first entry also gates the
    /// Common-quality recruit weights.
    /// </summary>
    public static int[] RecruitLimit = { 3, 7, 12, 18, 25 };
    public static int[] TrialLimit = { 30, 999 };
    public static int LevelLimit = 80;
    public static string[] ArenaGradeNames = {"英勇黄铜Ⅴ","英勇黄铜Ⅳ", "英勇黄铜Ⅲ", "英勇黄铜Ⅱ", "英勇黄铜Ⅰ",
        "不屈白银Ⅴ","不屈白银Ⅳ", "不屈白银Ⅲ", "不屈白银Ⅱ", "不屈白银Ⅰ",
        "荣耀黄金Ⅴ","荣耀黄金Ⅳ", "荣耀黄金Ⅲ", "荣耀黄金Ⅱ", "荣耀黄金Ⅰ",
        "华贵铂金Ⅴ","华贵铂金Ⅳ", "华贵铂金Ⅲ", "华贵铂金Ⅱ", "华贵铂金Ⅰ",
        "璀璨钻石Ⅴ","璀璨钻石Ⅳ", "璀璨钻石Ⅲ", "璀璨钻石Ⅱ", "璀璨钻石Ⅰ",
        "超凡大师Ⅴ","超凡大师Ⅳ", "超凡大师Ⅲ", "超凡大师Ⅱ", "超凡大师Ⅰ",
        "傲世宗师Ⅴ","傲世宗师Ⅳ", "傲世宗师Ⅲ", "傲世宗师Ⅱ", "傲世宗师Ⅰ",
        "最强王者Ⅴ","最强王者Ⅳ", "最强王者Ⅲ", "最强王者Ⅱ", "最强王者Ⅰ", "神" };

    /// <summary>
    /// Starting value of curDate for a new save; later dates are compared against curDate, not the
    /// device clock.
    /// </summary>
    public static System.DateTime BeginDate = new System.DateTime(2025, 1, 1, 7, 0, 0);
    [JsonProperty]
    public System.DateTime curDate = BeginDate;
    [JsonProperty]
    public Role[] teams = new Role[TeamMax];
    public Hero hero;
    public const int TeamMax = 6;
    [JsonProperty]
    public float totalRunSeconds;
    [JsonProperty]
    public string lastAppraiseVersion;
    [JsonIgnore]
    public static bool isDebug = false;

    [JsonIgnore]
    public static string DeviceId;
    [JsonIgnore]
    public static string DeviceType;
    [JsonIgnore]
    public string serverId = "Default";
    [JsonProperty]
    public bool isPlayMusic = true, isPlaySound = true;
    [JsonProperty]
    public MonsterModel monsterSiege = new MonsterModel();
    [JsonProperty]
    public WantedModel wantedModel = new WantedModel();
    [JsonProperty]
    public VipModel vip = new VipModel();
    [JsonProperty]
    public System.Collections.Generic.HashSet<string> gotGifts = new System.Collections.Generic.HashSet<string>();
    [JsonProperty]
    public TVModel tv = new TVModel();
    /// <summary>
    /// Two independent counters with separate levels and experience; neither is read elsewhere in
    /// this file.
    /// </summary>
    [JsonProperty]
    public RecruitLuck lowLuck = new RecruitLuck();
    [JsonProperty]
    public RecruitLuck highLuck = new RecruitLuck();
    [JsonProperty]
    public CocRewardLevelModel rewardLevel = new CocRewardLevelModel();

    // functions
    public void AddTeamate(Role role)
    {
        for (int i = 0; i < teams.Length; i++)
        {
            if (teams[i] == null)
            {
                teams[i] = role;
                return;
            }
        }
    }

    public int GetTeamateNum()
    {
        int count = 0;
        foreach (var role in teams)
        {
            if (role != null)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns the index of the first threshold the hero level is below, plus one. For example,
    /// level 5 is below 7 at index 1, so 2 slots; level 25 or higher passes every threshold and
    /// gets TeamMax (6).
    /// </summary>
    public int GetTeamMaxNum()
    {
        int max = TeamMax;
        for (int i = 0; i < RecruitLimit.Length; i++)
        {
            if (hero.level < RecruitLimit[i])
            {
                return i + 1;
            }
        }
        return max;
    }

    public int GetTeamPower()
    {
        int power = 0;
        foreach (Role role in teams)
        {
            if (role != null)
            {
                power += role.Power();
            }
        }
        return power;
    }

    /// <summary>
    /// Static twin of GetTeamPower for any role array; null entries are skipped, so a sparse enemy
    /// array like Babel.enemys works.
    /// </summary>
    public static int GetRolesPower(Role[] roles)
    {
        int power = 0;
        foreach (Role role in roles)
        {
            if (role != null)
            {
                power += role.Power();
            }
        }
        return power;
    }

    /// <summary>
    /// Empty slots are ignored, so a team with no roles returns true.
    /// </summary>
    public bool isTeamatesReachLevel(int level)
    {
        foreach (Role role in teams)
        {
            if (role != null && role.level < level)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Each occupied slot gets exp / GetTeamMaxNum() in integer division. For example, 100 exp with
    /// 3 slots allowed gives 33 to each role. The callback ORs level-ups and appends messages, and
    /// the alert after the loop shows only what those callbacks delivered.
    /// </summary>
    public void FetchTeamExp(int exp)
    {
        bool isUpgrade = false;
        string msg = "";
        int teamNum = GetTeamMaxNum();
        foreach (Role role in teams)
        {
            if (role != null)
            {
                role.FetchExp(exp / teamNum, (roleUpgraded, result, roleMsg) => {
                    isUpgrade |= roleUpgraded;
                    msg += roleMsg;
                });
            }
        }
        // Posted even when no role levelled up, so power displays always refresh.
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshPower);
        if (msg != "")
        {
            AlertUtil.Show(MapVC.shared.transform.root, isUpgrade ? "恭喜升级" : "提示", msg);
        }
    }


    /// <summary>
    /// Compares the VIP level before and after vip.FetchExp and shows one alert per level gained.
    /// For example, going from 2 to 4 alerts for VIP3 and then VIP4. Each level's rewardRole may
    /// add a random role to hero.roleBag and its quality line to the alert. vip.items is indexed
    /// directly by level.
    /// </summary>
    public void FetchVipExp(int exp)
    {
        int vipLevelOld = vip.level;
        vip.FetchExp(exp);
        if(vip.level > vipLevelOld)
        {
            for(int i = vipLevelOld + 1; i <= vip.level; i++)
            {
                var item = vip.items[i];
                string msg = string.Format("恭喜VIP等级升至【VIP{0}】，可享受【VIP{1}】特权！\n",i,i);
                if(vip.items[i].rewardRole != null)
                {
                    Role role = null;
                    switch (vip.items[i].rewardRole)
                    {
                        case "3":
                            role = Singleton<DataManager>.Shared.RandomRole(3, 1);
                            break;
                        case "4":
                            role = Singleton<DataManager>.Shared.RandomRole(4, 1);
                            break;
                        case "5":
                            role = Singleton<DataManager>.Shared.RandomRole(5, 1);
                            break;
                        case "5s":
                            role = Singleton<DataManager>.Shared.RandomSpecialRole(1);
                            break;
                        default:
                            break;
                    }
                    if(role != null)
                    {
                        hero.roleBag.Add(role);
                        // Quality text and colour are both looked up by role.quality in the
                        // parallel arrays.
                        msg += "获得" + StringUtil.ColorStr(QualityTexts[role.quality], QualityColors[role.quality]) 
                                + "品质伙伴【" + StringUtil.ColorStr(role.name, QualityColors[role.quality])
                                + "】，请在【角色】中查看！\n"; 
                    }
                }
                var alert = AlertUtil.Show(MapVC.shared.transform.root, "VIP升级", msg);
				alert.audioName = "Task";
                Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshPower);
            }
            
        }
    }

    /// <summary>
    /// TypeNameHandling.All writes each object's concrete type, which is what lets Load turn the
    /// hero's entry in teams back into a Hero. The file path and the key argument both come from
    /// hero.id; Substring(8) throws if the id is shorter than 8 characters.
    /// </summary>
    public static void Save()
    {
        string txt = JsonConvert.SerializeObject(Shared, Formatting.Indented, new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All
        });
        // SerializeObject yields the text "null" when Shared is null, so that case is logged
        // instead of written.
        if (txt != null && txt != "null")
        {
            UnityEngine.Debug.Log("GameData save success!");
            Singleton<FileUtil>.Shared.SaveText("/Save/" + Shared.hero.id + "/GameData.json", txt, true, Shared.hero.id.Substring(8), (result, msg)=>{
                if(!result)
                {
                    AlertUtil.Show(MainVC.shared.transform, "保存游戏", msg);
                }
            });
        }
        else
        {
            UnityEngine.Debug.Log(string.Format("GameData save fail!{0} {1}", txt, txt != null));
        }
    }

    /// <summary>
    /// Returns null for null or empty input, or when deserialization throws; the exception message
    /// goes to LogVC. After a successful read, hero is set to the first Hero found in teams. Null
    /// slots fail the `is` test, and if no Hero is present, hero stays null.
    /// </summary>
    public static GameData Load(string json)
    {
        GameData gameData = null;
        try
        {
            if (json != null && json != "")
            {
                gameData = JsonConvert.DeserializeObject<GameData>(json,
                new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All
                });

                foreach (Role role in gameData.teams)
                {
                    if (role is Hero)
                    {
                        gameData.hero = (Hero)role;
                        break;
                    }
                }
            }

        }
        catch (System.Exception e)
        {
            LogVC.Log(e.Message);
        }
        return gameData;
    }
}

/// <summary>
/// Each setter draws a new random key and stores value XOR key, while the getter XORs back; the raw
/// fields therefore change on every write but always decode to the last value set. Only the
/// properties are serialized, so loading goes through the setters and re-keys. With the initial
/// keys of 0, Exp decodes to 0 and Level to 1.
/// </summary>
public class RecruitLuck
{
    private int exp = 0, expKey = 0, levelKey = 0, level = 1;

    [JsonProperty]
    public int Exp
    {
        set { expKey = RandomUtil.Rand(0, int.MaxValue);exp = value ^ expKey; }
        get { return exp ^ expKey; }
    }

    [JsonProperty]
    public int Level
    {
        set { levelKey = RandomUtil.Rand(0, int.MaxValue); level = value ^ levelKey; }
        get { return level ^ levelKey; }
    }

    /// <summary>
    /// Adds one point; once Exp passes GetExpMax, Level rises and Exp restarts at 1, returning
    /// true. From a fresh Level 1 (max 10), the 11th call levels up.
    /// </summary>
    public bool FetchOneExp()
    {
        Exp++;
        if (Exp > GetExpMax())
        {
            Level++;
            Exp = 1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Level 1 needs 10, level 2 needs 15, each level 5 more.
    /// </summary>
    public int GetExpMax()
    {
        return Level * 5 + 5;
    }


}

/// <summary>
/// Per-city save with its own file; item is configuration and is not serialized, so Init must run
/// after every load. animHour is not saved either.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class CityModel
{
    public CityItem item;
    [JsonProperty]
    public Tavern tavern = new Tavern();
    [JsonProperty]
    public Coc coc = new Coc();
    [JsonProperty]
    public CityBoard board = new CityBoard();
    [JsonProperty]
    public Adventure adventure = new Adventure();
    [JsonProperty]
    public Tower tower = new Tower();
    [JsonProperty]
    public Babel babel = new Babel();
    public class AnimHour
    {
        public float curTime;
        public int hours;
        public float totalTime = 0.1f;
        public int energyPerHour = 1;
        public string desc = "";
    }
    public AnimHour animHour = new AnimHour();

    /// <summary>
    /// Babel is the only place whose name comes from configuration; a null item or babel falls back
    /// to the default text through the null-conditional chain.
    /// </summary>
    public static string PlaceNameById(string placeId, CityItem item=null)
    {
        switch (placeId)
        {
            case "Tavern": return "酒店";
            case "WeaponShop": return "武器店";
            case "Market": return "超市";
            case "Training": return "训练所";
            case "Coc": return "异界商会";
            case "Tower": return "天师塔";
            case "Recast": return "重铸所";
            case "Arena": return "竞技所";
            case "TV": return "电视台";
            case "Babel": return item?.babel?.name ?? "未知塔";
            default: return "未知地点";
        }
    }

    /// <summary>
    /// item must be set first because sub-model Inits read city.item; for example, Adventure sizes
    /// stars from item.battles and Babel checks item.babel.
    /// </summary>
    public void Init(CityItem item)
    {
        this.item = item;
        tavern.Init(this);
        coc.Init(this);
        adventure.Init(this);
        tower.Init(this);
        babel.Init(this);
        board.Init(this);
    }

    /// <summary>
    /// Only the tavern sale and the board are refreshed here; Tavern.Refresh leaves recruit alone.
    /// </summary>
    public void Refresh(bool checkDate = true)
    {
        tavern.Refresh(checkDate);
        board.Refresh(checkDate);
    }

    public void Save()
    {
        string txt = JsonConvert.SerializeObject(this, Formatting.Indented, new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All
        });
        UnityEngine.Debug.Log("Save city " + txt);

        // Saved as /Save/<hero id>/<city id>.json with the same hero-id-derived key as
        // GameData.Save, so it needs GameData.Shared.hero to be set.
        Singleton<FileUtil>.Shared.SaveText("/Save/" + GameData.Shared.hero.id + "/" + item.id + ".json", txt, true, GameData.Shared.hero.id.Substring(8), (result, msg) =>
        {
            if (!result)
            {
                AlertUtil.Show(MainVC.shared.transform, "保存城市", msg);
            }
        });

    }

    /// <summary>
    /// A missing, empty or null-deserializing file yields a fresh CityModel, and both paths go
    /// through Init so item and back-references are always set.
    /// </summary>
    public static CityModel Load(CityItem item)
    {
        CityModel model = null;

        string txt = Singleton<FileUtil>.Shared.LoadText("/Save/" + GameData.Shared.hero.id + "/" + item.id + ".json", true, GameData.Shared.hero.id.Substring(8));
        if (txt != null && txt != "")
        {
            model = JsonConvert.DeserializeObject<CityModel>(txt,
            new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All
            });
        }

        if (model == null)
        {
            model = new CityModel();
        }

        model.Init(item);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
        return model;
    }
}

public class Tavern
{
    private CityModel city;

    public void Init(CityModel city)
    {
        this.city = city;
        recruit.Init(city);
        sale.Init(city);
    }

    public void Refresh(bool checkDate)
    {
        sale.Refresh(checkDate);
    }

    /// <summary>
    /// Holds four rolled roles until curDate reaches refreshDate; it is refreshed only through its
    /// own Refresh call.
    /// </summary>
    public class Recruit
    {
        private CityModel city;
        public System.Collections.Generic.List<Role> roles = new System.Collections.Generic.List<Role>();
        public System.DateTime refreshDate;
        public string costId = "Gold";
        public int costNum = 50;
        private const int RefreshDay = 5;
        private const int RandomNum = 4;

        public void Init(CityModel city)
        {
            this.city = city;
        }

        /// <summary>
        /// With checkDate false the roll always happens. The weight string is "quality,weight"
        /// pairs keyed off the hero's quality; a Good hero gets "2,50,3,25,4,10", weighting Good,
        /// Better and Best 50:25:10. An unlisted quality leaves the string empty.
        /// </summary>
        public void Refresh(bool checkDate = false)
        {
            if (checkDate && GameData.Shared.curDate < refreshDate)
            {
                return;
            }
            roles.Clear();
            string weightStr = "";
            switch (GameData.Shared.hero.quality)
            {
                case GameData.Quality_Common:
                    if (GameData.Shared.hero.level <= GameData.RecruitLimit[0])
                    {
                        weightStr = GameData.Quality_Common + ",100";
                    }
                    else
                    {
                        weightStr = GameData.Quality_Common + ",50," + GameData.Quality_NotBad + ",25," + GameData.Quality_Good + ",10";
                    }
                    
                    break;
                case GameData.Quality_NotBad:
                    weightStr = GameData.Quality_NotBad + ",50," + GameData.Quality_Good + ",25," + GameData.Quality_Better + ",10";
                    break;
                case GameData.Quality_Good:
                    weightStr = GameData.Quality_Good + ",50," + GameData.Quality_Better + ",25," + GameData.Quality_Best + ",10";
                    break;
                case GameData.Quality_Better:
                    weightStr = GameData.Quality_Better + ",50," + GameData.Quality_Best + ",25," + GameData.Quality_Legend + ",10";
                    break;
                case GameData.Quality_Best:
                    weightStr = GameData.Quality_Best + ",50," + GameData.Quality_Legend + ",25," + GameData.Quality_God + ",10";
                    break;
                case GameData.Quality_Legend:
                    weightStr = GameData.Quality_Legend + ",50,"+ GameData.Quality_God + ",25";
                    break;
                case GameData.Quality_God:
                    weightStr = GameData.Quality_God + ",50";
                    break;
            }

            RandomUtil.RandItems(weightStr, RandomNum, RandomNum, 1, 1, false, (id, num) => {
                int quality = System.Convert.ToInt32(id);
                // The lower bound is hero level − 4, clamped to 1 for levels up to 4; at level 10
                // this calls Rand(6, 11).
                int level = RandomUtil.Rand(GameData.Shared.hero.level <= 4 ? 1 : GameData.Shared.hero.level - 4, GameData.Shared.hero.level + 1);
                var role = Singleton<DataManager>.Shared.RandomRole(quality, level);
                roles.Add(role);
            });
            // Advanced even on a forced refresh, so any reroll pushes the next one back five days.
            refreshDate = GameData.Shared.curDate.AddDays(RefreshDay);
        }
    }

    public class Sale
    {
        private CityModel city;
        public System.Collections.Generic.List<Product> products = new System.Collections.Generic.List<Product>();
        public System.DateTime refreshDate;
        private const int RefreshDay = 5;

        public void Init(CityModel city)
        {
            this.city = city;
        }

        public void Refresh(bool checkDate = false)
        {
            if (checkDate && GameData.Shared.curDate < refreshDate )
            {
                return;
            }
            products.Clear();

            // Draws products from the city's configured weight string and creates each one at
            // level 1 with the rolled count.
            RandomUtil.RandItems(city.item.products, 3, 5, 8, 16, true,(id,num)=>{
                products.Add(Singleton<DataManager>.Shared.CreateProduct(id, 1, num));
            });

            // A forced refresh (checkDate false) rerolls stock but keeps the old due date.
            if (checkDate)
            {
                refreshDate = GameData.Shared.curDate.AddDays(RefreshDay);
            }
        }
    }

    public Recruit recruit = new Recruit();
    public Sale sale = new Sale();
}

public class Coc
{

    CityModel city;

    public void Init(CityModel city)
    {
        this.city = city;
        sale.Init(city);
    }

    public class Sale
    {
        CityModel city;
        public System.Collections.Generic.List<Product> products = new System.Collections.Generic.List<Product>();
        public System.DateTime refreshTime;
        public string costId = "Gold";
        public int costNum = 100;
        public void Init(CityModel city)
        {
            this.city = city;
        }
        /// <summary>
        /// When updateTime is true, the next refresh is due four hours after nowTime. Stock is
        /// rebuilt from three sources: the fixed weighted item list, two armor gift packs and the
        /// drops from won tower layers.
        /// </summary>
        public void Refresh(bool updateTime, System.DateTime nowTime)
        {
            if (updateTime)
            {
                refreshTime = nowTime.AddHours(4);
            }
            
            products.Clear();
            
            RandomUtil.RandItems("Coin5000,40,Coin10000,30,Coin50000,20,DaHuanDan,30,XiSuiDan,20,ArenaTicket,15,Transfer,10", 4, 4, 3, 5, true, (id, num) => {
                var product = Singleton<DataManager>.Shared.CreateProduct(id, 1, num);
                products.Add(product);
            });
            for(int i = 0; i < 2; i++)
            {
                // The armor score is drawn between maxArmorScore − 30 and maxArmorScore, but the
                // gift's name, description, quality and price all use the range bounds, so every
                // pack is priced at the top score.
                int score = RandomUtil.Rand(city.item.maxArmorScore - 30, city.item.maxArmorScore);
                Armor armor = Singleton<DataManager>.Shared.RandomArmor(RandomUtil.Rand(0, 2)==1, score, 1);
                var gift = new Gift();
                gift.name = string.Format("{0}装备礼包", city.item.maxArmorScore - 30);
                gift.desc = "包裹内装有一件" + StringUtil.ColorStr(string.Format("评分{0}~{1}", city.item.maxArmorScore - 30, city.item.maxArmorScore), UnityEngine.Color.green) + "的装备";
                gift.quality = Armor.QualityByScore(city.item.maxArmorScore);
                gift.icon = "Reward";
                gift.costId = "Coin";
                gift.CostNum = Armor.CoinByScore(city.item.maxArmorScore);
                // Prices above 1000 coins switch to gold by integer division; for example, 2550
                // coins becomes 25 gold.
                if(gift.CostNum > 1000)
                {
                    gift.costId = "Gold";
                    gift.CostNum = gift.CostNum / GameData.GOLD2COIN;
                }
                gift.products.Add(armor);
                products.Add(gift);
            }
            
            // The layer's own Armor objects are added, not copies, so setting Num to 1 also
            // changes what the layer holds. A layer needs both a weapon and an armor drop to
            // contribute.
            foreach(var layer in city.tower.layers)
            {
                if(layer.hadWin && layer.lastWeapon != null && layer.lastArmor != null)
                {
                    layer.lastWeapon.Num = 1;
                    products.Add(layer.lastWeapon);
                    layer.lastArmor.Num = 1;
                    products.Add(layer.lastArmor);
                }
            }
        }
    }
    public Sale sale = new Sale();
}


/// <summary>
/// One StarItem per configured battle: value is the star count, which is compared against 3, and
/// cleanTimes is reset daily.
/// </summary>
public class Adventure
{

    public class StarItem
    {
        public int value;
        public int cleanTimes;
    };
    CityModel city;
    public StarItem[] stars;
    public bool hadRewarded;
    public System.DateTime refreshTime;

    /// <summary>
    /// stars is allocated only when absent, so a loaded save keeps its entries; its length is fixed
    /// at battles.Count when first created.
    /// </summary>
    public void Init(CityModel city)
    {
        this.city = city;
        if (stars == null)
        {
            stars = new StarItem[city.item.battles.Count];
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i] = new StarItem();
            }
        }
    }

    /// <summary>
    /// Next refresh is 05:00 on the day after nowTime; both 02:00 and 23:00 on day D give 05:00 on
    /// D+1. Only cleanTimes is reset, and star values persist.
    /// </summary>
    public void Refresh(System.DateTime nowTime)
    {
        var newTime = nowTime.AddDays(1);
        refreshTime = new System.DateTime(newTime.Year, newTime.Month, newTime.Day, 5, 0, 0);
        foreach (var item in stars)
        {
            item.cleanTimes = 0;
        }
    }

    /// <summary>
    /// An empty stars array returns true.
    /// </summary>
    public bool isAll3Stars()
    {
        foreach (var star in stars)
        {
            if (star.value < 3)
            {
                return false;
            }
        }
        return true;
    }

    public bool had3Star()
    {
        foreach (var star in stars)
        {
            if (star.value == 3)
            {
                return true;
            }
        }
        return false;
    }

    public int starNum()
    {
        int total = 0;
        foreach (var star in stars)
        {
            total += star.value;
        }
        return total;
    }
}

/// <summary>
/// Fixed set of LayerMax layers created once; curStayLayer indexes them, so CurLayer throws if it
/// leaves 0..LayerMax−1.
/// </summary>
public class Tower
{
    CityModel city;
    public int LayerMax = 9;
    public int curStayLayer;
    public class TowerLayer
    {
        public bool hadWin;
        public Armor lastWeapon;
        public Armor lastArmor;
    }
    public TowerLayer[] layers;

    public void Init(CityModel city)
    {
        this.city = city;
        if (layers == null)
        {
            layers = new TowerLayer[LayerMax];
            for (int i = 0; i < LayerMax; i++)
            {
                layers[i] = new TowerLayer();
            }
        }
    }

    public TowerLayer CurLayer()
    {
        return layers[curStayLayer];
    }

    public void Refresh(bool checkDate)
    {
    }

}

/// <summary>
/// curLayer 0 means no layer has been generated; AddLayer moves up one layer and rebuilds enemys.
/// </summary>
public class Babel
{
    CityModel city;
    public int curLayer;
    public System.DateTime refreshTime;
    public Role[] enemys;
    public bool isClear;

    /// <summary>
    /// On a loaded save, curLayer is already above 0 and the saved enemys are kept; a city without
    /// babel configuration never generates layers.
    /// </summary>
    public void Init(CityModel city)
    {
        this.city = city;
        if(city.item.babel != null && curLayer == 0)
        {
            AddLayer();
        }
    }

    /// <summary>
    /// Restarts the climb from layer 1 with new enemies and sets the next reset three days after
    /// nowTime.
    /// </summary>
    public void Refresh(System.DateTime nowTime)
    {
        refreshTime = nowTime.AddDays(3);
        isClear = false;
        curLayer = 0;
        if (city.item.babel != null && curLayer == 0)
        {
            AddLayer();
        }
    }

    /// <summary>
    /// At maxLayer it only sets isClear. Otherwise it raises curLayer and builds enemies from a
    /// random battle in any city up to the hero's curFightCityIndex. The total power is split
    /// evenly across that battle's roles with a 100–120% jitter: start 1000, step 200 at layer 3
    /// gives 1600, or 400 per role over 4 roles, scaled by Rand(100, 120) / 100.
    /// </summary>
    public void AddLayer()
    {
        if (curLayer == city.item.babel.maxLayer)
        {
            isClear = true;
            return;
        }
        curLayer++;
        int enemyPower = (city.item.babel.startPower + curLayer * city.item.babel.stepPower);
        int cityIndex = RandomUtil.Rand(0, GameData.Shared.hero.curFightCityIndex+1);
        var enemyCity = Singleton<DataManager>.Shared.getCityByIndex(cityIndex);
        int battleIndex = RandomUtil.Rand(0, enemyCity.battles.Count);
        var battle = enemyCity.battles[battleIndex];
        // Enemy scores and realm come from the first role of the last battle in the hero's current
        // fight city, so enemies scale with the hero's progress rather than with the randomly
        // picked city.
        var heroCity = Singleton<DataManager>.Shared.getCityByIndex(GameData.Shared.hero.curFightCityIndex);
        var lastBattle = heroCity.battles[heroCity.battles.Count - 1];
        LevelBattleRole heroRole = lastBattle.roles[0];

        int enemyRolePower = enemyPower / battle.roles.Count;
        // Sized to TeamMax and filled by each role's pos, so slots the battle does not use stay
        // null.
        enemys = new Role[GameData.TeamMax];
        foreach (var row in battle.roles)
        {
            int power = enemyRolePower * RandomUtil.Rand(100, 120) / 100;
            enemys[row.pos] = Singleton<DataManager>.Shared.MakePowerRole(row.id,power,heroRole.scores,heroRole.role.Realm);
        }

    }

}
