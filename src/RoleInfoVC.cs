/*
 * Builds a role's detail panel from a prefab and redraws it from the role's data, with alerts for
 * skills, relations and buffs, two equipment slots and an optional skill transfer. Create
 * instantiates the prefab and calls Init, which stores the role and flags. setAction must come
 * before Start, because Start removes an older closable panel and calls RefreshView, which reads
 * showAction. Equipment changes go through the bag, set the role's slot, post RefreshPower and
 * redraw the whole panel before equipDelegate runs. Confirming a transfer calls actionDelegate,
 * adds realm experience to the chosen teammate and destroys the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using Newtonsoft.Json;

class RoleInfoVC: MonoBehaviour
{
    /// <summary>
    /// When the panel is not closable, popups open under this stored parent.
    /// </summary>
    private Transform parent;
    private Role role;

    /// <summary>
    /// canEquip gates the red dot and the bag actions in the equipment slots; canClose shows the
    /// Close button and decides where popups attach.
    /// </summary>
    private bool canEquip = true;
    private bool canClose = true;
    /// <summary>
    /// Bit flags for the buttons to show; SellRole shares ChuanGong's bit, so either name turns on
    /// the same transfer button.
    /// </summary>
    [Flags]
    public enum Action: uint {
        None = 0,
        Dissolve = 1 << 0, // dissolve
        ChuanGong = 1 << 1, // power
        SellRole = ChuanGong,
    }
    public Action showAction;
    public delegate void ActionDelegate(Action targetAction, Role role);
    /// <summary>
    /// Called with ChuanGong when a transfer is confirmed; it may be null, so it is invoked with
    /// ?..
    /// </summary>
    private ActionDelegate actionDelegate;
    public delegate void EquipDelegate();
    /// <summary>
    /// Invoked after each equip, replace or take-off, once the panel has been redrawn.
    /// </summary>
    public EquipDelegate equipDelegate;
    /// <summary>
    /// Create defaults canEquip to false, although the field starts out true, so callers that want
    /// equipment actions must pass it.
    /// </summary>
    public static RoleInfoVC Create(Transform parent, Role role, bool canEquip = false, bool canClose = true) {
        RoleInfoVC roleInfoVC = TransformUtil.BuildPrefab(parent, "Prefab/RoleInfoNode").GetComponent<RoleInfoVC>();
        roleInfoVC.Init(parent, role, canEquip, canClose);
        return roleInfoVC;
    }

    public void setAction(Action showAction, ActionDelegate actionDelegate) {
        this.showAction = showAction;
        this.actionDelegate = actionDelegate;
    }
    
    public void Init(Transform parent, Role role, bool canEquip = false, bool canClose = true) {
        this.parent = parent;
        this.role = role;
        this.canEquip = canEquip;
        this.canClose = canClose;
    }

    void Start()
    {
        // Only closable panels remove duplicates: an older sibling named RoleInfoNode is destroyed
        // and this panel takes that name, so a later panel under the same parent replaces it.
        if (canClose) {
            Transform existNode = transform.parent.Find("RoleInfoNode");
            if (existNode != null && existNode != transform) {
                Destroy(existNode.gameObject);
            }
            transform.name = "RoleInfoNode";
        }
        RefreshView();
    }

    public void RefreshView() {
        transform.Find("Name").GetComponent<Text>().text = role.name;
        transform.Find("Sex").GetComponent<Text>().text = role.isMale? "男" : "女";
        transform.Find("Sex").GetComponent<Text>().color = role.isMale? ColorUtil.HexToColor("#64FF61") : ColorUtil.HexToColor("#FF64E9");
        // Age is the difference in years only: current year 30 and birth year 12 show 18 whatever
        // the month. Age and birthday are both hidden when the birthday is default(DateTime).
        transform.Find("Age").GetComponent<Text>().text = string.Format("年龄：{0}", GameData.Shared.curDate.Year - role.birthday.Year);
        transform.Find("Age").gameObject.SetActive(role.birthday != default(DateTime));
        transform.Find("Birthday").GetComponent<Text>().text = role.birthday.ToString("生日：M月d日");
        transform.Find("Birthday").gameObject.SetActive(role.birthday != default(DateTime));
        // quality and Realm are indexes into lookup tables; Realm 0 hides the realm label.
        transform.Find("QualityPanel/Quality").GetComponent<Text>().text = GameData.QualityTexts[role.quality];
        transform.Find("QualityPanel/Quality").GetComponent<Text>().color = GameData.QualityColors[role.quality];
        transform.Find("QualityPanel/Realm").GetComponent<Text>().text = GameData.RealmTexts[role.Realm];
        transform.Find("QualityPanel/Realm").gameObject.SetActive(role.Realm > 0);

        transform.Find("Level").GetComponent<Text>().text = string.Format("Lv{0}", role.level);
        transform.Find("HP").GetComponent<Text>().text = "生命值：" + role.GetHpText();
        transform.Find("AP").GetComponent<Text>().text = "攻击力：" + role.GetApText();
        transform.Find("HpAdd").GetComponent<Text>().text = "生命成长：" + role.GetTotalHpAdd();
        transform.Find("ApAdd").GetComponent<Text>().text = "攻击成长：" + role.GetTotalApAdd();
        transform.Find("Power").GetComponent<Text>().text = "战斗力：" + role.Power();
        transform.Find("Score").GetComponent<Text>().text = string.Format("评分：{0}", role.Score());
        transform.Find("Talent").Find("Name").GetComponent<Text>().text = "天赋：" + (role.talentSkill?.Title() ?? "无");
        // RefreshView runs again after each equipment change, so listeners are cleared first;
        // otherwise each redraw would add another handler and another alert per click.
        transform.Find("Talent").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("Talent").GetComponent<Button>().onClick.AddListener(delegate() {
            // 显示天赋数据
            if (role.talentSkill != null) {
                AlertUtil.Show(transform, role.talentSkill.Title(), role.talentSkill.Desc());
            } else {
                AlertUtil.Show(transform, "天赋技能", "敬请期待！");
            }
        });
        transform.Find("Special/Name").GetComponent<Text>().text = "特殊：" + (role.specialSkill?.Title() ?? "无");
        transform.Find("Special").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("Special").GetComponent<Button>().onClick.AddListener(delegate() {
            // 显示特殊数据
            if (role.specialSkill != null) {
                AlertUtil.Show(transform, role.specialSkill.Title(), role.specialSkill.Desc());
            } else {
                AlertUtil.Show(transform, "特殊技能", "1、使用某些特殊道具可获得特殊技能\n2、特殊技能在进入战斗后激活\n3、特殊技能同一时间只能存在一个");
            }
        });
        
        TransformUtil.ImageCenterCrop(transform.Find("RoleBg/Image"), "Role/" + role.image);

        // 关系
        AutoListVC relateList = transform.Find("RoleBg/Relate").GetComponent<AutoListVC>();
        relateList.Clear();
        foreach (string rId in role.relates.Values) {
            Transform n = relateList.BuildNode();
            RelateItem rItem = DataManager.Shared.RelateById(rId);
            n.Find("Text").GetComponent<Text>().text = rItem.name;
            n.GetComponent<Button>().onClick.AddListener(delegate() {
                // 打开关系技能
                string content = "";
                Skill skill = DataManager.Shared.CreateSkill(rItem.skill, 1);
                // If no skill is created, no alert opens.
                if (skill != null) {
                    int[] levels = rItem.levels;
                    // levels holds flat pairs: the even index is the label shown and the odd index
                    // is the skill level. {2, 1, 4, 3} gives two lines: label 2 with the level 1
                    // text and label 4 with the level 3 text. An odd length makes levels[i + 1]
                    // throw.
                    for (int i = 0; i < levels.Length; i += 2) {
                        skill.SetLevel(levels[i + 1]);
                        content += string.Format("{0}：{1}\n", levels[i], skill.Desc());
                    }
                    AlertUtil.Show(transform, rItem.name, content);
                }
            });
        }

        // 经验
        transform.Find("Exp").GetComponent<ExpVC>().Refresh("经验", role.Exp, role.GetExpMax());

        // 动态buff
        AutoListVC buffList = transform.Find("BuffPanel").GetComponent<AutoListVC>();
        buffList.Clear();
        foreach (Buff buff in role.buffs) {
            // Inactive buffs are left out, and the layer count is shown only when it is above 1.
            if (buff.isActive) {
                Transform n = buffList.BuildNode();
                n.GetComponent<Button>().onClick.AddListener(delegate() {
                    AlertUtil.Show(transform, buff.Name(), buff.Desc());
                });
                n.Find("Name").GetComponent<Text>().text = StringUtil.ColorStr(buff.Name(), buff.isPositive ? Color.green : Color.red);
                n.Find("Layers").GetComponent<Text>().text = buff.layerNum > 1 ? buff.layerNum + "" : "";
            }
        }

        // 是否显示关闭按钮
        transform.Find("Close").gameObject.SetActive(canClose);
        
        // 传功
        transform.Find("Action/ChuanGong").gameObject.SetActive((showAction & Action.ChuanGong) != 0);
        // The button is visible when showAction has the ChuanGong bit. Each click toggles between
        // showing the team list with the label 选择角色 and hiding it with the label back to 传功.
        transform.Find("Action/ChuanGong").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("Action/ChuanGong").GetComponent<Button>().onClick.AddListener(delegate() {
            if (!transform.Find("Team").gameObject.activeSelf) {
                transform.Find("Action/ChuanGong/Text").GetComponent<Text>().text = "选择角色";
                RefreshTeam();
                transform.Find("Team").gameObject.SetActive(true);
            } else {
                transform.Find("Action/ChuanGong/Text").GetComponent<Text>().text = "传功";
                transform.Find("Team").gameObject.SetActive(false);
            }
        });

        // 武器防具
        RefreshArmorInfo(true);
        // One method serves both slots; isWeapon picks the role field and the node.
        RefreshArmorInfo(false);
    }

    // 刷新队伍展示
    private void RefreshTeam() {
        // The list is rebuilt each time it opens, so the realm experience shown is current.
        AutoListVC autoList = transform.Find("Team").GetComponent<AutoListVC>();
        autoList.Clear();
        // Empty team slots are null and get skipped, and so does the role that gives the transfer.
        foreach (Role teamRole in GameData.Shared.teams) {
            if (teamRole != null && teamRole != role) {
                Transform n = autoList.BuildNode();
                n.GetComponent<Image>().color = GameData.QualityColors[teamRole.quality];
                TransformUtil.ImageCenterCrop(n.Find("Image"), "Role/" + teamRole.image);
                n.Find("Name").GetComponent<Text>().text = teamRole.name;
                n.Find("Level").GetComponent<Text>().text = string.Format("Lv{0}", teamRole.level);
                // Teammates already at their realm experience cap show 已圆满. Clicking them shows
                // the bottleneck alert instead of offering the transfer.
                if (teamRole.RealmExp < teamRole.GetRealmExpMax()) {
                    n.Find("Exp").GetComponent<ExpVC>().Refresh("修为", teamRole.RealmExp, teamRole.GetRealmExpMax());
                } else {
                    n.Find("Exp").GetComponent<ExpVC>().Limit("已圆满");
                }
                n.GetComponent<Button>().onClick.AddListener(delegate() {
                    if (teamRole.RealmExp < teamRole.GetRealmExpMax()) {
                        // The amount is read when the teammate is clicked and captured by the
                        // confirm handler, so the figure in the alert is the one added.
                        int totalRealmExp = role.TotalRealmExp();
                        AlertUtil.Show(transform, "传功", "传功后将归还身上装备，指定队友将获得" + StringUtil.ColorStr(string.Format("{0}修为", totalRealmExp), Color.green) + "，但" + (role.isMale? "他" : "她") + "将离开队伍退隐山林，是否确定？").okDelegate = delegate() {
                            // actionDelegate runs first with the giving role; then the teammate
                            // gains the experience and the panel is destroyed.
                            actionDelegate?.Invoke(Action.ChuanGong, role); // 里面会remove
                            teamRole.RealmExp += totalRealmExp;
                            Destroy(gameObject);
                        };
                    } else {
                        AlertUtil.Show(transform, "传功", "当前角色修为已达到瓶颈，请到【训练所】中突破到新境界！");
                    }
                });
            }
        }
    }

    // 刷新武器防具
    private void RefreshArmorInfo(bool isWeapon) {
        // armor may be null; the empty branch resets the slot to the quality 0 colour and a plain
        // label.
        Armor armor = isWeapon ? role.weapon : role.armor;
        Transform n = transform.Find(isWeapon? "Weapon" : "Armor");
        if (armor != null) {
            n.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[armor.quality];
            n.Find("Icon").GetComponent<Image>().gameObject.SetActive(true);
            n.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + armor.icon);
            n.Find("Name").GetComponent<Text>().text = armor.name;
            n.Find("Level").GetComponent<Text>().text = string.Format("Lv{0}", armor.level);
        } else {
            n.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[0];
            n.Find("Icon").GetComponent<Image>().gameObject.SetActive(false);
            n.Find("Name").GetComponent<Text>().text = isWeapon? "武器" : "防具";
            n.Find("Level").GetComponent<Text>().text = "";
        }
        // The red dot shows only when equipping is allowed and RedModel flags this armor, which
        // may be null.
        n.Find("Red").GetComponent<Image>().gameObject.SetActive(canEquip && RedModel.Shared.RedArmor(armor));

        Button btn = n.GetComponent<Button>();
        // The handler captures armor and isWeapon from this call; clearing listeners keeps one
        // handler per slot across redraws.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(delegate() {
            if (armor != null) {
                // Popups attach to this panel when it is closable, otherwise to the stored parent.
                ProductInfoVC info = ProductInfoVC.Create(canClose? transform : parent, armor);
                if (canEquip) {
                    info.setAction(ProductInfoVC.Action.Replace | ProductInfoVC.Action.Takeoff, delegate(ProductInfoVC.Action action, Product oldPro) {
                        if (action == ProductInfoVC.Action.Replace) {
                            // The replace bag attaches to the scene root. On a pick, the new item
                            // leaves the bag and the old one returns before the slot is set; the
                            // cast throws InvalidCastException if the product is not an Armor.
                            BagVC bag = TransformUtil.BuildPrefab(transform.root, "Prefab/BagPanel").GetComponent<BagVC>();
                            bag.setActionProduct(oldPro);
                            bag.Init(isWeapon? BagFilterVC.Filter.Weapon : BagFilterVC.Filter.Armor, ProductInfoVC.Action.Replace, delegate(ProductInfoVC.Action bagAction, Product newPro) {
                                GameData.Shared.hero.bag.Remove(newPro, 1, true);
                                GameData.Shared.hero.bag.Add(oldPro);
                                if (isWeapon) {
                                    role.weapon = (Armor)newPro;
                                } else {
                                    role.armor = (Armor)newPro;
                                }
                                NotificationCenter.Shared.PostNotification(NotifyType.RefreshPower);
                                // RefreshView rebuilds this slot's click handler, so the next
                                // click captures the new armor.
                                RefreshView();
                                equipDelegate?.Invoke();
                            });
                        } else if (action == ProductInfoVC.Action.Takeoff) {
                            // Take-off empties the slot and returns the old item to the bag, then
                            // notifies, redraws and calls back like replace.
                            if (isWeapon) {
                                role.weapon = null;
                            } else {
                                role.armor = null;
                            }
                            NotificationCenter.Shared.PostNotification(NotifyType.RefreshPower);
                            GameData.Shared.hero.bag.Add(oldPro);
                            RefreshView();
                            equipDelegate?.Invoke();
                        }
                    });
                }
            } else {
                // An empty slot opens the bag only when equipping is allowed; nothing goes back to
                // the bag because nothing was worn.
                if (canEquip) {
                    BagVC bag = TransformUtil.BuildPrefab(canClose? transform : parent, "Prefab/BagPanel").GetComponent<BagVC>();
                    bag.Init(isWeapon? BagFilterVC.Filter.Weapon : BagFilterVC.Filter.Armor, ProductInfoVC.Action.Equip, delegate(ProductInfoVC.Action action, Product newPro) {
                        GameData.Shared.hero.bag.Remove(newPro, 1, true);
                        if (isWeapon) {
                            role.weapon = (Armor)newPro;
                        } else {
                            role.armor = (Armor)newPro;
                        }
                        NotificationCenter.Shared.PostNotification(NotifyType.RefreshPower);
                        RefreshView();
                        equipDelegate?.Invoke();
                    });
                }
            }
        });
    }
}
