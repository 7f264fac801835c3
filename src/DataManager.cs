/*
 * Loads the game's JSON tables into typed data objects and turns their entries into game objects:
 * roles, products, armor and skills, including random ones. LoadAll must run before anything else.
 * It has to load skills, products and roles before cities, because InitCitys builds every enemy
 * role and drop through CreateRole, CreateProduct and CreateSkill. The score helpers take an
 * object built from data and spread any extra target score over its HpAdd, ApAdd and skill levels.
 * The relate helpers group a team's roles by shared relate ids and map group sizes to skill
 * levels.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

class DataManager : Singleton<DataManager>
{
    /// <summary>
    /// Entries keyed by resource path hold compressed text. When a path is present here,
    /// LoadResource decompresses that entry instead of reading the built-in TextAsset.
    /// </summary>
    public Dictionary<string, object> reses = null; // 预装载资源
    /// <summary>
    /// Set only at the end of LoadAll, once every table has been read.
    /// </summary>
    public bool hadLoad = false;

    // 魂界
    public WorldData worldData = null;
    // 关卡
    public MapData mapData = null;
    // 人物
    public RoleData roleData = null;
    // 产品
    public ProductData productData = null;
    // 技能
    public SkillData skillData = null;
    // 姓名
    public NameData nameData = null;
    // 宝库
    public NewsData newsData = null;
    // Vip
    public VipData vipData = null;
    // 羁绊
    public RelateData relateData = null;
    /// <summary>
    /// Filled by LoadWanted; RandomWanted picks entries from its list.
    /// </summary>
    public WantedData wantedData = null;

    /// <summary>
    /// Parallel to WeaponTypeIcons. CreateArmorNameAndIcon uses one random index into both, so the
    /// two arrays must keep the same length and order (13 entries each).
    /// </summary>
    public static string[] WeaponTypeTexts =
    {
        "剑",
        "斧",
        "枪",
        "戟",
        "杖",
        "刀",
        "锤",
        "棒",
        "弩",
        "符",
        "书",
        "印",
        "扇"
    };

    public static string[] WeaponTypeIcons =
    {
        "HuanFaZhenHong",
        "sword8",
        "sword16",
        "sword12",
        "sword22",
        "sword4",
        "sword6",
        "sword20", 
        "YinGuangFeiCi",
        "ZhongJiFuZhi",
        "book3",
        "book7",
        "YouXianYuShan"
    };

    /// <summary>
    /// Parallel to ArmorTypeIcons in the same way, with 12 entries each.
    /// </summary>
    public static string[] ArmorTypeTexts =
    {
        "铠",
        "甲",
        "袍",
        "服",
        "衣",
        "帽",
        "盔",
        "靴",
        "护符",
        "项圈",
        "镯",
        "戒",
    };

    public static string[] ArmorTypeIcons =
    {
        "XieHuangZhanJia",
        "HuangJinJia",
        "BoRuoFaPao",
        "YouXianYinYi",
        "cloth1",
        "hat7",
        "hat5",
        "shoes2",
        "TianGouHuFu",
        "BaiYinXiangQuan",
        "PoZhenZhiHuan",
        "CangMingJieZhi",
    };

    /// <summary>
    /// Portrait names RandomRoleImage picks from for male roles; RoleFeMaleImages serves female
    /// roles.
    /// </summary>
    private static string[] RoleMaleImages =
    {
        "RoleA1", "RoleA2", "RoleA3", "RoleA11", "RoleA4", "RoleA5", "RoleA6", "RoleA7",
        "RoleA12", "RoleA16", "RoleA17", "RoleA18", "RoleA21", "RoleA23", "RoleA24", "RoleA27",
        "RoleA31", "RoleA32", "RoleA33", "RoleA36", "RoleA38", "RoleA39", "RoleA43", "RoleA47",
        "RoleA49", "RoleA51", "RoleA54", "RoleA56", "RoleA57", "RoleA58", "RoleA63", "RoleA64",
        "RoleA68", "RoleA69", "RoleA71"
    };

    private static string[] RoleFeMaleImages =
    {
        "RoleA8", "RoleA9", "RoleA10", "RoleA13", "RoleA14", "RoleA15", "RoleA19", "RoleA20",
        "RoleA22", "RoleA25", "RoleA26", "RoleA28", "RoleA29", "RoleA30", "RoleA34", "RoleA35",
        "RoleA37", "RoleA40", "RoleA41", "RoleA42", "RoleA44", "RoleA45", "RoleA46", "RoleA48",
        "RoleA50", "RoleA52", "RoleA53", "RoleA55", "RoleA59", "RoleA60", "RoleA61", "RoleA62",
        "RoleA65", "RoleA66", "RoleA67", "RoleA70","Role125"
    };

    /// <summary>
    /// Role data ids RandomSpecialRole draws from. Each one must exist in roleData so that
    /// CreateRole returns a role for it.
    /// </summary>
    public static string[] SpecialRoleIds =
    {
        "101","102","103","104","105","106","107","108","109","110","111","112","113","114","115","116","117"
    };

    /// <summary>
    /// InitCitys, run by LoadCitys, creates skills, products and roles from skillData, productData
    /// and roleData, so those three tables are loaded before LoadCitys.
    /// </summary>
    public void LoadAll()
    {
        LoadNames();
        LoadSkills();
        LoadProducts();
        LoadRoles();
        LoadCitys();
        LoadWorlds();
        LoadNews();
        LoadVip();
        LoadRelate();
        LoadWanted();
        hadLoad = true;
    }

    /// <summary>
    /// Returns the text for a resource path. If reses holds the key, the stored value is unpacked
    /// with GZipUtil.Decompress. Otherwise a TextAsset is loaded with Resources.Load, whose path is
    /// relative to a Resources folder and has no file extension.
    /// </summary>
    private string LoadResource(string path)
    {
        if (reses != null && reses.ContainsKey(path))
        {
            return GZipUtil.Decompress(reses[path].ToString());
        }
        else
        {
            TextAsset binAsset = Resources.Load<TextAsset>(path);
            return binAsset.text;
        }
    }

    // 加载人物
    private void LoadRoles()
    {
        var json = LoadResource("data/Roles");
        roleData = JsonConvert.DeserializeObject<RoleData>(json);
    }

    // 加载产品
    private void LoadProducts()
    {
        var json = LoadResource("data/Products");
        productData = JsonConvert.DeserializeObject<ProductData>(json);
    }

    // 加载News
    private void LoadNews()
    {
        var json = LoadResource("data/News");
        newsData = JsonConvert.DeserializeObject<NewsData>(json);
    }

    // 加载世界
    private void LoadWorlds()
    {
        var json = LoadResource("data/World");
        worldData = JsonConvert.DeserializeObject<WorldData>(json);
    }

    // 加载城市
    public void UpdateWorld(string worldId)
    {
        // Replaces mapData with the level table of one world, read from data/{worldId}/Levels, and
        // rebuilds its cities on top of what LoadCitys set.
        var json = LoadResource($"data/{worldId}/Levels");
        mapData = JsonConvert.DeserializeObject<MapData>(json);
        InitCitys();
    }

    // 加载城市
    private void LoadCitys()
    {
        var json = LoadResource($"data/Levels");
        mapData = JsonConvert.DeserializeObject<MapData>(json);
        InitCitys();
    }

    /// <summary>
    /// Turns the raw map table into playable data in place. It numbers the cities and battles,
    /// builds each enemy role, fixes each battle's power, and builds the drop armor while tracking
    /// the city's highest drop score. It then adds special drops scored above that score.
    /// </summary>
    private void InitCitys()
    {
        for (int i = 0; i < mapData.list.Count; i++)
        {
            var item = mapData.list[i];
            item.index = i;
            for (int j = 0; j < item.battles.Count; j++)
            {
                var battle = item.battles[j];
                battle.index = j;
                // The last two battles of a city cost 6 energy and the rest cost 5. With 4
                // battles, indexes 2 and 3 get 6; with a single battle, index 0 is the last and
                // gets 6.
                battle.energy = (j == item.battles.Count - 2 || j == item.battles.Count - 1) ? 6 : 5;
                foreach (var r in battle.roles)
                {
                    // Roles without scores are built straight from role data at their given
                    // levels. Roles with scores go through MakeScoreRole, with levels defaulting
                    // to "1 1 1" when none are given.
                    if (r.scores == null)
                    {
                        r.role = CreateRole(r.id, r.levels);
                    }
                    else
                    {
                        r.role = MakeScoreRole(r.scores, r.id, r.levels != null ? r.levels : "1 1 1");
                    }
                }
                // A positive configured power acts as a target, and role, weapon and armor levels
                // are raised until the summed power reaches it. Otherwise each role's power is
                // added onto the battle's current power value.
                if (battle.power > 0)
                {
                    int totalPower = 0;
                    foreach (var r in battle.roles)
                    {
                        totalPower += r.role.Power();
                    }
                    // Each pass raises role level, then weapon, then armor for each enemy in turn,
                    // stopping as soon as the target is met; totalPower is kept in step by taking
                    // away and adding back each role's power around every upgrade.
                    while (totalPower < battle.power)
                    {
                        foreach (var r in battle.roles)
                        {
                            totalPower -= r.role.Power();
                            r.role.UpgradeTo(r.role.level + 1);
                            totalPower += r.role.Power();
                            if (totalPower >= battle.power)
                            {
                                // This break leaves only the foreach; the while condition then
                                // sees the target reached and ends.
                                break;
                            }
                            if (r.role.weapon != null)
                            {
                                totalPower -= r.role.Power();
                                r.role.weapon.UpgradeTo(r.role.weapon.level + 1);
                                totalPower += r.role.Power();
                                if (totalPower >= battle.power)
                                {
                                    break;
                                }
                            }
                            if (r.role.armor != null)
                            {
                                totalPower -= r.role.Power();
                                r.role.armor.UpgradeTo(r.role.armor.level + 1);
                                totalPower += r.role.Power();
                                if (totalPower >= battle.power)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // The stored power is the value actually reached, which can overshoot the
                    // target. With a target of 1000 and a sum of 980, a level-up worth 30 leaves
                    // 1010.
                    battle.power = totalPower;
                }
                else
                {
                    foreach (var r in battle.roles)
                    {
                        battle.power += r.role.Power();
                    }
                }

                foreach (var d in battle.drops)
                {
                    // A positive score builds the drop through MakeScoreArmor at the drop's level,
                    // which returns null for an id that is not armor. Otherwise the plain data
                    // item is created at level 1.
                    if (d.score > 0)
                    {
                        d.armor = MakeScoreArmor(d.score, d.id, d.level);
                    }
                    else
                    {
                        d.armor = (Armor)CreateProduct(d.id, 1);
                    }
                    // A drop whose id is not an Armor is logged and left out of the battle's drops.
                    if (d.armor == null)
                    {
                        Debug.Log($"Drop item error {d.id}");
                        continue;
                    }
                    // The drop chance derives from the armor's score. The highest drop score in
                    // the city is kept for the special drops built after the battles.
                    d.per = d.armor.DropPerByScore();
                    if (item.maxArmorScore < d.armor.score)
                    {
                        item.maxArmorScore = d.armor.score;
                    }
                }
                // Failed drops are removed after the loop because a List cannot be changed while
                // foreach walks it.
                battle.drops.RemoveAll(d => d.armor == null);
            }
            // Recreated on every initialization. Each id in the comma-separated armors field
            // becomes a drop scored 30 above the city's best ordinary drop (270 when the best
            // scored 240). Ids that are not armor are skipped.
            item.specialDrops = new List<LevelBattleDrop>();
            if (item.armors != "")
            {
                foreach (var armorId in item.armors.Split(','))
                {
                    var specialArmor = MakeScoreArmor(item.maxArmorScore + 30, armorId, 1);
                    if (specialArmor != null)
                    {
                        item.specialDrops.Add(new LevelBattleDrop { id = specialArmor.id, level = specialArmor.level, per = specialArmor.DropPerByScore(), armor = specialArmor });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Linear search by id; returns null when no city matches.
    /// </summary>
    public CityItem getCityById(string id)
    {
        CityItem item = null;
        foreach (var it in mapData.list)
        {
            if (it.id == id)
            {
                item = it;
                break;
            }
        }
        return item;
    }

    /// <summary>
    /// Clamps the index: -3 gives the first city, and 12 with ten cities gives the last.
    /// </summary>
    public CityItem getCityByIndex(int index)
    {
        if (index < 0) return mapData.list[0];
        if (index < mapData.list.Count) return mapData.list[index];
        return mapData.list[mapData.list.Count - 1];
    }

    /// <summary>
    /// Falls back to the first world when id is null, empty or not found.
    /// </summary>
    public WorldItem getWorldById(string id)
    {
        WorldItem item = worldData.list[0];
        if (id != null && id.Length > 0)
        {
            foreach (var it in worldData.list)
            {
                if (it.id == id)
                {
                    item = it;
                    break;
                }
            }
        }
        return item;
    }

    // 加载技能
    private void LoadSkills()
    {
        var json = LoadResource("data/Skills");
        skillData = JsonConvert.DeserializeObject<SkillData>(json);
    }

    /// <summary>
    /// Builds the id string passed to RandomUtil.RandItems, with each matching id followed by
    /// ",1,". Type 2 accepts every skill type; any other value accepts only that type, and
    /// RandomArmor passes 0 for weapons and 1 for other armor. With onlyCanRecast set, skills whose
    /// canRecast is false are skipped. For skills A (type 0) and B (type 1), type 0 gives "A,1,"
    /// and type 2 gives "A,1,B,1,", keeping the trailing comma.
    /// </summary>
    public string GetSkillIdStr(int type, bool onlyCanRecast)
    {
        string str = "";
        foreach (var item in skillData.list)
        {
            if (!onlyCanRecast || item.canRecast)
            {
                if (type == 2 || item.type == type)
                {
                    str = str + item.id + ",1,";
                }
            }
        }
        return str;
    }

    // 加载Name
    private void LoadNames()
    {
        var json = LoadResource("data/Names");
        nameData = JsonConvert.DeserializeObject<NameData>(json);
    }

    // 通过数据创建Role
    public Role CreateRole(string id, string levels)
    {
        // levels holds space-separated role, weapon and armor levels, so "5 3 2" makes a level-5
        // role with a level-3 weapon and level-2 armor. HpAdd and ApAdd are half the base stats
        // rounded down, so hp 75 gives 37. Returns null when the id is not in roleData.
        var levelParts = levels.Split(' ');
        foreach (var item in roleData.list)
        {
            if (item.id == id)
            {
                var role = new Role();
                role.dataId = id;
                role.name = item.name;
                role.isMale = !item.isFeMale;
                role.image = item.image;
                role.HpMax = item.hp;
                role.Ap = item.ap;
                role.HpAdd = item.hp * 50 / 100;
                role.ApAdd = item.ap * 50 / 100;
                // A bad role level is logged, and the role is kept without that upgrade.
                try
                {
                    role.UpgradeTo(Convert.ToInt32(levelParts[0]));
                }
                catch 
                {
                    Debug.LogError($"{role.name} level data {levels} error!");
                }
                if (item.weapon != null)
                {
                    // The as cast yields null if the item id resolves to a product that is not an
                    // Armor.
                    role.weapon = CreateProduct(item.weapon, Convert.ToInt32(levelParts[1]), 1) as Armor;
                }
                if (item.armor != null)
                {
                    role.armor = CreateProduct(item.armor, Convert.ToInt32(levelParts[2]), 1) as Armor;
                }
                if (item.relates != null)
                {
                    role.relates = item.relates;
                }
                role.UpdateQuality();
                role.UpgradeRealmTo(item.realm, item.talent);
                return role;
            }
        }
        return null;
    }

    // 通过ID加载Product名字
    public string ProductNameById(string id)
    {
        foreach (var item in productData.list)
        {
            if (item.id == id)
            {
                return item.name;
            }
        }
        return null;
    }

    // 通过数据创建Product
    public Product CreateProduct(string id, int level = 1, int num = 1)
    {
        // The item's type picks the subclass. Every type other than Cost, Prop, Food and Special
        // becomes an Armor, whose type is then rewritten to "Armor". level applies only to armor,
        // while num sets Num on every kind. The scan does not stop at a match, so with duplicate
        // ids the last entry wins; an unknown id returns null.
        Product product = null;
        foreach (var item in productData.list)
        {
            if (item.id == id)
            {
                if (item.type == "Cost")
                {
                    product = new Cost();
                }
                else if (item.type == "Prop")
                {
                    product = new Prop();
                }
                else if (item.type == "Food")
                {
                    product = new Food();
                }
                else if (item.type == "Special")
                {
                    product = new Special();
                }
                else
                {
                    product = new Armor();
                }
                product.id = item.id;
                product.type = item.type;
                product.quality = item.quality;
                product.icon = item.icon;
                product.name = item.name;
                product.desc = item.desc;
                product.costId = item.costId;
                product.CostNum = item.costNum;
                product.vipLimit = item.vipLimit;
                product.attId = item.attId;
                product.attValue = item.attValue;
                product.Num = num;
                if (product is Special)
                {
                    var special = product as Special;
                    special.skill = CreateSkill(item.skillId, item.skillLevel);
                    special.skillPos = item.skillPos;
                    special.hours = item.hours;
                    // The data desc is a format string: {0} receives the skill title and {1} the
                    // hours.
                    special.desc = string.Format(item.desc, special.skill.Title(), special.hours);
                }
                else if (product is Armor)
                {
                    var armor = product as Armor;
                    armor.type = "Armor";
                    armor.isWeapon = item.isWeapon;
                    armor.Hp = item.hp;
                    armor.Ap = item.ap;
                    // Half of Hp and Ap, rounded down: Hp 45 gives HpAdd 22.
                    armor.HpAdd = armor.Hp / 2;
                    armor.ApAdd = armor.Ap / 2;
                    armor.UpgradeTo(level);
                    foreach (var skItem in item.skills)
                    {
                        var skill = CreateSkill(skItem.id, skItem.level);
                        armor.skills.Add(skill);
                    }
                    // Score and quality are computed only after the level and skills are applied.
                    armor.score = armor.Score();
                    armor.quality = Armor.QualityByScore(armor.score);
                }
            }
        }
        return product;
    }

    // 通过数据创建Skill
    public Skill CreateSkill(string id, int level)
    {
        // A skill entry with a group becomes a GroupSkill. Any other id is resolved by reflection
        // to the type named id plus "Skill", constructed with level as its argument. Returns null
        // when the id is not in skillData.
        foreach (var item in skillData.list)
        {
            if (item.id == id)
            {
                Skill s = null;
                try
                {
                    if (item.group != null)
                    {
                        s = new GroupSkill(item.group, level);
                        s.dataId = id;
                        s.name = item.name;
                        s.desc = item.desc;
                        s.canRecast = item.canRecast;
                        s.type = item.type;
                    }
                    else
                    {
                        // Type.GetType with a bare name searches only the calling assembly and the
                        // core library. If no type is found it returns null,
                        // Activator.CreateInstance throws, and control passes to the catch.
                        s = (Skill)Activator.CreateInstance(Type.GetType(id + "Skill"), level);
                        s.dataId = id;
                        s.name = item.name;
                        s.desc = item.desc;
                        s.canRecast = item.canRecast;
                        s.type = item.type;
                    }
                }
                catch (Exception e)
                {
                    // A failing skill still yields a plain Skill carrying the data name, with the
                    // exception message appended to its description, so callers always receive an
                    // object for a known id.
                    s = new Skill();
                    s.dataId = id;
                    s.name = item.name;
                    s.desc = "此技能已不存在，请重铸此技能。" + e.Message;
                    s.canRecast = item.canRecast;
                    s.type = item.type;
                }
                return s;
            }
        }
        return null;
    }

    // 通过数据随机一种Skill
    public Skill RandomSkill(int level)
    {
        // skill stays null if RandItems never invokes the callback.
        Skill skill = null;
        RandomUtil.RandItems(GetSkillIdStr(2, true), 1, 1, 1, 1, true, (string skillId, int num) =>
        {
            skill = CreateSkill(skillId, level);
        });
        return skill;
    }

    // 通过数据随机一种组合技能
    public Skill RandomGroupSkill(int level)
    {
        string group = "";
        // Each picked id is appended with a comma, so ids a and b make the group string "a,b,".
        RandomUtil.RandItems(GetSkillIdStr(2, true), 2, 2, 1, 1, true, (string skillId, int num) =>
        {
            group = group + skillId + ",";
        });
        return new GroupSkill(group, level);
    }

    // 通过数据随机一种特殊技能
    public Skill RandomSpecialSkill(int level)
    {
        // Fixed ids, each with ",1", are appended to the recastable pool. The pool already ends in
        // a comma, so the joined string keeps its id,1 pattern.
        string str = GetSkillIdStr(2, true) + "Dasaochu,1,ChenYuLuoYan,1,BiYueXiuHua,1,YinYangWuJi,1,NiuZhuanQianKun,1,JiSuTuCi,1,Random,1";
        Skill skill = null;
        RandomUtil.RandItems(str, 1, 1, 1, 1, true, (string skillId, int num) =>
        {
            skill = CreateSkill(skillId, level);
        });
        return skill;
    }

    // 随机人名
    public string CreateRoleName(bool isMale)
    {
        // The name lists are space-separated strings in nameData. The result is a random surname
        // followed by a random given name for the role's sex.
        var surnames = nameData.Surname.Split(' ');
        var surname = surnames[RandomUtil.Rand(0, surnames.Length)];
        var givenName = "";
        if (isMale)
        {
            var maleNames = nameData.Male.Split(' ');
            givenName = maleNames[RandomUtil.Rand(0, maleNames.Length)];
        }
        else
        {
            var femaleNames = nameData.Female.Split(' ');
            givenName = femaleNames[RandomUtil.Rand(0, femaleNames.Length)];
        }
        return surname + givenName;
    }

    // 随机名字
    public void CreateArmorNameAndIcon(bool isWeapon, out string name, out string icon)
    {
        // The name is a random prefix plus the type text, and the icon comes from the same index
        // in the matching icon array.
        var fronts = nameData.ArmorFront.Split(' ');
        var front = fronts[RandomUtil.Rand(0, fronts.Length)];
        string typeText = "";
        if (isWeapon)
        {
            var typeIndex = RandomUtil.Rand(0, WeaponTypeTexts.Length);
            typeText = WeaponTypeTexts[typeIndex];
            icon = WeaponTypeIcons[typeIndex];
        }
        else
        {
            var typeIndex = RandomUtil.Rand(0, ArmorTypeTexts.Length);
            typeText = ArmorTypeTexts[typeIndex];
            icon = ArmorTypeIcons[typeIndex];
        }
        name = front + typeText;
    }

    // 随机人物头像
    public string RandomRoleImage(bool isMale)
    {
        if (isMale)
        {
            return RoleMaleImages[RandomUtil.Rand(0, RoleMaleImages.Length)];
        }
        else
        {
            return RoleFeMaleImages[RandomUtil.Rand(0, RoleFeMaleImages.Length)];
        }
    }

    // 随机人物
    public Role RandomRole(int quality, int level)
    {
        var role = new Role();
        role.quality = quality;
        role.isMale = RandomUtil.Rand(0, 2) == 1;
        role.birthday = BirthdayVC.RandomBirthday();
        role.image = RandomRoleImage(role.isMale);
        role.name = CreateRoleName(role.isMale);
        // The score band rises with quality: quality 2 uses RandomUtil.Rand(180, 240) plus 1. A
        // third of the score, scaled by a random factor from 20 to 80, becomes Ap, and HpMax takes
        // the rest with Ap counted three times. Score 201 with factor 50 gives Ap (67 * 50 / 200)
        // * 2 = 32, HpMax 201 - 96 = 105, HpAdd 52 and ApAdd 16.
        var score = RandomUtil.Rand(60 * (quality + 1), 60 * (quality + 2)) + 1;
        role.Ap = (score / 3) * RandomUtil.Rand(20, 80) / 200  * 2; // 乘2是为了升级生命值不会减少
        role.HpMax = score - role.Ap * 3;
        role.HpAdd = role.HpMax * 50 / 100;
        role.ApAdd = role.Ap * 50 / 100;
        role.UpgradeTo(level);

        // Every random role gets one Career relate chosen from those that can be active.
        RandomRoleRelate(role, "Career", true);
        return role;
    }

    // 给人物随机缘分
    public void RandomRoleRelate(Role role, string type, bool onlyCanActive)
    {
        // Picks a random entry of the given type and stores its id on the role under that type.
        var relates = RelatesByType(type, onlyCanActive);
        var item = relates[RandomUtil.Rand(0, relates.Count)];
        role.UpdateRelate(type, item.id);
    }

    // 随机特殊人物
    public Role RandomSpecialRole(int level)
    {
        var id = SpecialRoleIds[RandomUtil.Rand(0, SpecialRoleIds.Length)];
        var score = 420;
        // Special roles use a fixed total score of 420 with weapon and armor targets of 780. Role,
        // weapon and armor levels all equal level, so level 7 passes "7 7 7".
        var role = MakeScoreRole($"{score},780,780", id, $"{level} {level} {level}");
        role.birthday = BirthdayVC.RandomBirthday();
        // 特殊角色没有装备
        role.weapon = null;
        role.armor = null;
        return role;
    }

    // 通过字符串制造人物
    public Role MakeScoreRole(string scoreStr, string id, string levels)
    {
        // scoreStr holds three comma-separated targets: role total, weapon and armor. The
        // equipment is rebuilt to its targets first, then a clone of the role gets the extra total
        // score. The extra goes to HpAdd and ApAdd in proportion, counting each HpAdd point as 2
        // and each ApAdd point as 6, and half of the remainder goes to HpAdd. For Score 300, HpAdd
        // 50, ApAdd 20 and target 420: surplus 120, HpAdd 70, ApAdd 28, remaining surplus 32,
        // final HpAdd 86.
        var scores = scoreStr.Split(',');
        var role = CreateRole(id, levels);
        // 计算装备分数后的血和ap加成 
        if (role.weapon != null)
        {
            role.weapon = MakeScoreArmor(int.Parse(scores[1]), role.weapon.id, role.weapon.level);
        }
        if (role.armor != null)
        {
            role.armor = MakeScoreArmor(int.Parse(scores[2]), role.armor.id, role.armor.level);
        }
        var scoredRole = role.Clone();
        int surplusScore = int.Parse(scores[0]) - role.Score();
        // When the target does not exceed the current score, the clone is returned with its stats
        // unchanged.
        if (surplusScore > 0)
        {
            scoredRole.HpAdd += surplusScore * role.HpAdd / role.Score();
            scoredRole.ApAdd += surplusScore * role.ApAdd / role.Score();
            surplusScore -= (scoredRole.HpAdd - role.HpAdd) * 2 + (scoredRole.ApAdd - role.ApAdd) * 3 * 2;
            scoredRole.HpAdd += surplusScore / 2;
            scoredRole.UpgradeTo(role.level);
            scoredRole.UpdateQuality();
        }
        return scoredRole;
    }

    // 按指定威力生成角色
    public Role MakePowerRole(string id, int targetPower, string scoreStr, int realm)
    {
        // Starts from a level-1 scored role at the given realm. Like the battle loop in InitCitys,
        // it raises role, weapon and armor one level at a time until Power reaches targetPower. A
        // target at or below the starting power returns the role as built.
        var role = MakeScoreRole(scoreStr, id, "1 1 1");
        role.UpgradeRealmTo(realm, null);
        while (role.Power() < targetPower)
        {
            role.UpgradeTo(role.level + 1);
            if (role.Power() >= targetPower)
            {
                break;
            }
            if (role.weapon != null)
            {
                role.weapon.UpgradeTo(role.weapon.level + 1);
                if (role.Power() >= targetPower)
                {
                    break;
                }
            }
            if (role.armor != null)
            {
                role.armor.UpgradeTo(role.armor.level + 1);
                if (role.Power() >= targetPower)
                {
                    break;
                }
            }
        }
        return role;
    }

    // 随机装备
    public Armor RandomArmor(bool isWeapon, int totalScore, int level)
    {
        // Weapons put 30 to 100 percent of the non-skill score into Ap, and other armor 0 to 70
        // percent. Price and quality follow from the resulting score.
        var armor = new Armor();
        armor.type = "Armor";
        CreateArmorNameAndIcon(isWeapon, out armor.name, out armor.icon);
        armor.isWeapon = isWeapon;
        // 装备的技能强度占总分的80%，剩下的分配到HP或AP上
        int armorScore = (totalScore * 80 / 100) / 30 * 30;
        // 80 percent of totalScore, cut to a multiple of 30, is the skill budget at 30 per skill
        // level. For totalScore 500 the budget is 400 cut to 390, with surplus 110. One level-5
        // skill leaves 240 unspent, and that is added back to give 350 for stats.
        int surplus = totalScore - armorScore;
        // 随机技能
        RandomUtil.RandItems(GetSkillIdStr(armor.isWeapon ? 0 : 1, true), 1, 3, 1, 1, true, (string id, int num) =>
        {
            if (armorScore <= 0)
            {
                return;
            }
            var remain = armorScore / 30;
            // Levels are drawn between min(2, levels left) and min(9, levels left + 1); with 13
            // levels left that is Rand(2, 9).
            var skillLevel = RandomUtil.Rand(Mathf.Min(2, remain), Mathf.Min(9, remain + 1));
            armorScore -= skillLevel * 30;
            var skill = Singleton<DataManager>.Shared.CreateSkill(id, skillLevel);
            armor.skills.Add(skill);
        });
        surplus += armorScore;
        // Each Ap point counts 3, and Hp takes whatever Ap leaves. A weapon with 350 and factor 60
        // gets Ap 70 and Hp 140.
        armor.Ap = surplus * (armor.isWeapon ? RandomUtil.Rand(30, 100) : RandomUtil.Rand(0, 70)) / 100 / 3;
        armor.Hp = surplus - armor.Ap * 3;
        armor.HpAdd = armor.Hp / 2;
        armor.ApAdd = armor.Ap / 2;
        armor.UpgradeTo(level);
        armor.score = armor.Score();
        armor.quality = Armor.QualityByScore(armor.score);
        var coin = armor.CoinByWorth();
        // A worth above 1000 coins is priced in Gold, converted with GameData.GOLD2COIN; otherwise
        // the coin amount is the price.
        if (coin > 1000)
        {
            armor.costId = "Gold";
            armor.CostNum = coin / GameData.GOLD2COIN;
        }
        else
        {
            armor.costId = "Coin";
            armor.CostNum = coin;
        }
        return armor;
    }

    // 通过分数生成装备
    public Armor MakeScoreArmor(int targetScore, string id, int level)
    {
        // Returns null for ids that are not armor. When targetScore is higher than the data
        // armor's score, a clone is raised toward the target: first HpAdd and ApAdd in proportion
        // (2 and 6 score per point), then skill levels, then half the remainder to HpAdd.
        // Otherwise the data armor is returned as created, priced by its data.
        var product = CreateProduct(id, level);
        if (!(product is Armor))
        {
            return null;
        }
        var srcArmor = product as Armor;
        var surplusScore = targetScore - srcArmor.score;
        if (surplusScore > 0)
        {
            var armor = srcArmor.Clone() as Armor;
            armor.HpAdd += surplusScore * srcArmor.HpAdd / srcArmor.score;
            armor.ApAdd += surplusScore * srcArmor.ApAdd / srcArmor.score;
            surplusScore -= (armor.HpAdd - srcArmor.HpAdd) * 2 + (armor.ApAdd - srcArmor.ApAdd) * 3 * 2;
            // Each pass raises every skill that is below Skill.LevelMax and affordable by one
            // level. It ends once less than 30 remains or a whole pass changes nothing, which
            // stops the loop when no skill can be raised.
            while (surplusScore >= 30)
            {
                var beginSurplusScore = surplusScore;
                // 分配技能
                foreach (var skill in armor.skills)
                {
                    if (skill.level < Skill.LevelMax && surplusScore >= skill.ScorePerLevel())
                    {
                        skill.SetLevel(skill.level + 1);
                        surplusScore -= skill.ScorePerLevel();
                        if (surplusScore < 30)
                        {
                            break;
                        }
                    }
                }
                if (beginSurplusScore == surplusScore)
                {
                    break;
                }
            }
            // 剩下的加到血上
            armor.HpAdd += surplusScore / 2;
            armor.UpgradeTo(level);
            armor.score = armor.Score();
            armor.quality = Armor.QualityByScore(armor.score);
            var coin = armor.CoinByWorth();
            if (coin > 1000)
            {
                armor.costId = "Gold";
                armor.CostNum = coin / GameData.GOLD2COIN;
            }
            else
            {
                armor.costId = "Coin";
                armor.CostNum = coin;
            }
            return armor;
        }
        return srcArmor;
    }

    // 加载VIP
    public void LoadVip()
    {
        var json = LoadResource("data/Vip");
        vipData = JsonConvert.DeserializeObject<VipData>(json);
    }

    // 加载缘分
    public void LoadRelate()
    {
        var json = LoadResource("data/Relate");
        relateData = JsonConvert.DeserializeObject<RelateData>(json);
    }

    // 加载WantedData
    public void LoadWanted()
    {
        var json = LoadResource("data/Wanted");
        wantedData = JsonConvert.DeserializeObject<WantedData>(json);
    }

    // 随机一个WantedItem
    public WantedItem RandomWanted()
    {
        var index = RandomUtil.Rand(0, wantedData.list.Length);
        return wantedData.list[index];
    }

    // 指定类型的缘分
    public List<RelateItem> RelatesByType(string type, bool onlyCanActive)
    {
        // Collects relate entries of one type in table order; with onlyCanActive, entries whose
        // canActive is false are left out.
        var list = new List<RelateItem>();
        foreach (var item in relateData.list)
        {
            if (item.type == type)
            {
                if (onlyCanActive && !item.canActive)
                {
                    continue;
                }
                list.Add(item);
            }
        }
        return list;
    }

    // 通过ID获取缘分
    public RelateItem RelateById(string id)
    {
        if (id == null) return null;
        foreach (var item in relateData.list)
        {
            if (item.id == id)
            {
                return item;
            }
        }
        return null;
    }

    // 计算缘分附加技能
    public Skill RelateSkill(RelateItem item, int relateNum)
    {
        // item.levels is a flat array of (count, level) pairs, read in order and stopping at the
        // first count not reached. With levels {2, 1, 4, 2}, 3 roles give level 1 and 5 give level
        // 2. A single role gives null, because level stays 0.
        var levels = item.levels;
        int level = 0;
        for (int i = 0; i < levels.Length; i += 2)
        {
            int count = levels[i];
            if (relateNum < count) break;
            level = levels[i + 1];
        }
        if (level > 0)
        {
            return CreateSkill(item.skill, level);
        }
        return null;
    }

    // 刷新一个角色的所有缘分，将自己加入
    public void UpdateRelates(Role role, Dictionary<string, List<Role>> relates)
    {
        // The role is added to the list under each value of role.relates, creating the list the
        // first time, so roles sharing a relate id end up in one list.
        foreach (var item in role.relates.Values)
        {
            if (!relates.ContainsKey(item))
            {
                relates.Add(item, new List<Role>());
            }
            relates[item].Add(role);
        }
    }

    // 获取组合的缘分
    public Dictionary<string, List<Role>> GetRoleRelates(Role[] roles)
    {
        // Null slots in roles are skipped, so a partly filled team array can be passed.
        var relates = new Dictionary<string, List<Role>>();
        foreach (var role in roles)
        {
            if (role == null) continue;
            UpdateRelates(role, relates);
        }
        return relates;
    }

    // 获取达到条件的累积数
    public string GetRelateRequest(RelateItem item, int relateNum, out int level)
    {
        // Walks the (count, level) pairs from the last back to the first, joining the counts with
        // "/". The first pair met from the top, the highest one reached, is green and sets level;
        // every other count is white. With levels {2, 1, 4, 2} and relateNum 3, the result is
        // "2/4" with 2 green and level 1.
        level = 0;
        string str = "";
        var levels = item.levels;
        for (int i = levels.Length - 2; i >= 0; i -= 2)
        {
            int count = levels[i];
            if (level == 0 && relateNum >= count)
            {
                str = $"{count}".ColorStr(Color.green) + str;
                level = levels[i + 1];
            }
            else
            {
                str = $"{count}".ColorStr(Color.white) + str;
            }
            if (i > 0) str = "/" + str;
        }
        return str;
    }
}
