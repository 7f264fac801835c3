/*
 * Holds one arena entry (grade, score, win counters and a serialized team of roles) and moves it
 * to and from a Parse row. Load reads the row and checks every "$type" entry in the team JSON with
 * CheckTeamTypes before deserializing it, then finds the captain by matching heroId. Save,
 * SaveAsync and SaveAllAsync write the same keys back, serializing roles with the same
 * TypeNameHandling.Auto setting that Load expects. WinScore and LostScore turn the gap between two
 * entries' TotalScore values into clamped point changes.
 */
using System;
using System.Collections.Generic;
using Parse;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.Threading.Tasks;

class ArenaParseItem
{
    public string objectId;
    public string tableName;
    public int grade;
    public int maxGrade;
    public int score;
    public int winTimes;
    public int streakWinTimes;
    public int totalTimes;
    public int teamPower;
    public bool isNpc;
    public Role[] roles;
    /// <summary>
    /// Index into roles of the captain, set by Init or Load; Load leaves it unchanged when no
    /// role's id matches heroId.
    /// </summary>
    private int heroIndex;

    public void Init(string tableName, Role[] roles, int heroIndex)
    {
        this.tableName = tableName;
        this.roles = roles;
        this.heroIndex = heroIndex;
    }

    /// <summary>
    /// Throws if roles is null or heroIndex is out of range, and Save reads the same slot directly.
    /// </summary>
    public Role captain {
        get {
            return roles[heroIndex];
        }
    }

    public int TotalScore()
    {
        // Grade outweighs score: grade 3 with score 40 gives 340, so one grade step is worth 100
        // points.
        return grade * 100 + score;
    }

    public int WinScore(ArenaParseItem enemy)
    {
        int value = 0;
        // C# integer division truncates toward zero. Own total 340 against an enemy at 500 gives
        // 160 / 2 + 15 = 95 before the caps. An enemy 100 points weaker gives -50 + 15 = -35,
        // which is clamped to 0.
        value = (enemy.TotalScore() - TotalScore()) / 2 + 15;
        if (value < 0) value = 0;
        // The caps are exclusive and checked in this order. A streak of three or more below grade
        // 20 allows up to 100. Otherwise an NPC enemy caps at 30 and a player at 40, so the 95
        // above becomes 40 against a player.
        if (streakWinTimes >= 3 && grade < 20)
        {
            if (value > 100) value = 100;
        }
        else if (enemy.isNpc)
        {
            if (value > 30) value = 30;
        }
        else
        {
            if (value > 40) value = 40;
        }
        return value;
    }

    public int LostScore(ArenaParseItem enemy)
    {
        // Own total 5 against an enemy at 300 gives (5 - 300) / 10 + 10 = -19. That is clamped to
        // 0, raised to the floor of 8 for a player enemy, then cut to the TotalScore of 5 by the
        // last branch.
        int value = (TotalScore() - enemy.TotalScore()) / 10 + 10;
        if (value < 0) value = 0;
        if (enemy.isNpc)
        {
            if (value < 6) value = 6;
        }
        else
        {
            if (value < 8) value = 8;
        }
        // An entry with zero score but a grade above zero always loses exactly 25, overriding the
        // floors. Otherwise the loss never exceeds the entry's own TotalScore.
        if (score == 0 && grade > 0)
        {
            value = 25;
        }
        else
        {
            if (value > TotalScore()) value = TotalScore();
        }
        return value;
    }

    public void Load(ParseObject parseObject)
    {
        isNpc = parseObject.Get<bool>("isNpc");
        grade = parseObject.Get<int>("grade");
        maxGrade = parseObject.Get<int>("maxGrade");
        score = parseObject.Get<int>("score");

        winTimes = parseObject.Get<int>("winTimes");

        // streakWinTimes and teamPower are read with TryGetValue, so a row lacking either key
        // still loads.
        parseObject.TryGetValue<int>("streakWinTimes", out streakWinTimes);

        totalTimes = parseObject.Get<int>("totalTimes");
        parseObject.TryGetValue<int>("teamPower", out teamPower);
        string heroId = parseObject.Get<string>("heroId");
        string data = parseObject.Get<string>("teamData");
        // Runs before DeserializeObject, so an unexpected "$type" throws
        // JsonSerializationException before any object is built from the team JSON.
        CheckTeamTypes(data);
        roles = JsonConvert.DeserializeObject<Role[]>(data, new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        });
        for (int i = 0; i < roles.Length; i++)
        {
            Role role = roles[i];
            if (role != null && heroId == role.id)
            {
                heroIndex = i;
                break;
            }
        }
        objectId = parseObject.ObjectId;
    }

    private static void CheckTeamTypes(string data)
    {
        JContainer root = JToken.Parse(data) as JContainer;
        if (root == null) return;
        // Descendants walks every nested level, so a "$type" inside a role's own properties is
        // checked as well as the top-level ones.
        foreach (JToken token in root.Descendants())
        {
            JProperty property = token as JProperty;
            if (property == null || property.Name != "$type") continue;
            // A non-string $type value, or a name Type.GetType cannot resolve, becomes a null
            // type, which IsTeamType rejects.
            string typeName = property.Value.Type == JTokenType.String ? (string)property.Value : null;
            Type type = typeName == null ? null : Type.GetType(typeName, false);
            if (!IsTeamType(type))
            {
                throw new JsonSerializationException("Unexpected type in team data: " + typeName);
            }
        }
    }

    private static bool IsTeamType(Type type)
    {
        if (type == null) return false;
        // Arrays are judged by their element type. A generic type passes only when its definition
        // is in Role's assembly or System.Collections.Generic and each argument is a team type, a
        // primitive or string, so Dictionary<string, Role> and List<int> both pass.
        if (type.IsArray) return IsTeamType(type.GetElementType());
        if (type.IsGenericType)
        {
            Type definition = type.GetGenericTypeDefinition();
            if (definition.Assembly != typeof(Role).Assembly && definition.Namespace != "System.Collections.Generic") return false;
            foreach (Type arg in type.GetGenericArguments())
            {
                if (!IsTeamType(arg) && !arg.IsPrimitive && arg != typeof(string)) return false;
            }
            return true;
        }
        return type.Assembly == typeof(Role).Assembly;
    }

    /// <summary>
    /// Needs roles and an in-range heroIndex. teamPower is recomputed here from roles instead of
    /// reusing the field.
    /// </summary>
    void Save(ParseObject parseObject)
    {
        parseObject["Server"] = GameData.Shared.serverId;
        parseObject["isNpc"] = isNpc;
        parseObject["grade"] = grade;
        parseObject["maxGrade"] = maxGrade;
        parseObject["score"] = score;

        parseObject["winTimes"] = winTimes;
        parseObject["streakWinTimes"] = streakWinTimes;
        parseObject["totalTimes"] = totalTimes;
        parseObject["heroId"] = roles[heroIndex].id;
        parseObject["heroName"] = roles[heroIndex].name;
        parseObject["heroLevel"] = roles[heroIndex].level;

        // The type names this setting writes for Role subclasses are what let Load recreate the
        // same classes.
        string data = JsonConvert.SerializeObject(roles, Formatting.Indented, new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        });
        parseObject["teamData"] = data;
        teamPower = GameData.GetRolesPower(roles);
        parseObject["teamPower"] = teamPower;

        // Extra progress fields are written only when the captain is a Hero. They come from the
        // shared GameData and the city at the hero's current fight index.
        if (captain is Hero)
        {
            Hero hero = captain as Hero;
            parseObject["gold"] = hero.Gold;
            parseObject["coin"] = hero.Coin;
            parseObject["city"] = DataManager.Shared.getCityByIndex(hero.curFightCityIndex).name;
            parseObject["vipLevel"] = GameData.Shared.vip.level;
            parseObject["vipExp"] = GameData.Shared.vip.Exp;
            parseObject["date"] = GameData.Shared.curDate;
        }
    }

    /// <summary>
    /// Updates the existing row when objectId is set and creates a new one otherwise, whose id is kept
    /// in objectId, so calling this again updates that row.
    /// </summary>
    public async Task SaveAsync(OnlineModel.ResultDelegate resultDelegate)
    {
        ParseObject parseObject;
        if (!string.IsNullOrEmpty(objectId))
        {
            parseObject = ParseObject.CreateWithoutData(tableName, objectId);
        }
        else
        {
            parseObject = new ParseObject(tableName);
        }
        // If parseObject.SaveAsync throws, the exception propagates and resultDelegate is never
        // called, so the delegate only ever receives true.
        Save(parseObject);
        await parseObject.SaveAsync();
        objectId = parseObject.ObjectId;
        string result = "";
        {
            result = string.Format("数据更新成功!{0}", parseObject.UpdatedAt);
            Debug.Log(result);
            if (resultDelegate != null)
            {
                resultDelegate(true, result);
            }
        }
    }

    /// <summary>
    /// Always creates new rows and ignores each item's objectId.
    /// </summary>
    public static async Task SaveAllAsync(List<ArenaParseItem> items)
    {
        List<ParseObject> parseObjects = new List<ParseObject>();
        foreach (ArenaParseItem item in items)
        {
            // Ids assigned to these new rows are not copied back to the items, so a later
            // SaveAsync on one of them creates another row.
            var parseObject = new ParseObject(item.tableName);
            item.Save(parseObject);
            parseObjects.Add(parseObject);
        }
        await ParseObject.SaveAllAsync(parseObjects);
    }
}
