/*
 * Builds a ranking screen with one toggle tab per entry in rankItems, and each tab loads the top
 * ten rows of a Parse class into a list of team portraits and stat lines. Start calls RefreshView,
 * which creates the tabs and loads the table for the tab named by curTab, or for the first tab.
 * Toggling a tab on later calls RefreshTable for that entry. RefreshTable awaits the query, picks
 * the row layout from the entry's content, draws each team from its teamData through
 * DeserializeTeam and formats each column through titleByKey.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Parse;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RankVC : MonoBehaviour
{
    /// <summary>
    /// Tab to open first; when it is null the first entry is chosen, and RefreshView overwrites it
    /// with the tab actually selected.
    /// </summary>
    public string curTab;

    // Start is called before the first frame update
    void Start()
    {
        RefreshView();
    }

    void RefreshView()
    {
        var tabContent = transform.Find("Tab").GetComponent<AutoListVC>();
        tabContent.Clear();
        foreach (var item in rankItems)
        {
            var node = tabContent.BuildNode();
            node.Find("Title").GetComponent<Text>().text = item.title;
            // Picks the first entry whose tab matches curTab, or the very first entry when curTab
            // is null. Assigning curTab here stops later entries from matching unless two entries
            // share a tab name. Example: with curTab null, the first arena entry is selected and
            // its table is loaded.
            if (curTab == null || curTab == item.tab)
            {
                curTab = item.tab;
                node.GetComponent<Toggle>().isOn = true;
                RefreshTable(item);
            }
            // The listener is added only after isOn was set, so the initial selection does not
            // fire it and load the same table a second time.
            node.GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    RefreshTable(item);
                }
            });
        }
    }

    /// <summary>
    /// Declared async void, so callers cannot await it; a failed query is only logged and leaves
    /// the previously drawn rows on screen.
    /// </summary>
    async void RefreshTable(RankItem item)
    {
        var query = new ParseQuery<ParseObject>(item.table)
            .WhereNotEqualTo("IsDebug", true)
            .WhereEqualTo("Server", GameData.Shared.serverId);
        // NPC rows join the player rows whatever their Server or IsDebug values are.
        var npcQuery = new ParseQuery<ParseObject>(item.table)
            .WhereEqualTo("isNpc", true);
        // Takes the union of both queries, sorts it descending by orderBy with ties broken by
        // thenBy, and keeps at most ten rows.
        var bigQuery = query.Or(npcQuery)
            .OrderByDescending(item.orderBy)
            .ThenByDescending(item.thenBy)
            .Limit(10);
        List<ParseObject> pObjs = null;
        try
        {
            pObjs = (await bigQuery.FindAsync()).ToList();
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

        if (pObjs == null) return;

        // Both layouts are hidden first, then only the child named by item.content is shown,
        // because arena and GameData rankings use different row templates.
        transform.Find("Teams/Content").gameObject.SetActive(false);
        transform.Find("Teams/Content2").gameObject.SetActive(false);
        var parent = transform.Find("Teams/" + item.content);
        parent.gameObject.SetActive(true);
        var teamsList = parent.GetComponent<AutoListVC>();
        teamsList.Clear();
        // Rows arrive in ranking order, so incrementing before each row numbers them 1 up to at
        // most 10.
        var rank = 0;
        foreach (var pObj in pObjs)
        {
            rank++;
            var teamNode = teamsList.BuildNode();
            //阵容
            string teamData = null;
            pObj.TryGetValue("teamData", out teamData);
            var team = teamData != null ? DeserializeTeam(teamData) : null;
            if (team != null)
            {
                var heroId = pObj.Get<string>("heroId");
                var rolesList = teamNode.Find("Roles").GetComponent<AutoListVC>();
                rolesList.Clear();
                foreach (var role in team)
                {
                    var roleNode = rolesList.BuildNode();
                    // Empty team slots are stored as null. They keep a quality-0 frame with the
                    // picture, name and level hidden, so the other slots stay in position.
                    if (role != null)
                    {
                        roleNode.GetComponent<Image>().color = GameData.QualityColors[role.quality];
                        TransformUtil.ImageCenterCrop(roleNode.Find("Image"), "Role/" + role.image);
                        roleNode.Find("Name").GetComponent<Text>().text = role.name;
                        roleNode.Find("Level").GetComponent<Text>().text = string.Format("Lv{0}", role.level);

                        roleNode.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            RoleInfoVC.Create(transform, role, false, true);
                        });
                    }
                    else
                    {
                        roleNode.GetComponent<Image>().color = GameData.QualityColors[0];
                        roleNode.Find("Image").gameObject.SetActive(false);
                        roleNode.Find("Name").gameObject.SetActive(false);
                        roleNode.Find("Level").gameObject.SetActive(false);
                    }
                }
            }
            //Msg
            var msgList = teamNode.Find("Msg").GetComponent<AutoListVC>();
            msgList.Clear();
            foreach (var key in item.keys)
            {
                var msgNode = msgList.BuildNode();
                // A stored field wins even for "rank". The computed position is shown only when no
                // such field exists, and any other missing key gets an empty cell so the columns
                // stay aligned.
                if (pObj.ContainsKey(key))
                {
                    msgNode.GetComponent<Text>().text = titleByKey(key, pObj);
                }
                else if (key == "rank")
                {
                    msgNode.GetComponent<Text>().text = string.Format("第{0}名", rank).ColorStr(Color.yellow);
                }
                else
                {
                    msgNode.GetComponent<Text>().text = "";
                }
            }

        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Returns null instead of a team when any "$type" property anywhere in the JSON is not a
    /// string, cannot be resolved by System.Type.GetType, or fails IsGameType. Only after every
    /// such name passes is the token deserialized with TypeNameHandling.Auto, which lets those
    /// names choose the concrete classes.
    /// </summary>
    Role[] DeserializeTeam(string teamData)
    {
        var token = JToken.Parse(teamData);
        if (token is JContainer container)
        {
            foreach (var prop in container.Descendants().OfType<JProperty>())
            {
                if (prop.Name != "$type") continue;
                if (prop.Value.Type != JTokenType.String) return null;
                System.Type type;
                try
                {
                    type = System.Type.GetType((string)prop.Value, false);
                }
                catch (System.Exception)
                {
                    return null;
                }
                if (!IsGameType(type)) return null;
            }
        }
        var serializer = JsonSerializer.Create(new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
        return token.ToObject<Role[]>(serializer);
    }

    /// <summary>
    /// Accepts primitives, strings, arrays whose element type passes, closed generics whose
    /// arguments all pass, and any type from Role's assembly. Example: List&lt;Role&gt; passes
    /// because its only argument, Role, passes; a null from an unresolved name fails.
    /// </summary>
    bool IsGameType(System.Type type)
    {
        if (type == null) return false;
        if (type.IsPrimitive || type == typeof(string)) return true;
        if (type.IsArray) return IsGameType(type.GetElementType());
        if (type.IsGenericType && !type.IsGenericTypeDefinition) return type.GetGenericArguments().All(IsGameType);
        return type.Assembly == typeof(Role).Assembly;
    }

    /// <summary>
    /// Lowercase keys come from the arena tables and capitalised keys from GameData, so both
    /// spellings share one case. Keys with no case, such as heroName or Name, fall back to the raw
    /// value's ToString.
    /// </summary>
    string titleByKey(string key, ParseObject pObj)
    {
        switch (key)
        {
            case "grade":
                return "段位：" + GameData.ArenaGradeNames[pObj.Get<int>(key)];
            case "score":
                return "胜点：" + pObj.Get<int>(key);
            case "winTimes":
                return "胜利次数：" + pObj.Get<int>(key);
            case "vipLevel":
            case "Vip":
                return string.Format("VIP{0}", pObj.Get<int>(key)).ColorStr(GameData.QualityColors[5]);
            case "heroLevel":
            case "Level":
                return string.Format("等级：Lv{0}", pObj.Get<int>(key));
            case "city":
            case "City":
                return "城市：" + pObj.Get<string>(key);
            case "date":
            case "Date":
                return pObj.Get<System.DateTime>(key).ToString("yyyy年MM月dd日");
            case "gold":
                return string.Format("水晶：{0}", pObj.Get<int>(key)).ColorStr(GameData.QualityColors[4]);
            case "coin":
                return string.Format("钻石：{0}", pObj.Get<int>(key)).ColorStr(GameData.QualityColors[2]);
            case "teamPower":
            case "Power":
                return "战力：" + StringUtil.FormatNum(pObj.Get<int>(key));
            case "WuDangPaiBabel":
                return string.Format("第{0}层", pObj.Get<int>(key));
            default:
                return pObj[key].ToString();
        }
    }

    RankItem[] rankItems = new RankItem[] {
        new RankItem {title = "王者赛区",content = "Content", tab = ArenaVC.Items[0].name, table = ArenaVC.Items[0].name, orderBy = "grade", thenBy = "score", keys = new List<string> {"rank","heroName","vipLevel","grade","score","winTimes","teamPower"} },
        new RankItem {title = "策略赛区",content = "Content", tab = ArenaVC.Items[1].name, table = ArenaVC.Items[1].name, orderBy = "grade", thenBy = "score", keys =new List<string> {"rank","heroName","vipLevel","grade","score","winTimes","teamPower"} },
        new RankItem {title = "1v1赛区",content = "Content", tab = ArenaVC.Items[2].name, table = ArenaVC.Items[2].name, orderBy = "grade", thenBy = "score", keys =new List<string> {"rank","heroName","vipLevel","grade","score","winTimes","teamPower"} },
        new RankItem {title = "等级",content = "Content2", tab = "Level", table = "GameData", orderBy = "Level", thenBy = "Power", keys =new List<string> {"rank","Name","Level","Power","Vip","City","Date"} },
        new RankItem {title = "战力",content = "Content2", tab = "Power", table = "GameData", orderBy = "Power", thenBy = "Level", keys =new List<string> {"rank","Name","Level","Power","Vip","City","Date"} },
        new RankItem {title = "城市进度",content = "Content2", tab = "City", table = "GameData", orderBy = "BattleIndex", thenBy = "Power", keys =new List<string> {"rank","Name","Level","Power","Vip","City","Date"} },
        new RankItem {title="通天塔",content = "Content2", tab = "Babel", table = "GameData", orderBy = "WuDangPaiBabel", thenBy = "Power", keys =new List<string> {"rank","Name","Level","Power","Vip","WuDangPaiBabel","Date"} },
    };
    /// <summary>
    /// One ranking tab: title is its caption, tab is the id compared with curTab, and table is the
    /// Parse class queried. orderBy and thenBy are the descending sort columns, keys are the
    /// columns shown per row, and content names the child of Teams used as the row layout.
    /// </summary>
    class RankItem
    {
        public string title;
        public string tab;
        public string table;
        public string orderBy;
        public string thenBy;
        public List<string> keys;
        public string content;
    }
}
