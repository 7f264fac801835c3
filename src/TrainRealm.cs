/*
 * Builds the realm tab of the training view for one role: talent comprehension, a side-by-side
 * preview of the current and next realm, realm progress, cultivation exp, and a button that either
 * breaks through or absorbs exp from idle companions. RefreshInfoView is the entry point and
 * rebuilds everything from the role. Every action it wires up (comprehend, skill pick,
 * breakthrough, ChuanGong) ends by calling RefreshInfoView again. Time-gated actions first fetch
 * server time, then set comprehendTime one day ahead inside the callback. Shared game state lives
 * in GameData.Shared, and the hero's role bag is read and modified by ChuanGong.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

class TrainRealm
{
    TrainingVC vc;
    Transform transform;
    CityModel city;

    public TrainRealm(TrainingVC vc, CityModel city)
    {
        this.vc = vc;
        // Every later Find call is relative to the "Realm" child of the training view, not to the
        // view itself.
        this.transform = vc.transform.Find("Realm");
        this.city = city;

    }

    public void RefreshInfoView(Role role)
    {
        transform.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[role.quality];
        TransformUtil.ImageCenterCrop(transform.Find("Bg/Image"), "Role/" + role.image);

        transform.Find("Realm").GetComponent<Text>().text = "境界：" + GameData.RealmTexts[role.Realm];

        // The request text and comprehendTime go to the RefreshPanel component, and the click
        // handler below checks its isReady flag.
        var refreshVC = transform.Find("RefreshPanel").GetComponent<RefreshVC>();
        string request = "可领悟";
        // Realm 0 or a missing talent blocks comprehension. The rare-talent branch reads
        // ScorePerLevel above 30 only when a talent exists, and holds below 大乘 (realm 11).
        if (role.Realm == 0 || role.talentSkill == null)
        {
            request = "需完成【筑基】";
        }
        else if (role.talentSkill?.ScorePerLevel() > 30 && role.Realm < 11)
        {
            request = "需达到" + StringUtil.ColorStr("大乘", "#FF5858") + "或" + StringUtil.ColorStr("渡劫", "#FF5858") + "境界";
        }
        refreshVC.RefreshView(role.comprehendTime, true, request);
        var cost = transform.Find("Comprehend/Cost").GetComponent<CostVC>();
        // The price is fixed at 100 Gold; the click handler reads costId and costNum back from
        // this CostVC rather than repeating the numbers.
        cost.Init("Gold", 100);
        var comprehendBtn = transform.Find("Comprehend").GetComponent<Button>();
        comprehendBtn.onClick.RemoveAllListeners();
        // The handler checks the label's two conditions again in the same order when clicked, so a
        // stale label cannot let a blocked role comprehend; gold is charged only after both pass
        // and the panel is ready.
        comprehendBtn.onClick.AddListener(() =>
        {
            if (role.Realm == 0 || role.talentSkill == null)
            {
                AlertUtil.Show(transform, "领悟天赋", StringUtil.ColorStr("筑基", "#FF5858") + "后才可领悟天赋技能，请先突破完成筑基吧！");
            }
            else if (role.talentSkill?.ScorePerLevel() > 30 && role.Realm < 11)
            {
                AlertUtil.Show(transform, "领悟天赋", "当前角色天赋为稀有天赋，需要角色达到" + StringUtil.ColorStr("大乘", "#FF5858") + "或" + StringUtil.ColorStr("渡劫", "#FF5858") + "境界才可重新领悟!");
            }
            else if (refreshVC.isReady)
            {
                // Gold is deducted before the server-time request; the early return means the "not
                // enough gold" alert appears only when Cost returns false.
                if (GameData.Shared.hero.Cost(cost.costId, cost.costNum))
                {
                    OnlineModel.GetServerTimeAsync((nowTime) =>
                    {
                        // The one-day cooldown is set before the skill picker opens, so closing
                        // the picker with Giveup still uses up both the gold and the cooldown.
                        role.comprehendTime = nowTime.AddDays(1);
                        ComprehendSkill(role);
                        RefreshInfoView(role);
                    });
                    return;
                }
                AlertUtil.Show(transform, "领悟天赋", "金钱不足！");
            }
            else
            {
                AlertUtil.Show(transform, "领悟天赋", "还未吸取到足够的天地灵气，尚不能领悟新天赋技能！");
            }
        });

        // The breakthrough closure works on role0, the role passed in. previewRole below is a clone,
        // so previewing the next realm leaves the real role unchanged.
        var role0 = role;

        RefreshPreview(transform.Find("Old"), role, false);
        var previewRole = role.Clone();
        // At the top realm UpgradeRealmTo refuses, so the preview keeps the realm, a valid index
        // into RealmTexts.
        previewRole.UpgradeRealmTo(role.Realm + 1);
        RefreshPreview(transform.Find("New"), previewRole, true);

        var autoListVC = transform.Find("RealmPro").GetComponent<AutoListVC>();
        autoListVC.Clear();
        // The list starts at 1 because realm 0 has no entry; entries up to the role's realm are
        // green, so realm 3 lights the first three nodes.
        for (int i = 1; i < GameData.RealmTexts.Length; i++)
        {
            var node = autoListVC.BuildNode();
            node.Find("Image").GetComponent<Image>().color = role.Realm >= i ? Color.green : Color.white;
            node.Find("Text").GetComponent<Text>().text = GameData.RealmTexts[i];
        }

        // Below the cap, a progress bar is shown; at or above it, a fixed "fully cultivated" text
        // replaces the bar.
        if (role.RealmExp < role.GetRealmExpMax())
        {
            transform.Find("RealmExp").GetComponent<ExpVC>().Refresh("修为", role.RealmExp, role.GetRealmExpMax());
        }
        else
        {
            transform.Find("RealmExp").GetComponent<ExpVC>().Limit("当前境界已修为圆满");
        }

        // RealmLimits is indexed by the current realm; the top realm, which has no breakthrough,
        // shows the last entry. Example: realm 2 requires level 30.
        var realmLimit = RealmLimits[Math.Min(role.Realm, RealmLimits.Length - 1)];
        // Each condition is coloured separately: pink while unmet, green once met, so the player
        // can see which one still blocks.
        string breakRequest = StringUtil.ColorStr($"突破条件：", Color.white);
        breakRequest += StringUtil.ColorStr($"角色等级达到{realmLimit}级\n", role.level < realmLimit ? "#FF9B9B".HexToColor() : "#90FF7E".HexToColor());
        breakRequest += StringUtil.ColorStr($"当前境界修为圆满", role.RealmExp < role.GetRealmExpMax() ? "#FF9B9B".HexToColor() : "#90FF7E".HexToColor());

        transform.Find("Request").GetComponent<Text>().text = breakRequest;

        var addRealm = transform.Find("AddRealm");
        // The same button either breaks through (exp full) or opens ChuanGong to gather exp; the
        // click handler branches on the same test.
        addRealm.Find("Text").GetComponent<Text>().text = role.RealmExp >= role.GetRealmExpMax() ? "突破" : "传功";
        addRealm.GetComponent<Button>().onClick.RemoveAllListeners();
        addRealm.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (role.RealmExp >= role.GetRealmExpMax())
            {
                // RealmTexts.Length - 1 is the top realm index, and no breakthrough goes beyond
                // it.
                if (role.Realm >= GameData.RealmTexts.Length - 1)
                {
                    AlertUtil.Show(transform, "突破", "当前已是最高境界。");
                    return;
                }
                if (role.level < realmLimit)
                {
                    AlertUtil.Show(transform, "突破", "角色未达到指定等级，请先提升等级。");
                    return;
                }

                OnlineModel.GetServerTimeAsync((nowTime) =>
                {
                    role0.comprehendTime = nowTime.AddDays(1);
                    // The cost uses GetRealmExpMax read before the realm changes, and any exp
                    // above it carries over: 1200 exp against a max of 1000 leaves 200.
                    role0.RealmExp -= role0.GetRealmExpMax();
                    role0.UpgradeRealmTo(role0.Realm + 1);
                    var desc = "恭喜！成功突破至【" + GameData.RealmTexts[role0.Realm] + "】境界！";
                    // Reaching realm 1 is the breakthrough that grants a talent, so the message
                    // also names the role's talent skill.
                    if (role0.Realm == 1)
                    {
                        desc += "获得天赋技能【" + role0.talentSkill.Title() + "】！";
                    }
                    AlertUtil.Show(transform, "突破", desc).audioName = "Upgrade";
                    RefreshInfoView(role0);

                    // The role's power changes with the realm, so listeners are told to recompute
                    // it.
                    Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshPower);
                });
            }
            else
            {
                ChuanGong(role0);
            }
        });
    }

    /// <summary>
    /// Fills the "Old" or "New" stat panel from a role. For the next-realm preview at realm 1, the
    /// talent line shows a random-skill label instead of the clone's talent name.
    /// </summary>
    void RefreshPreview(Transform node, Role role, bool isNew)
    {
        var attNode = node.Find("Att");

        attNode.Find("Realm").GetComponent<Text>().text = "境界：" + GameData.RealmTexts[role.Realm];

        attNode.Find("HP").GetComponent<Text>().text = string.Format("生命值：{0}", role.GetTotalHpMax(true));
        attNode.Find("HpAdd").GetComponent<Text>().text = string.Format("生命成长：{0}", role.GetTotalHpAdd());
        attNode.Find("AP").GetComponent<Text>().text = string.Format("攻击力：{0}", role.GetTotalAp());
        attNode.Find("ApAdd").GetComponent<Text>().text = string.Format("攻击成长：{0}", role.GetTotalApAdd());

        attNode.Find("Power").GetComponent<Text>().text = string.Format("战斗力：{0}", role.Power());
        var talentText = "天赋：无";
        if (role.talentSkill != null)
        {
            if (role.Realm == 1 && isNew)
            {
                talentText = "天赋：随机技能";
            }
            else
            {
                talentText = "天赋：" + role.talentSkill.Title();
            }
        }
        attNode.Find("Talent").GetComponent<Text>().text = talentText;

    }

    /// <summary>
    /// Opens the SkillSelect panel with three random candidates at the current talent's level:
    /// ordinary skills up to realm 10, special skills above it. Picking one replaces talentSkill,
    /// rebuilds the tab and hides the panel. The caller has already checked that talentSkill is
    /// non-null.
    /// </summary>
    void ComprehendSkill(Role role)
    {
        var targetSkill = role.talentSkill;
        var panel = transform.Find("SkillSelect");
        panel.gameObject.SetActive(true);
        var autoListVC = panel.Find("Skills").GetComponent<AutoListVC>();
        autoListVC.Clear();

        for (int i = 0; i < 3; i++)
        {
            var newSkill = role.Realm <= 10 ? DataManager.Shared.RandomSkill(targetSkill.level) : DataManager.Shared.RandomSpecialSkill(targetSkill.level);
            var node = autoListVC.BuildNode();
            node.Find("Name").GetComponent<Text>().text = newSkill.Title();
            node.Find("Desc").GetComponent<Text>().text = newSkill.Desc();
            // newSkill is declared inside the loop, so each button's closure keeps its own
            // candidate.
            node.Find("Ok").GetComponent<Button>().onClick.AddListener(() =>
            {
                role.talentSkill = newSkill;
                RefreshInfoView(role);
                panel.gameObject.SetActive(false);
                ToastUtil.Show(transform, "领悟成功！");
            });
        }

        panel.Find("Giveup").GetComponent<Button>().onClick.RemoveAllListeners();
        panel.Find("Giveup").GetComponent<Button>().onClick.AddListener(() =>
        {
            panel.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// This is the character level needed to break out of the realm at each index; for example, a
    /// role at realm 0 needs level 10.
    /// </summary>
    static int[] RealmLimits = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120 };

    /// <summary>
    /// Opens a SaleVC in which the player picks a score threshold, bounded by the lowest and
    /// highest companion scores. The first callback previews the total exp that qualifying
    /// companions would give, as one XiuWei product. The second callback runs on confirm: it
    /// advances game time by 5 hours, removes the same companions and adds the product's amount to
    /// selectRole's exp. Both callbacks use the same filter (realm 0, no exp, score at or under the
    /// threshold, no weapon or armor), so a change to one must be made to the other.
    /// </summary>
    void ChuanGong(Role selectRole)
    {
        SaleVC.Open(transform, "传功", "所有未穿装备、没有修为且评分低于或等于{0}的未上阵伙伴进行传功。传功后他们将离开队伍并退隐山林！", GetRoleScore(true), GetRoleScore(false), (score) =>
        {
            int totalExp = 0;
            foreach (var role in GameData.Shared.hero.roleBag.roles)
            {
                if (role.Realm == 0 && role.RealmExp == 0 && role.Score() <= score && role.weapon == null && role.armor == null)
                {
                    totalExp += role.TotalRealmExp();
                }
            }
            List<Product> pros = new List<Product>();
            var xiuWeiProduct = DataManager.Shared.CreateProduct("XiuWei", 1, totalExp);
            pros.Add(xiuWeiProduct);
            return pros;
        }, (score, pros) =>
        {
            GameData.Shared.curDate = GameData.Shared.curDate.AddHours(5);
            Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
            // Iterating backwards keeps RemoveAt from shifting unvisited elements and skipping
            // roles.
            for (int i = GameData.Shared.hero.roleBag.roles.Count - 1; i >= 0; i--)
            {
                var role = GameData.Shared.hero.roleBag.roles[i];
                if (role.Realm == 0 && role.RealmExp == 0 && role.Score() <= score && role.weapon == null && role.armor == null)
                {
                    GameData.Shared.hero.roleBag.roles.RemoveAt(i);
                }
            }
            selectRole.RealmExp += pros[0].Num;
            RefreshInfoView(selectRole);
        });

    }

    /// <summary>
    /// Returns the lowest or highest Score among bag roles, e.g. scores 5, 9, 3 give 3 or 9. An
    /// empty bag returns 0 instead of Int32.MaxValue.
    /// </summary>
    int GetRoleScore(bool min)
    {
        if (GameData.Shared.hero.roleBag.roles.Count == 0)
        {
            return 0;
        }
        int score = min ? Int32.MaxValue : 0;
        foreach (var role in GameData.Shared.hero.roleBag.roles)
        {
            score = min ? Math.Min(score, role.Score()) : Math.Max(score, role.Score());
        }
        return score;
    }

}
