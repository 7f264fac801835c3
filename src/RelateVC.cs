/*
 * Lists the bonds in relates, each with its team count, requirement text and skill description,
 * sorted by description. relates must be filled before Start runs, because Start builds the rows
 * from it once and RefreshView only redraws them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RelateVC : MonoBehaviour
{
    // 已获得的羁绊
    public Dictionary<string, List<Role>> relates = new Dictionary<string, List<Role>>();
    private List<ShowItem> showItems = new List<ShowItem>();

    // Start is called before the first frame update
    private void Start()
    {
        // Each key is a relate id looked up in DataManager, and the number of roles under it is
        // the team count shown.
        foreach (string key in relates.Keys)
        {
            RelateItem item = Singleton<DataManager>.Shared.RelateById(key);
            ShowItem showItem = new ShowItem();
            showItem.name = item.name;
            int count = relates[key].Count;
            showItem.num = string.Format("队伍：{0}", count);
            string request = "要求：";
            int skillLevel = 0;
            // skillLevel is the level passed to CreateSkill. When it is 0, no skill text is made
            // and desc stays "".
            request += Singleton<DataManager>.Shared.GetRelateRequest(item, count, out skillLevel) + " ";
            showItem.request = request;
            if (skillLevel > 0)
            {
                Skill skill = Singleton<DataManager>.Shared.CreateSkill(item.skill, skillLevel);
                showItem.desc = skill.Desc();
            }
            showItems.Add(showItem);
        }
        // Compares right to left, so the order is descending; items without a skill keep desc ""
        // and so sort after all non-empty descriptions.
        showItems.Sort((ShowItem left, ShowItem right) =>
        {
            return right.desc.CompareTo(left.desc);
        });
        RefreshView();
    }

    public void RefreshView()
    {
        AutoListVC autoList = transform.Find("List/Content").GetComponent<AutoListVC>();
        autoList.Clear();
        foreach (ShowItem showItem in showItems)
        {
            Transform node = autoList.BuildNode();
            node.Find("Name").GetComponent<Text>().text = showItem.name;
            node.Find("Num").GetComponent<Text>().text = showItem.num;
            node.Find("Request").GetComponent<Text>().text = showItem.request;
            node.Find("Desc").GetComponent<Text>().text = showItem.desc;
        }
    }

    private class ShowItem
    {
        public string name;
        public string num;
        public string request;
        /// <summary>
        /// The "" default keeps the sort from calling CompareTo on a null desc.
        /// </summary>
        public string desc = "";
    }
}
