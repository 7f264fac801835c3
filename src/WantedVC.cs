/*
 * Drives the wanted-quest panel inside the phone view, drawing WantedModel's quests and acting on
 * them. RefreshTime sets up the countdown panel, whose callback supplies the current time, resets
 * quests when the timer expires and redraws; it also offers a paid refresh when CanRefreshNum
 * allows one. RefreshView redraws the level, exp, quest limit and one node per quest, and
 * RefreshTab keeps the tab's red dot in line with RedModel.RedWanted. Each node lets the player
 * send roles on a quest and, once its finish time passes, claim the rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class WantedVC
{
    private Transform transform;
    private WantedModel wantedModel;
    /// <summary>
    /// Set by the countdown callback and left at its default until that first runs; used for every
    /// time comparison in the drawing methods.
    /// </summary>
    private DateTime nowTime;
    public WantedVC(PhoneVC vc)
    {
        transform = vc.transform.Find("WantedPanel");
        wantedModel = GameData.Shared.wantedModel;
        RefreshTime();
    }
    private void RefreshTime()
    {
        RefreshVC refreshVC = transform.Find("RefreshPanel").GetComponent<RefreshVC>();
        // On expiry the model is reset and RefreshTime runs again, so the countdown follows the
        // new nextRefreshTime; otherwise only the view is redrawn.
        refreshVC.RefreshView(wantedModel.nextRefreshTime, true, "已重置", (isReady, nowTime) =>
        {
            this.nowTime = nowTime;
            if (isReady)
            {
                wantedModel.Refresh(true, nowTime);
                RefreshTime();
                RefreshView();
            }
            else
            {
                RefreshView();
            }
        });
        // A paid refresh costing 50 Gold; the second delegate returns whether the refresh may go
        // ahead and shows an alert when CanRefreshNum is zero or less.
        refreshVC.AddAction("Gold", 50, () =>
        {
            wantedModel.Refresh(false, nowTime);
            RefreshView();
        }, () =>
        {
            int canRefreshNum = wantedModel.CanRefreshNum(nowTime);
            if (canRefreshNum <= 0)
            {
                AlertUtil.Show(transform, "悬赏任务", "当前无新悬赏任务可发布，请待其他任务完成后再试。");
            }
            return canRefreshNum > 0;
        });
    }
    private void RefreshTab()
    {
        transform.Find("../TabPanel/Wanted/Red").gameObject.SetActive(Singleton<RedModel>.Shared.RedWanted(nowTime));
        // Existing listeners are removed first because this runs on every redraw and would
        // otherwise stack handlers.
        transform.Find("../TabPanel/Wanted").GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        transform.Find("../TabPanel/Wanted").GetComponent<Toggle>().onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                // Opening the tab clears needRed, so the dot stays only for quests that are ready.
                wantedModel.needRed = false;
                RefreshTab();
            }
        });
    }
    private void RefreshView()
    {
        RefreshTab();
        // Level is stored from 0 and shown from 1.
        transform.Find("Level").GetComponent<Text>().text = string.Format("悬赏等级：{0}", wantedModel.level + 1);
        ExpVC expVC = transform.Find("Exp").GetComponent<ExpVC>();
        if (wantedModel.IsMaxLevel())
        {
            expVC.Limit("已满级");
        }
        else
        {
            expVC.Refresh("悬赏经验", wantedModel.exp, wantedModel.GetExpMax());
        }
        transform.Find("Max").GetComponent<Text>().text = string.Format("最多发布{0}个任务（可由VIP等级提升）", GameData.Shared.vip.cur.wantedMax);
        AutoListVC listVC = transform.Find("List/Content").GetComponent<AutoListVC>();
        listVC.Clear();
        foreach (WantedModel.QuestItem task in wantedModel.questItems)
        {
            RefreshNode(listVC.BuildNode(), task);
        }
    }
    private void RefreshNode(Transform node, WantedModel.QuestItem task)
    {
        node.GetComponent<Image>().color = (task.isAccept ? ColorUtil.ColorRGB(143, 66, 255, 100) : ColorUtil.ColorRGB(0, 66, 255, 100));
        node.Find("Title").GetComponent<Text>().text = StringUtil.ColorStr(task.title, GameData.QualityColors[task.quality]);
        node.Find("Desc").GetComponent<Text>().text = task.desc;
        TimeSpan timeSpan = task.finishTime - nowTime;
        // Remaining time is shown as whole hours plus minutes, e.g. 2 h 35 min left shows 2 and
        // 35; at zero or less it reads as done.
        string timeText = (timeSpan.TotalMinutes > 0.0) ? string.Format("剩余时间：{0}小时{1}分钟", (int)timeSpan.TotalHours, timeSpan.Minutes) : "剩余时间：已完成";
        node.Find("Time").GetComponent<Text>().text = (task.isAccept ? timeText : string.Format("花费时间：{0}小时", task.needTimeHour));
        AutoListVC requestListVC = node.Find("Request/Content").GetComponent<AutoListVC>();
        requestListVC.Clear();
        foreach (WantedModel.QuestItem.RequestItem requestItem in task.requestItems)
        {
            Transform requestNode = requestListVC.BuildNode();
            RelateItem relateItem = Singleton<DataManager>.Shared.RelateById(requestItem.relateId);
            requestNode.Find("Name").GetComponent<Text>().text = StringUtil.ColorStr(GameData.QualityTexts[requestItem.quality] + "品质" + relateItem.name, GameData.QualityColors[requestItem.quality]) + " x 1";
        }
        AutoListVC rewardListVC = node.Find("Reward/Content").GetComponent<AutoListVC>();
        rewardListVC.Clear();
        // pro is declared inside the loop, so each reward button opens its own product.
        using (List<Product>.Enumerator enumerator = task.rewards.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                Product pro = enumerator.Current;
                Transform rewardNode = rewardListVC.BuildNode();
                rewardNode.GetComponent<Button>().onClick.AddListener(delegate
                {
                    ProductInfoVC.Create(transform.parent, pro);
                });
                rewardNode.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + pro.icon);
                rewardNode.Find("Name").GetComponent<Text>().text = pro.name + ((pro.Num > 1) ? string.Format(" x {0}", pro.Num) : "");
                rewardNode.Find("Name").GetComponent<Text>().color = GameData.QualityColors[pro.quality];
            }
        }
        node.Find("Action/Send").gameObject.SetActive(!task.isAccept);
        node.Find("Action/Send").GetComponent<Button>().onClick.AddListener(delegate
        {
            // On confirmation the finish time is set to server time plus needTimeHour and the
            // chosen role ids are recorded on the task. Only this node and the tab are then
            // redrawn.
            RoleSelectVC.Create(transform, "派遣伙伴", task.requestItems, GameData.Shared.wantedModel.GetUsedRoles(), delegate (bool result, HashSet<Role> selects)
            {
                if (result)
                {
                    OnlineModel.GetServerTimeAsync(delegate (DateTime time)
                    {
                        foreach (Role item in selects)
                        {
                            task.usedRoles.Add(item.id);
                        }
                        task.finishTime = time.AddHours(task.needTimeHour);
                        task.isAccept = true;
                        RefreshNode(node, task);
                        RefreshTab();
                    });
                }
            });
        });
        // Computed at draw time and captured by the Finish button, so a quest that finishes later
        // becomes claimable only after the next redraw.
        bool isFinish = task.isAccept && nowTime >= task.finishTime;
        node.Find("Red").gameObject.SetActive(isFinish);
        node.Find("Action/Finish").gameObject.SetActive(task.isAccept);
        node.Find("Action/Finish/Text").GetComponent<Text>().text = (isFinish ? "领取奖励" : "进行中");
        node.Find("Action/Finish").GetComponent<Button>().onClick.AddListener(delegate
        {
            if (isFinish)
            {
                // The quest is removed and FetchExp is called before the redraw, so the list no
                // longer shows it; its rewards then go to the bag and the reward panel.
                GameData.Shared.wantedModel.questItems.Remove(task);
                GameData.Shared.wantedModel.FetchExp();
                RefreshView();
                RewardVC rewardVC = RewardVC.Create(transform, "任务完成", "完成任务《" + task.title + "》，获得以下奖励：");
                rewardVC.audioName = "Task";
                foreach (Product reward in task.rewards)
                {
                    GameData.Shared.hero.bag.Add(reward);
                    rewardVC.Add(reward);
                }
            }
            else
            {
                ToastUtil.Show(transform, "任务正在进行中，请耐心等待！");
            }
        });
    }
}
