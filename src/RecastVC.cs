/*
 * Runs the equipment recast screen, which lists gear worn by team and bag roles plus loose armor
 * in the bag. It shows the selected piece's skills with their recast costs and lets the player pay
 * to swap one skill for a randomly drawn one. The selection is shared through selectArmor:
 * clicking a node sets it and RefreshInfo redraws the info panel from it. A skill's Recast button
 * charges the costs, counts the attempt and opens the SkillSelect dialog through RecastSkill.
 * Opening and closing the screen each advance the game clock by one hour, and closing also saves
 * game data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static RandomUtil;

public class RecastVC : MonoBehaviour
{
    public CityModel city;

    /// <summary>
    /// Stays null until a node is clicked; RefreshInfo and RecastSkill read it without a null
    /// check.
    /// </summary>
    Armor selectArmor;

    // Start is called before the first frame update
    void Start()
    {
        RefreshEquip();
        RefreshBag();
        RefreshPreview();
        // Keeps the bag list current when items change elsewhere; OnDestroy removes this observer
        // again.
        Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.RefreshBag, RefreshBag);
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
        var taskName = transform.Find("Title").Find("Text").GetComponent<Text>().text;
        GameData.Shared.hero.UpdateTask(transform.root, city.item.name, taskName);
    }

    private void OnDestroy()
    {
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.RefreshBag, RefreshBag);
        GameData.Save();
    }

    /// <summary>
    /// Worn gear is listed in team order, then bag-role order, with the weapon before the armor;
    /// null team slots and empty equipment slots are skipped.
    /// </summary>
    void RefreshEquip()
    {
        var list = transform.Find("Equip").Find("List").Find("Content").GetComponent<AutoListVC>();
        list.Clear();
        foreach (var role in GameData.Shared.teams)
        {
            if (role != null)
            {
                if (role.weapon != null) RefreshNode(list.BuildNode(), role.weapon, true);
                if (role.armor != null) RefreshNode(list.BuildNode(), role.armor, true);
            }
        }

        foreach (var role in GameData.Shared.hero.roleBag.roles)
        {
            if (role.weapon != null) RefreshNode(list.BuildNode(), role.weapon, true);
            if (role.armor != null) RefreshNode(list.BuildNode(), role.armor, true);
        }
    }

    void RefreshBag(NotifyEvent evt = null)
    {
        var list = transform.Find("Bag").Find("List").Find("Content").GetComponent<AutoListVC>();
        list.Clear();
        foreach (var item in GameData.Shared.hero.bag.items)
        {
            if (item is Armor)
            {
                RefreshNode(list.BuildNode(), (Armor)item, false);
            }
        }
    }

    void RefreshNode(Transform node, Armor armor, bool isEquip)
    {
        node.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[armor.quality];
        node.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + armor.icon);
        node.Find("Name").GetComponent<Text>().text = armor.name;
        node.Find("Level").GetComponent<Text>().text = string.Format("Lv{0}", armor.level);
        node.Find("Num").GetComponent<Text>().text = "";
        var toggle = node.GetComponent<Toggle>();
        // Rebuilt nodes still show the current selection, because the toggle state is a reference
        // comparison with selectArmor.
        toggle.isOn = selectArmor == armor;
        toggle.onValueChanged.RemoveAllListeners();
        toggle.onValueChanged.AddListener((bool isOn) =>
        {
            // While the SkillSelect dialog is open the selection is frozen, so the skill being
            // recast still belongs to the armor on display.
            if (!transform.Find("SkillSelect").gameObject.activeSelf)
            {
                selectArmor = armor;
                RefreshInfo();
            }
        });
    }

    void RefreshRecastTimes()
    {
        // Shows the limit message once RecastTimes reaches MaxRecastTimes; otherwise it shows a
        // count such as 可重铸（2/5） for 2 of 5 used.
        transform.Find("Info/RecastTimes").GetComponent<Text>().text = selectArmor.RecastTimes >= selectArmor.MaxRecastTimes() ? "已到达重铸上限" : string.Format("可重铸（{0}/{1}）", selectArmor.RecastTimes, selectArmor.MaxRecastTimes());
    }

    void RefreshInfo()
    {
        transform.Find("Info/Bg").GetComponent<Image>().color = GameData.QualityColors[selectArmor.quality];
        transform.Find("Info/Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + selectArmor.icon);
        transform.Find("Info/Name").GetComponent<Text>().text = selectArmor.name + " Lv" + selectArmor.level;
        transform.Find("Info/Score").GetComponent<Text>().text = string.Format("评分{0}", selectArmor.score);
        transform.Find("Info/Desc").GetComponent<Text>().text = selectArmor.desc;
        transform.Find("Info/Type").GetComponent<Text>().text = selectArmor.isWeapon ? "武器" : "防具";
        RefreshRecastTimes();
        var qualityText = transform.Find("Info/Quality").GetComponent<Text>();
        qualityText.color = GameData.QualityColors[selectArmor.quality];
        qualityText.text = GameData.QualityTexts[selectArmor.quality];
        transform.Find("Info/Att").GetComponent<Text>().text = (selectArmor.Hp > 0 ? string.Format("生命 + {0} ", selectArmor.Hp) : "")
            + (selectArmor.Ap > 0 ? string.Format("攻击 + {0}", selectArmor.Ap) : "");
        var content = transform.Find("Info/SkillDesc/Content").GetComponent<AutoListVC>();
        content.Clear();
        for (var i = 0; i < selectArmor.skills.Count; i++)
        {
            var index = i;
            var skill = selectArmor.skills[i];
            var node = content.BuildNode();
            node.Find("Title").GetComponent<Text>().text = skill.Title();
            node.Find("Quality").gameObject.SetActive(skill is GroupSkill);
            node.Find("Lock").gameObject.SetActive(!skill.canRecast);
            node.Find("Desc").GetComponent<Text>().text = skill.Desc();
            // The hint for slot i quotes forge level i * SkillActiveLevel, so slot 2 quotes twice
            // that constant.
            node.Find("Unlock").GetComponent<Text>().text = selectArmor.isSkillActive(i) ? "" : string.Format(" (锻造{0}级解锁)", i * Armor.SkillActiveLevel);
            // costs[0] is paid through hero.Cost and costs[1] is an item removed from the bag;
            // both depend on the skill's level.
            var costs = selectArmor.RecastCost(skill.level);
            node.Find("Cost").gameObject.SetActive(selectArmor.RecastTimes < selectArmor.MaxRecastTimes());
            node.Find("Cost").GetComponent<CostVC>().Init(costs[0].id, costs[0].Num, "", 0);
            node.Find("Cost2").gameObject.SetActive(selectArmor.RecastTimes < selectArmor.MaxRecastTimes());
            CostVC costVC = node.Find("Cost2").GetComponent<CostVC>();
            costVC.Init(costs[1].id, costs[1].Num, "", 0);
            node.Find("Recast").gameObject.SetActive(selectArmor.RecastTimes < selectArmor.MaxRecastTimes());
            node.Find("Recast").GetComponent<Button>().onClick.AddListener(() =>
            {
                if (skill.canRecast)
                {
                    if (selectArmor.RecastTimes >= selectArmor.MaxRecastTimes())
                    {
                        ToastUtil.Show(transform, "当前装备已重铸到最大次数，不可再重铸了！");
                    }
                    else
                    {
                        // costVC watches costs[1], so the item is checked first. hero.Cost then
                        // deducts costs[0], and the item is removed only if that succeeded. A
                        // shortage of either resource leaves both untouched.
                        if (costVC.isEnough)
                        {
                            if (GameData.Shared.hero.Cost(costs[0].id, costs[0].Num))
                            {
                                GameData.Shared.hero.bag.Remove(costs[1], costs[1].Num);
                                // The attempt is counted and paid for before any result is chosen,
                                // so closing the dialog with Giveup still uses up that recast.
                                selectArmor.RecastTimes++;
                                RefreshInfo();
                                RecastSkill(index);
                            }
                            else
                            {
                                ToastUtil.Show(transform, "金钱不足！");
                            }
                        }
                        else
                        {
                            ToastUtil.Show(transform, costVC.product.name + "不足！");
                        }
                    }
                }
                else
                {
                    ToastUtil.Show(transform, "此技能无法重铸！");
                }
            });
        }

    }
    /// <summary>
    /// Wires the Preview button to toggle the panel, fills the panel with every recastable attack
    /// and defense skill, then rebuilds the layout and hides it.
    /// </summary>
    void RefreshPreview()
    {
        transform.Find("Preview").GetComponent<Button>().onClick.AddListener(() =>
        {
            var panel = transform.Find("PreviewPanel").gameObject;
            panel.SetActive(!panel.activeSelf);
        });
        var previewList = transform.Find("PreviewPanel/List/Content").GetComponent<AutoListVC>();
        previewList.Clear();
        RefreshPreViewList(previewList.BuildNode(), "攻击技能：", Skill.Type_Attack);
        RefreshPreViewList(previewList.BuildNode(), "防御技能：", Skill.Type_Defense);
        LayoutRebuilder.ForceRebuildLayoutImmediate(previewList.transform as RectTransform);
        transform.Find("PreviewPanel").gameObject.SetActive(false);
    }

    void RefreshPreViewList(Transform node, string tip, int type)
    {
        node.Find("Tip").GetComponent<Text>().text = tip;
        var skillsList = node.Find("Skills").GetComponent<AutoListVC>();
        skillsList.Clear();
        foreach (var skill in Singleton<DataManager>.Shared.skillData.list)
        {
            if (skill.canRecast && skill.type == type)
            {
                var skillNode = skillsList.BuildNode();
                // The colour channels are 1, 0.25 and a random fraction of about 0.25 to 1,
                // shuffled by RandomSort. Each chip therefore gets one full channel and one dim
                // one; for example, the order 0.25, 1, 0.6 gives a mostly green chip.
                var colors = new List<float> { 1, 0.25f, RandomUtil.Rand(25, 100) / 100.0f };
                colors = RandomSort(colors);
                skillNode.GetComponent<Image>().color = new Color(colors[0], colors[1], colors[2]);
                skillNode.Find("Text").GetComponent<Text>().text = skill.name;
                skillNode.GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) =>
                {
                    if (isOn)
                    {
                        // Previews show the skill at Skill.LevelMax, not at the level a recast
                        // would produce.
                        var recastSkill = Singleton<DataManager>.Shared.CreateSkill(skill.id, Skill.LevelMax);
                        transform.Find("PreviewPanel/Title").GetComponent<Text>().text = recastSkill.Title();
                        transform.Find("PreviewPanel/Desc").GetComponent<Text>().text = recastSkill.Desc();
                    }
                });
            }
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(skillsList.transform as RectTransform);
    }

    /// <summary>
    /// Draws replacement candidates for the skill at index and shows them in SkillSelect. Ok
    /// overwrites that slot and closes the dialog, Recast pays again and redraws, and Giveup closes
    /// the dialog and keeps the old skill.
    /// </summary>
    void RecastSkill(int index)
    {
        var ids = Singleton<DataManager>.Shared.GetSkillIdStr(selectArmor.isWeapon ? Skill.Type_Attack : Skill.Type_Defense, true);
        foreach (var ownedSkill in selectArmor.skills)
        {
            // Removing each owned skill's "dataId,1," entry from the pool keeps skills the armor
            // already has, including the one being replaced, out of the draw.
            ids = StringUtil.RemoveStr(ids, ownedSkill.dataId + ",1,");
        }
        //技能二次确认
        var skill = selectArmor.skills[index];
        var alert = transform.Find("SkillSelect");
        alert.gameObject.SetActive(true);
        alert.Find("Tip").GetComponent<Text>().text = skill.Title() + " - 重铸结果";
        var listVC = alert.Find("Skills").GetComponent<AutoListVC>();
        listVC.Clear();
        // The callback runs once per drawn id, and each candidate is created at the old skill's
        // level, so a recast changes the effect but not the level.
        RandItems(ids, 3, 3, 1, 1, true, (string skillId, int _) =>
        {
            var newSkill = Singleton<DataManager>.Shared.CreateSkill(skillId, skill.level);
            var lastNode = listVC.BuildNode();
            lastNode.Find("Name").GetComponent<Text>().text = newSkill.Title();
            lastNode.Find("Desc").GetComponent<Text>().text = newSkill.Desc();
            lastNode.Find("Ok").GetComponent<Button>().onClick.AddListener(() =>
            {
                selectArmor.skills[index] = newSkill;
                RefreshInfo();
                alert.gameObject.SetActive(false);
                ToastUtil.Show(transform, "重铸成功！");
            });
        });
        var costs = selectArmor.RecastCost(skill.level);
        alert.Find("Cost").gameObject.SetActive(selectArmor.RecastTimes < selectArmor.MaxRecastTimes());
        alert.Find("Cost").GetComponent<CostVC>().Init(costs[0].id, costs[0].Num, "", 0);
        alert.Find("Cost2").gameObject.SetActive(selectArmor.RecastTimes < selectArmor.MaxRecastTimes());
        CostVC costVC = alert.Find("Cost2").GetComponent<CostVC>();
        costVC.Init(costs[1].id, costs[1].Num, "", 0);
        alert.Find("Recast").gameObject.SetActive(selectArmor.RecastTimes < selectArmor.MaxRecastTimes());
        // The dialog object is reused on every call, so its listeners are cleared first; otherwise
        // one click would run every earlier handler.
        alert.Find("Recast").GetComponent<Button>().onClick.RemoveAllListeners();
        alert.Find("Recast").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Uses the same checks and charge order as the per-skill Recast button; a successful
            // charge recurses into RecastSkill to draw a fresh set.
            if (selectArmor.RecastTimes >= selectArmor.MaxRecastTimes())
            {
                ToastUtil.Show(transform, "当前装备已重铸到最大次数，不可再重铸了！");
            }
            else
            {
                if (costVC.isEnough)
                {
                    if (GameData.Shared.hero.Cost(costs[0].id, costs[0].Num))
                    {
                        GameData.Shared.hero.bag.Remove(costs[1], costs[1].Num);
                        selectArmor.RecastTimes++;
                        RefreshInfo();
                        RecastSkill(index);
                    }
                    else
                    {
                        ToastUtil.Show(transform, "金钱不足！");
                    }
                }
                else
                {
                    ToastUtil.Show(transform, costVC.product.name + "不足！");
                }
            }
        });
        alert.Find("Giveup").GetComponent<Button>().onClick.RemoveAllListeners();
        alert.Find("Giveup").GetComponent<Button>().onClick.AddListener(() =>
        {
            alert.gameObject.SetActive(false);
        });
    }
}
