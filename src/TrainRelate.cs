/*
 * Builds the relations tab for one role: one section per open relation type and a summary of
 * relations active across the teams. Each section lists that type's relation items as toggles.
 * Turning a toggle on records the selection and shows the linked skill's description at each
 * level. The Active button then activates the selected relation for free the first time; later
 * changes consume one item of the type's changeId. Every confirmed change rebuilds the tab with
 * RefreshInfoView.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

class TrainRelate
{
    TrainingVC vc;
    Transform transform;
    CityModel city;

    public TrainRelate(TrainingVC vc, CityModel city)
    {
        this.vc = vc;
        // All lookups are relative to the "Relate" child of the training view.
        this.transform = vc.transform.Find("Relate");
        this.city = city;
    }

    public void RefreshInfoView(Role role)
    {
        var autoListVC = transform.Find("List/Content").GetComponent<AutoListVC>();
        autoListVC.Clear();

        foreach (var item in Singleton<DataManager>.Shared.relateData.types)
        {
            if (item.isOpen)
            {
                RefreshNode(autoListVC.BuildNode(), item, role);
            }
        }

        // The summary is built from GameData.Shared.teams, not from the role; each entry shows the
        // relation name, how many members share it, and the next requirement.
        var relates = DataManager.Shared.GetRoleRelates(GameData.Shared.teams);
        string relateDesc = "羁绊：";
        foreach (var relateId in relates.Keys)
        {
            var relate = DataManager.Shared.RelateById(relateId);
            var count = relates[relateId].Count;
            relateDesc += string.Format("{0}({1})", relate.name, count);
            int next;
            relateDesc += DataManager.Shared.GetRelateRequest(relate, count, out next) + " ";
        }
        transform.Find("RelateDesc/Text").GetComponent<Text>().text = relateDesc;
        transform.Find("RelateDesc").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("RelateDesc").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The popup is created under the root canvas and receives the relates dictionary
            // captured at this refresh.
            var panel = TransformUtil.BuildPrefab(transform.root, "Prefab/RelatePanel", true).GetComponent<RelateVC>();
            panel.relates = relates;
        });
    }

    void RefreshNode(Transform node, RelateType typeItem, Role role)
    {
        // A null id means this relation type is not yet activated for the role, and the name falls
        // back to "无".
        var id = role.GetRelateId(typeItem.id);
        node.Find("Cur").GetComponent<Text>().text = StringUtil.ColorStr("当前" + typeItem.name + "：" + (DataManager.Shared.RelateById(id)?.name ?? "无"), typeItem.color);

        node.Find("Tip").GetComponent<Text>().text = StringUtil.ColorStr(typeItem.name + "羁绊列表", typeItem.color);
        // selectItem is shared by the toggle closures and the Active handler; it stays null until
        // some toggle turns on.
        RelateItem selectItem = null;
        var items = DataManager.Shared.RelatesByType(typeItem.id, true);
        var autoListVC = node.Find("List").GetComponent<AutoListVC>();
        autoListVC.Clear();
        foreach (var item in items)
        {
            var one = autoListVC.BuildNode();
            one.Find("Text").GetComponent<Text>().text = item.name;
            one.GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    selectItem = item;
                    string desc = "";
                    var skill = DataManager.Shared.CreateSkill(item.skill, 1);
                    if (skill != null)
                    {
                        var levels = item.levels;
                        // levels holds flat pairs: the even entry is the label and the odd entry
                        // is the skill level applied before describing it, so four entries give
                        // two lines.
                        for (int i = 0; i < levels.Length; i += 2)
                        {
                            skill.SetLevel(levels[i + 1]);
                            desc += string.Format("{0}：{1}\n", levels[i], skill.Desc());
                        }
                    }
                    node.Find("Desc").GetComponent<Text>().text = StringUtil.ColorStr(desc, typeItem.color);
                }
            });
            // Setting isOn after the listener is attached fires it for the current relation, which
            // pre-fills Desc and selectItem.
            one.GetComponent<Toggle>().isOn = (item.id == id);
        }

        // The change-item line is shown only after the relation is activated, because only then
        // does a change cost an item.
        node.Find("Use").gameObject.SetActive(id != null);
        // curNum is read once here, and the handler below uses this value until the next refresh.
        var curNum = GameData.Shared.hero.bag.GetNum(typeItem.changeId, 1);
        var product = DataManager.Shared.CreateProduct(typeItem.changeId, 1, 1);
        node.Find("Use/Name").GetComponent<Text>().text = StringUtil.ColorStr(string.Format("{0}({1}/1)", product.name, curNum), GameData.QualityColors[product.quality]);
        node.Find("Active/Text").GetComponent<Text>().text = id == null ? "激活" : typeItem.changeName;
        // The checks run in this order: a selection must exist; the first activation needs only a
        // confirmation; a later change needs at least one item and a different selection, then a
        // confirmation.
        node.Find("Active").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (selectItem != null)
            {
                if (id == null)
                {
                    var panel = AlertUtil.Show(transform, "激活" + typeItem.name, $"角色{typeItem.name}被激活后只能通过{product.name}修改，请谨慎选择！");
                    panel.okDelegate = () =>
                    {
                        role.UpdateRelate(typeItem.id, selectItem.id);
                        RefreshInfoView(role);
                        AlertUtil.Show(transform, "激活" + typeItem.name, $"恭喜！{role.name}已激活{typeItem.name}羁绊：【{selectItem.name}】");
                    };
                    return;
                }
                if (curNum <= 0)
                {
                    AlertUtil.Show(transform, typeItem.changeName, $"{product.name}不足!");
                    return;
                }
                if (id == selectItem.id)
                {
                    AlertUtil.Show(transform, typeItem.changeName, $"请选择其他要{typeItem.changeName}的{typeItem.name}！");
                    return;
                }
                var confirmPanel = AlertUtil.Show(transform, typeItem.changeName, $"确认{typeItem.changeName}为{selectItem.name}吗？");
                confirmPanel.okDelegate = () =>
                {
                    // One change item is removed before the relation is updated, and then the tab
                    // is rebuilt so the count and current name follow.
                    GameData.Shared.hero.bag.Remove(product, 1);
                    role.UpdateRelate(typeItem.id, selectItem.id);
                    RefreshInfoView(role);
                    AlertUtil.Show(transform, typeItem.changeName, $"恭喜！{role.name}已激活{typeItem.name}羁绊：【{selectItem.name}】");
                };
            }
            else
            {
                AlertUtil.Show(transform, "激活" + typeItem.name, $"请选择要激活的{typeItem.name}羁绊！");
            }
        });
    }

    void ChangeRelate(RelateItem selectItem, RelateType typeItem, Product product, Role role)
    {

    }

}
