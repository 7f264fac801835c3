/*
 * Popup for choosing roles to dispatch against a list of requests, each asking for a minimum
 * quality and a relate id. RefreshView lists team members and then bag roles that are not in
 * usedRoles and match at least one request; toggling a row adds the role to selects or removes it,
 * up to the number of requests. RefreshRequestView works out which requests the selection covers
 * and rebinds OK, which passes selects to resultDelegate only when every request is covered.
 * Create sets the fields that Start then reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static WantedModel.QuestItem;

// 选择已转职角色弹窗
public class RoleSelectVC : MonoBehaviour
{
    /// <summary>
    /// Each request is filled by exactly one role, as the " x 1" label shows.
    /// </summary>
    private List<RequestItem> requests;
    private HashSet<Role> selects = new HashSet<Role>();

    // 已占用的队员
    private HashSet<string> usedRoles = new HashSet<string>();

    private ResultDelegate resultDelegate;

    private string title;

    // Start is called before the first frame update
    private void Start()
    {
        RefreshView();
        AddAction();
    }

    public static void Create(Transform parent, string title, List<RequestItem> requests, HashSet<string> usedRoles, ResultDelegate resultDelegate)
    {
        RoleSelectVC roleSelectVC = TransformUtil.BuildPrefab(parent, "Prefab/RoleSelectPanel", true).GetComponent<RoleSelectVC>();
        roleSelectVC.title = title;
        roleSelectVC.requests = requests;
        // The caller's set is kept as is; ids in it are left out of the list.
        roleSelectVC.usedRoles = usedRoles;
        roleSelectVC.resultDelegate = resultDelegate;
    }

    private void RefreshView()
    {
        transform.Find("Title/Text").GetComponent<Text>().text = title;
        RefreshRequestView();
        AutoListVC autoList = transform.Find("List/Content").GetComponent<AutoListVC>();
        autoList.Clear();
        GameData gameData = GameData.Shared;

        // Team slots may be null and are skipped.
        foreach (Role item in gameData.teams)
        {
            if (item != null && !usedRoles.Contains(item.id))
            {
                bool found = false;
                foreach (RequestItem request in requests)
                {
                    // relates is matched by value, and a role is listed if it meets any single
                    // request.
                    if (item.quality >= request.quality && item.relates.ContainsValue(request.relateId))
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    Transform node = autoList.BuildNode();
                    RefreshNode(node, item);
                }
            }
        }

        // Bag roles use the same filter and are appended after the team roles in the same list.
        foreach (Role item in gameData.hero.roleBag.roles)
        {
            if (item != null && !usedRoles.Contains(item.id))
            {
                bool found = false;
                foreach (RequestItem request in requests)
                {
                    if (item.quality >= request.quality && item.relates.ContainsValue(request.relateId))
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    Transform node = autoList.BuildNode();
                    RefreshNode(node, item);
                }
            }
        }
    }

    private void RefreshNode(Transform node, Role role)
    {
        node.GetComponent<Image>().color = GameData.QualityColors[role.quality];
        node.Find("Name").GetComponent<Text>().text = string.Format("{0} Lv{1}", role.name, role.level);
        string relatesStr = "";
        foreach (string relateId in role.relates.Values)
        {
            RelateItem relate = Singleton<DataManager>.Shared.RelateById(relateId);
            relatesStr += relate.name + "\n";
        }
        node.Find("Relate").GetComponent<Text>().text = relatesStr;
        node.Find("Realm").GetComponent<Text>().text = role.Realm > 0 ? GameData.RealmTexts[role.Realm] : "";
        Transform imageNode = node.Find("Image");
        imageNode.name = "RoleImage";
        TransformUtil.ImageCenterCrop(imageNode, "Role/" + role.image);
        node.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn)
        {
            node.Find("Select").gameObject.SetActive(isOn);
            if (isOn)
            {
                // When the cap is hit, setting isOn to false fires this listener again with false;
                // it then hides the mark and, since the role was never added, skips the refresh.
                if (selects.Count >= requests.Count)
                {
                    ToastUtil.Show(transform, "派遣伙伴数量已满");
                    node.GetComponent<Toggle>().isOn = false;
                }
                else
                {
                    selects.Add(role);
                    RefreshRequestView();
                }
            }
            else
            {
                if (selects.Contains(role))
                {
                    selects.Remove(role);
                    RefreshRequestView();
                }
            }
        });
    }

    // 刷新需求
    private void RefreshRequestView()
    {
        AutoListVC autoList = transform.Find("Request/Content").GetComponent<AutoListVC>();
        autoList.Clear();
        // Pairs requests with selected roles first-fit in request order, each role covering at
        // most one request. Example: request A (quality 2, relate X) and request B (quality 1, X),
        // with selected r1 (quality 3, X) and r2 (quality 1, X); r2 fails A, so A takes r1 and B
        // takes r2, and both are covered.
        HashSet<Role> checks = new HashSet<Role>();
        foreach (RequestItem request in requests)
        {
            Transform node = autoList.BuildNode();
            RelateItem relate = Singleton<DataManager>.Shared.RelateById(request.relateId);
            node.Find("Name").GetComponent<Text>().text = StringUtil.ColorStr(GameData.QualityTexts[request.quality] + "品质" + relate.name, GameData.QualityColors[request.quality]) + " x 1";
            node.Find("Image").gameObject.SetActive(false);
            foreach (Role role in selects)
            {
                if (!checks.Contains(role) && role.quality >= request.quality && role.relates.ContainsValue(request.relateId))
                {
                    node.Find("Image").gameObject.SetActive(true);
                    checks.Add(role);
                    break;
                }
            }
        }
        transform.Find("Ok").GetComponent<Image>().color = checks.Count == requests.Count ? ColorUtil.HexToColor("#82B72B") : Color.grey;
        // This runs on every toggle change, so the old listener is removed; otherwise OK would
        // fire once per past refresh, each with a stale checks set.
        transform.Find("Ok").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("Ok").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            if (checks.Count == requests.Count)
            {
                // The live selects set is handed over directly.
                resultDelegate?.Invoke(true, selects);
                Destroy(gameObject);
            }
            else
            {
                ToastUtil.Show(transform, "未满足" + title + "要求");
            }
        });
    }

    // 添加按钮方法
    private void AddAction()
    {
        transform.Find("Cancel").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            Destroy(gameObject);
        });
    }

    public delegate void ResultDelegate(bool result, HashSet<Role> selects);
}
