/*
 * Runs one battle screen on top of a BattleModel. Init builds the model from the friend and enemy
 * slot arrays. It gives each role full HP, hands the hero's special skill to the listed slots,
 * gathers relates, applies relate skills in a second pass, and binds each slot to a Friend{i} or
 * Enemy{i} node. Start wires the buttons, which mostly set flags such as isSkip and isGiveUp on
 * the model, and sets up the background and music. FindRoleNode is the lookup EffectVC uses to
 * place effects, and OnDestroy resets the roles, advances the game clock by the round count and
 * saves.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class BattleVC : MonoBehaviour
{
    public delegate void BattleDelegate(BattleVC vc);

    /// <summary>
    /// Created by Init; Reset, FindRoleNode, OnDestroy and several button handlers read it, so Init
    /// has to run before them.
    /// </summary>
    public BattleModel battle;
    public BattleDelegate battleDelegate;
    private GameData game => GameData.Shared;

    private Hero hero => game.hero;

    /// <summary>
    /// RefreshUI needs Start to have found roundText, and FindRoleNode needs RefreshRolesView to
    /// have found rolePanel.
    /// </summary>
    private Transform roundText, rolePanel;

    void Start()
    {
        RefreshSpeed();
        AddAction();
        roundText = transform.Find("Round");

        // Both the map and city music get a ChangeMusic notice with false; OnDestroy later posts
        // true for whichever of the two matches where the hero is.
        NotificationCenter.Shared.PostNotification(NotifyType.ChangeMusic, typeof(MapVC), false);
        NotificationCenter.Shared.PostNotification(NotifyType.ChangeMusic, typeof(CityVC), false);
        transform.Find("Bg").GetComponent<RawImage>().texture = Resources.Load<Texture>(String.Format("Battle/Bg{0}", RandomUtil.Rand(1, 21)));
        if (GameData.Shared.isPlayMusic)
        {
            transform.GetComponent<AudioSource>().Play();
        }
    }

    void OnDestroy()
    {
        // Reset goes first, so the roles leave the battle with buffs and relate skills cleared,
        // skills reset and HP back at maximum before GameData.Save runs below.
        Reset();
        // Each round counts as one in-game hour: a 12-round battle moves curDate forward 12 hours.
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(battle.roundNum);
        NotificationCenter.Shared.PostNotification(NotifyType.RefreshTime);
        if (GameData.Shared.hero.isInCity)
        {
            NotificationCenter.Shared.PostNotification(NotifyType.ChangeMusic, typeof(CityVC), true);
        }
        else
        {
            NotificationCenter.Shared.PostNotification(NotifyType.ChangeMusic, typeof(MapVC), true);
        }
        AssetUtil.Release();
        GameData.Save();
    }

    void AddAction()
    {
        transform.Find("Skip").GetComponent<Button>().onClick.AddListener(() => {
            // Skip only turns on from round 20; pressed at round 7, it just shows a toast naming
            // the limit.
            var skipLimit = 20;
            if (battle.roundNum >= skipLimit)
            {
                battle.isSkip = true;
            }
            else
            {
                ToastUtil.Show(transform, String.Format("第{0}回合后可开启极速战斗！", skipLimit));    
            }
        });

        transform.Find("Speed").GetComponent<Button>().onClick.AddListener(() => {
            // The multiplier steps up by one per press and wraps to 1 once it passes the allowed
            // maximum: with max 2 it goes 1, 2, then back to 1.
            hero.animSpeed = hero.animSpeed + 1;
            var max = game.vip.cur.fightSpeedMax;
            // A VIP maximum of 1 is lifted to 2 once the hero reaches level 5; when
            // GameData.isDebug is set, the maximum becomes 4 regardless.
            if (max == 1 && hero.level >= 5)
            {
                max = 2;
            }

            if (GameData.isDebug)
            {
                max = 4;
            }
            if (hero.animSpeed > max)
            {
                hero.animSpeed = 1;
                // The toast only appears when wrapping, and only for maxima 1 to 3; at max 4 the
                // value wraps silently.
                if (max == 1)
                {
                    ToastUtil.Show(transform, "开通【VIP1】或主角达到5级时可使用『2倍』时间加速");
                }
                else if (max == 2)
                {
                    ToastUtil.Show(transform, "开通【VIP3】可使用『3倍』时间加速");
                }
                else if (max == 3)
                {
                    ToastUtil.Show(transform, "开通【VIP5】可使用『4倍』时间加速");
                }
            }
            RefreshSpeed();
        });

        transform.Find("Close").GetComponent<Button>().onClick.AddListener(() => {
            // Giving up only sets the flag on the model; the screen itself is closed through the
            // Result/Ok button.
            battle.isGiveUp = true;
            ToastUtil.Show(transform, "放弃战斗！");
        });

        transform.Find("Result/Ok").GetComponent<Button>().onClick.AddListener(() => {
            // Destroying the object triggers OnDestroy, which restores the roles, advances time
            // and saves.
            Destroy(gameObject);
        });

        transform.Find("DpsBtn").GetComponent<Button>().onClick.AddListener(() => {
            var dpsNode = transform.Find("Dps").gameObject;
            dpsNode.SetActive(!dpsNode.activeSelf);
        });

        transform.Find("FriendRelate").GetComponent<Button>().onClick.AddListener(() => {
            transform.BuildPrefab("Prefab/RelatePanel", true).GetComponent<RelateVC>().relates = battle.friendRelates;
        });

        transform.Find("EnemyRelate").GetComponent<Button>().onClick.AddListener(() => {
            transform.BuildPrefab("Prefab/RelatePanel", true).GetComponent<RelateVC>().relates = battle.enemyRelates;
        });
    }

    public void Init(Role[] friends, Role[] enemys)
    {
        var hero = GameData.Shared.hero;
        // Slot numbers come from the comma-separated skillPos text. friendIdx counts every slot,
        // null ones too, so it matches the array index: with skillPos "0,2" the roles in slots 0
        // and 2 each get their own clone of the special skill.
        List<string> specialPosList = null;
        if (hero.special != null)
        {
            specialPosList = new List<string>(hero.special.skillPos.Split(','));
        }
        var friendIdx = 0;
        battle = new BattleModel();
        battle.vc = this;
        foreach (var role in friends)
        {
            if (role != null)
            {
                role.Hp = role.GetTotalHpMax(true);
                if (specialPosList != null && specialPosList.Contains(friendIdx.ToString()))
                {
                    role.specialSkill = hero.special.skill.Clone();
                }
                battle.dpsFriends.Add(role);
                DataManager.Shared.UpdateRelates(role, battle.friendRelates);
            }
            friendIdx = friendIdx + 1;
        }
        // Relate skills are applied in a second pass, after every friend has added its relates, so
        // each role sees the whole side's list; the enemy side repeats the same two passes below.
        foreach (var role in friends)
        {
            if (role != null)
            {
                battle.UpdateRelateSkill(role, battle.friendRelates);
            }
        }

        foreach (var role in enemys)
        {
            if (role != null)
            {
                role.Hp = role.GetTotalHpMax(true);
                battle.dpsEnemys.Add(role);
                DataManager.Shared.UpdateRelates(role, battle.enemyRelates);
            }
        }
        foreach (var role in enemys)
        {
            if (role != null)
            {
                battle.UpdateRelateSkill(role, battle.enemyRelates);
            }
        }
        // The arrays keep their null slots; index i is what ties a role to the Friend{i} or
        // Enemy{i} node.
        battle.friends = friends;
        battle.enemys = enemys;
        RefreshRolesView();
    }

    public Transform FindRoleNode(Role targetRole)
    {
        // Matches by reference, friends before enemies, and returns the node for the slot index; a
        // role in neither array yields null.
        for (var i = 0; i < battle.friends.Length; i++)
        {
            var role = battle.friends[i];
            if (role != null && role == targetRole)
            {
                return rolePanel.Find(String.Format("Friend{0}", i));
            }
        }

        for (var i = 0; i < battle.enemys.Length; i++)
        {
            var role = battle.enemys[i];
            if (role != null && role == targetRole)
            {
                return rolePanel.Find(String.Format("Enemy{0}", i));
            }
        }
        return null;
    }

    public void Reset()
    {
        // Puts both sides back to a clean state: buffs and relate skills cleared, skills reset and
        // HP set to GetTotalHpMax(true). Null slots are skipped.
        foreach (var role in battle.friends)
        {
            if (role != null)
            {
                role.buffs.Clear();
                role.relateSkills.Clear();
                role.ResetSkill();
                role.Hp = role.GetTotalHpMax(true);
            }
        }
        foreach (var role in battle.enemys)
        {
            if (role != null)
            {
                role.buffs.Clear();
                role.relateSkills.Clear();
                role.ResetSkill();
                role.Hp = role.GetTotalHpMax(true);
            }
        }
    }

    void RefreshSpeed()
    {
        // Shows the multiplier as x1, x2 and so on. The behavior tree's task named Wait gets a
        // wait time of 0 here; EffectVC reads the multiplier itself to speed up animations.
        transform.Find("Speed").Find("Text").GetComponent<Text>().text = "x" + GameData.Shared.hero.animSpeed;
        var waitTask = transform.GetComponent<BehaviorTree>().FindTaskWithName("Wait") as Wait;
        waitTask.waitTime = 0f;
    }

    public void RefreshUI()
    {
        roundText.GetComponent<Text>().text = String.Format("第{0}回合", battle.roundNum);
    }

    public void RefreshDps()
    {
        var dpsPanel = transform.Find("Dps");
        // A hidden panel is not rebuilt, so the damage list only updates while it is shown.
        if (!dpsPanel.gameObject.activeSelf)
        {
            return;
        }
        var listVC = dpsPanel.Find("Content").GetComponent<AutoListVC>();
        listVC.Clear();
        // Every bar is scaled against the biggest damage from either side. With a top damage of
        // 400, a role with 100 damage shows 0.25.
        // Starts at 1, so before any damage every bar shows 0.
        var maxDamage = 1;
        foreach(var item in battle.dpses)
        {
            if (item.Value.damage > maxDamage)
            {
                maxDamage = item.Value.damage;
            }
        }
        // Friends are listed first with green names, then enemies in red. Only the non-null roles
        // added in Init appear; a role with no dpses entry shows 0 and an empty bar.
        foreach (var owner in battle.dpsFriends)
        {
            var dps = battle.dpses.ContainsKey(owner) ? battle.dpses[owner] : null;
            var node = listVC.BuildNode();
            node.Find("Name").GetComponent<Text>().text = StringUtil.ColorStr(owner.name, Color.green);
            node.Find("Damage").GetComponent<Slider>().value = (dps != null ? dps.damage : 0) / (float)maxDamage;
            node.Find("Damage/Fill/Text").GetComponent<Text>().text = (dps == null ? "0" : dps.damage.ToString());
        }

        foreach (var owner in battle.dpsEnemys)
        {
            var dps = battle.dpses.ContainsKey(owner) ? battle.dpses[owner] : null;
            var node = listVC.BuildNode();
            node.Find("Name").GetComponent<Text>().text = StringUtil.ColorStr(owner.name, Color.red);
            node.Find("Damage").GetComponent<Slider>().value = (dps != null ? dps.damage : 0) / (float)maxDamage;
            node.Find("Damage/Fill/Text").GetComponent<Text>().text = (dps == null ? "0" : dps.damage.ToString());
        }
    }

    public void RefreshRolesView()
    {
        // Every slot index gets its node initialised, including null slots, which reach
        // BattleRoleVC.Init as null.
        rolePanel = transform.Find("RolePanel");
        for (var i = 0; i < battle.friends.Length; i++)
        {
            var role = battle.friends[i];
            rolePanel.Find(String.Format("Friend{0}", i)).GetComponent<BattleRoleVC>().Init(role);
        }

        for (var i = 0; i < battle.enemys.Length; i++)
        {
            var role = battle.enemys[i];
            rolePanel.Find(String.Format("Enemy{0}", i)).GetComponent<BattleRoleVC>().Init(role);
        }
    }
}
