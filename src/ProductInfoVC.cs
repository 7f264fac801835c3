/*
 * Shows one item's details in a prefab panel and wires its buttons to bag actions and to a
 * callback from whoever opened it. Create picks the armor or generic prefab and sets the product;
 * setAction must follow before Start, which reads showAction once to decide which buttons appear.
 * Both views first destroy any sibling named ProductInfoPanel and then take that name, keeping one
 * panel per parent. Equip, Replace and Takeoff always close the panel after the callback; direct
 * Use and Sale close it only once the item's count runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProductInfoVC : MonoBehaviour {
    /// <summary>
    /// Flags combine, so one panel can show several buttons; each check masks a single bit against
    /// None.
    /// </summary>
    [System.Flags]
    public enum Action : uint {
        None = 0x00,
        Use = 0x01,
        Equip = 0x02,
        Takeoff = 0x04,
        Replace = 0x08,
        Sale = 0x10,
    }

    public delegate void ActionDelegate(Action targetAction, Product product);

    public Product product;

    public Action showAction;

    private ActionDelegate actionDelegate;


    public static ProductInfoVC Create(Transform parent, Product product) {
        // Only the product is set here; Start reads showAction, so setAction has to run before it
        // for the buttons to match the caller.
        var infoPanel = TransformUtil.BuildPrefab(parent, product is Armor ? "Prefab/ArmorInfoPanel" : "Prefab/ProductInfoPanel");
        var script = infoPanel.GetComponent<ProductInfoVC>();
        script.product = product;
        return script;
    }

    // Start is called before the first frame update
    void Start() {
        if (this.product is Armor) {
            this.RefreshArmorView();
        } else {
            this.RefreshView();
        }
    }

    // Update is called once per frame
    void Update() {
    }

    public void setAction(Action showAction, ActionDelegate actionDelegate) {
        this.showAction = showAction;
        this.actionDelegate = actionDelegate;
    }

    private void RefreshView() {
        var infoPanelName = "ProductInfoPanel";
        // The lookup runs before this panel is renamed, so it finds a previous panel; renaming
        // first could make the panel find and destroy itself.
        var oldInfoPanel = this.transform.parent.Find(infoPanelName);
        if (oldInfoPanel != null) {
            Destroy(oldInfoPanel.gameObject);
        }
        this.transform.name = infoPanelName;
        this.transform.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[product.quality];
        this.transform.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + product.icon);
        this.transform.Find("Name").GetComponent<Text>().text = product.name;
        var qualityText = this.transform.Find("Quality").GetComponent<Text>();
        qualityText.color = GameData.QualityColors[product.quality];
        qualityText.text = GameData.QualityTexts[product.quality];
        this.transform.Find("Type").GetComponent<Text>().text = Product.TypeNames[product.type];
        this.transform.Find("Desc").GetComponent<Text>().text = product.desc;
        this.transform.Find("Cost").gameObject.SetActive((this.showAction & Action.Sale) != Action.None);
        // A negative CostNum marks an item that cannot be sold: the cost row says so and the Sale
        // button below stays hidden.
        if (product.costId != null) {
            this.transform.Find("Cost").GetComponent<CostVC>().Init(product.costId, product.CostNum, product.CostNum < 0 ? "不可出售" : "");
        }

        var actionNode = this.transform.Find("Action");

        var useNode = actionNode.Find("Use");
        useNode.gameObject.SetActive((this.showAction & Action.Use) != Action.None);
        useNode.GetComponent<Button>().onClick.AddListener(() => {
            // Items without a role target are used at once; on success the callback runs and the
            // panel closes when the stack is used up.
            if (!product.UseForRole()) {
                if (GameData.Shared.hero.bag.Use(this.transform, product)) {
                    this.actionDelegate?.Invoke(Action.Use, product);
                    if (this.product.Num == 0) {
                        Destroy(this.gameObject);
                    }
                }
            } else {
                // Role-targeted items instead reveal the team list, and tapping a role node
                // performs the use.
                useNode.Find("Text").GetComponent<Text>().text = "选择角色";
                this.transform.Find("Team").gameObject.SetActive(true);
            }
        });


        var saleNode = actionNode.Find("Sale");
        saleNode.gameObject.SetActive(product.CostNum >= 0 && (this.showAction & Action.Sale) != Action.None);
        saleNode.GetComponent<Button>().onClick.AddListener(() => {
            if (GameData.Shared.hero.bag.Remove(product)) {
                // One unit is paid out: the clone is set to Num 1 so the earned amount is a single
                // CostNum and the callback receives that unit, while closing depends on the
                // original's count after Remove.
                var sale = product.Clone();
                sale.Num = 1;
                GameData.Shared.hero.Earn(sale.costId, sale.CostNum * sale.Num);
                this.actionDelegate?.Invoke(Action.Sale, sale);
                if (this.product.Num <= 0) {
                    Destroy(this.gameObject);
                }
            }
        });
        // The team list is built now even though it stays hidden until a role-targeted Use is
        // pressed.
        this.RefreshTeam();
    }

    private void RefreshTeam() {
        var list = this.transform.Find("Team").GetComponent<AutoListVC>();
        list.Clear();
        foreach (var role in GameData.Shared.teams) {
            // Empty team slots are skipped.
            if (role == null) {
                continue;
            }
            var node = list.BuildNode();
            node.GetComponent<Image>().color = GameData.QualityColors[role.quality];
            TransformUtil.ImageCenterCrop(node.Find("Image"), "Role/" + role.image);
            node.Find("Name").GetComponent<Text>().text = role.name;

            // XiuWei items show realm progress and others show level experience, each replaced by
            // a capped label at its limit; this reruns after each successful use so the node's bar
            // stays current.
            UnityEngine.Events.UnityAction refreshExpAction = () => {
                node.Find("Level").GetComponent<Text>().text = $"Lv{role.level}";
                if (this.product.attId == "XiuWei") {
                    if (role.RealmExp < role.GetRealmExpMax()) {
                        node.Find("Exp").GetComponent<ExpVC>().Refresh("修为", role.RealmExp, role.GetRealmExpMax());
                    } else {
                        node.Find("Exp").GetComponent<ExpVC>().Limit("已圆满");
                    }
                } else {
                    if (role.level < GameData.LevelLimit) {
                        node.Find("Exp").GetComponent<ExpVC>().Refresh("", role.Exp, role.GetExpMax());
                    } else {
                        node.Find("Exp").GetComponent<ExpVC>().Limit("已满级");
                    }
                }
            };
            refreshExpAction();
            // Wired to both click and held press, so holding a role node keeps using the item;
            // failed uses change nothing.
            UnityEngine.Events.UnityAction useAction = () => {
                if (GameData.Shared.hero.bag.Use(this.transform, this.product, role)) {
                    refreshExpAction();
                    this.actionDelegate?.Invoke(Action.Use, product);
                }
            };
            node.GetComponent<LongPressVC>().onClick.AddListener(useAction);
            node.GetComponent<LongPressVC>().onKeepPress.AddListener(useAction);
        }
    }

    public void RefreshArmorView() {
        var infoPanelName = "ProductInfoPanel";
        var oldInfoPanel = this.transform.parent.Find(infoPanelName);
        if (oldInfoPanel != null) {
            Destroy(oldInfoPanel.gameObject);
        }
        this.transform.name = infoPanelName;
        var product = (Armor)this.product;

        this.transform.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[product.quality];
        this.transform.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + product.icon);
        this.transform.Find("Name").GetComponent<Text>().text = product.name + " Lv" + product.level;
        this.transform.Find("Score").GetComponent<Text>().text = $"评分{product.score}";
        this.transform.Find("Desc").GetComponent<Text>().text = product.desc;
        this.transform.Find("Type").GetComponent<Text>().text = product.isWeapon ? "武器" : "防具";
        var qualityText = this.transform.Find("Quality").GetComponent<Text>();
        qualityText.color = GameData.QualityColors[product.quality];
        qualityText.text = GameData.QualityTexts[product.quality];
        // Zero or negative stats are left out, so a line can be empty; the first line holds
        // current stats, the second growth.
        var att = $"{(product.Hp > 0 ? $"生命 + {product.Hp} " : "")}{(product.Ap > 0 ? $"攻击 + {product.Ap}" : "")}";
        att += $"\n{(product.HpAdd > 0 ? $"生命成长 + {product.HpAdd} " : "")}{(product.ApAdd > 0 ? $"攻击成长 + {product.ApAdd}" : "")}";
        this.transform.Find("Att").GetComponent<Text>().text = att;

        //Skills
        var skillList = this.transform.Find("SkillDesc").Find("Content").GetComponent<AutoListVC>();
        skillList.Clear();
        for (var i = 0; i < product.skills.Count; i++) {
            var skill = product.skills[i];
            var node = skillList.BuildNode();
            node.Find("Title").GetComponent<Text>().text = skill.Title();
            node.Find("Quality").gameObject.SetActive(skill is GroupSkill);
            // Lock shows on skills that cannot be recast and only explains that when tapped.
            node.Find("Lock").gameObject.SetActive(!skill.canRecast);
            node.Find("Lock").GetComponent<Button>().onClick.AddListener(() => {
                AlertUtil.Show(this.transform, "锁定", "此技能不可重铸！", true);
            });
            node.Find("Random").gameObject.SetActive(skill is RandomSkill);
            node.Find("Random").GetComponent<Button>().onClick.AddListener(() => {
                AlertUtil.Show(this.transform, "随机", "每次战斗前，该技能效果随机生成！", true);
            });
            node.Find("Desc").GetComponent<Text>().text = skill.Desc();
            // The unlock hint level matches the one Armor.isSkillActive checks.
            node.Find("Unlock").GetComponent<Text>().text = product.isSkillActive(i) ? "" : $" (锻造{i * Armor.SkillActiveLevel}级解锁)";
        }

        var actionNode = this.transform.Find("EquipPanel");
        var replaceNode = actionNode.Find("Replace").GetComponent<Button>();
        // Replace, Equip and Takeoff each pass the armor to the callback with their own flag, then
        // close the panel; which appear depends only on showAction.
        replaceNode.gameObject.SetActive((this.showAction & Action.Replace) != Action.None);
        replaceNode.onClick.AddListener(() => {
            this.actionDelegate?.Invoke(Action.Replace, product);
            Destroy(this.gameObject);
        });
        var equipNode = actionNode.Find("Equip").GetComponent<Button>();
        equipNode.gameObject.SetActive((this.showAction & Action.Equip) != Action.None);
        equipNode.onClick.AddListener(() => {
            this.actionDelegate?.Invoke(Action.Equip, product);
            Destroy(this.gameObject);
        });
        var takeoffNode = actionNode.Find("Takeoff").GetComponent<Button>();
        takeoffNode.gameObject.SetActive((this.showAction & Action.Takeoff) != Action.None);
        takeoffNode.onClick.AddListener(() => {
            this.actionDelegate?.Invoke(Action.Takeoff, product);
            Destroy(this.gameObject);
        });
    }
}
