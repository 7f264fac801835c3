/*
 * Drives the phone panel for tasks. It lists the hero's accepted tasks and the current city's
 * board of open tasks, and handles accepting, finishing and giving up tasks. It also offers an
 * ad-paid board refresh and the city's special armor drops. itemDict is shared by SortAccepted and
 * RefreshNode: it tracks how much of each bag item is still unclaimed as tasks are walked in
 * order. Start subscribes to the time and task notifications. OnDestroy unsubscribes, moves the
 * clock forward one hour and saves.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using static CityItem;

public class PhoneVC : MonoBehaviour
{
    public CityModel city;
    private WantedVC wantedVC;
    /// <summary>
    /// Maps a product id to the bag count not yet set aside for earlier tasks. It is rebuilt from
    /// the bag on each pass.
    /// </summary>
    Dictionary<String, int> itemDict = new Dictionary<string, int>();

    void Start()
    {
        wantedVC = new WantedVC(this);
        RefreshTime();
        RefreshAccepted();
        RefreshUnaccepted();
        RefreshSArmor();

        if (GameData.Shared.hero.tasks.Count == 0)
        {
            // With no accepted tasks, the panel opens on the board tab.
            transform.Find("TabPanel/Unaccepted").GetComponent<Toggle>().isOn = true;
        }

        Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.RefreshTime, RefreshTime);

        Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.RefreshTask, RefreshAccepted);
    }


    void RefreshTime(NotifyEvent evt = null)
    {
        // The status bar shows the device's clock, not the game date in GameData.
        transform.Find("State/Time").GetComponent<Text>().text = DateTime.Now.ToString("HH:mm");


        var refreshVC = transform.Find("UnacceptedPanel/RefreshPanel").GetComponent<RefreshVC>();
        refreshVC.RefreshView(city.board.refreshDate);
        // A watched ad rerolls the board's tasks, then redraws the board and this refresh panel.
        refreshVC.AddWatchAd(() =>
        {
            city.board.Refresh();
            RefreshUnaccepted();
            RefreshTime();
        });
    }

    void RefreshAccepted(NotifyEvent evt = null)
    {
        // Sorting first sets each task's isFinish flag and its order. The dictionary is then
        // cleared again, so the displayed counts are worked out from full bag stock in the sorted
        // order.
        SortAccepted();
        transform.Find("TabPanel/Accepted/Red").gameObject.SetActive(Singleton<RedModel>.Shared.RedTaskAccepted(city));

        itemDict.Clear();
        AutoListVC autoListVC = transform.Find("AcceptedPanel/Task/Content").GetComponent<AutoListVC>();

        autoListVC.Clear();
        foreach (var model in GameData.Shared.hero.tasks)
        {
            RefreshNode(autoListVC.BuildNode(), model, true);
        }
    }

    void RefreshUnaccepted(NotifyEvent evt = null)
    {
        transform.Find("TabPanel/Unaccepted/Red").gameObject.SetActive(Singleton<RedModel>.Shared.RedTaskUnaccepted(city));

        AutoListVC autoListVC = transform.Find("UnacceptedPanel/Task/Content").GetComponent<AutoListVC>();

        autoListVC.Clear();
        foreach (var model in city.board.tasks)
        {
            RefreshNode(autoListVC.BuildNode(), model, false);
        }
    }

    void RefreshNode(Transform node, TaskModel task, bool isAccept)
    {
        // Accepted and open tasks get different tints, so the two lists stay apart at a glance.
        node.GetComponent<Image>().color = isAccept ? ColorUtil.ColorRGB(143, 66, 255, 100) : ColorUtil.ColorRGB(0, 66, 255, 100);
        node.Find("Title").GetComponent<Text>().text = task.title;
        node.Find("Desc").GetComponent<Text>().text = task.desc;

        AutoListVC autoListVC = node.Find("Target/Content").GetComponent<AutoListVC>();
        autoListVC.Clear();

        foreach (var item in task.products)
        {
            var child = autoListVC.BuildNode();
            child.GetComponent<Image>().color = ColorUtil.ColorRGB(255, 255, 255, 128);
            child.GetComponent<Button>().onClick.AddListener(() =>
            {
                ProductInfoVC.Create(transform.parent, item);
            });
            child.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + item.icon);

            if (isAccept)
            {
                // For an accepted task, stock is handed out in list order. Example: the bag holds
                // 5 of an item and tasks A and B need 3 and 4. A shows 3/3, leaving 2, so B shows
                // 2/4.
                if (!itemDict.ContainsKey(item.id))
                {
                    itemDict.Add(item.id, GameData.Shared.hero.bag.GetNum(item.id));
                }

                int haveNum = 0;
                if (itemDict[item.id] >= item.Num)
                {
                    haveNum = item.Num;
                    itemDict[item.id] -= item.Num;
                }
                else
                {
                    haveNum = itemDict[item.id];
                    itemDict[item.id] = 0;
                }

                child.Find("Name").GetComponent<Text>().text = string.Format("{0}({1}/{2}) ", item.name, haveNum, item.Num);
            }
            else
            {
                child.Find("Name").GetComponent<Text>().text = string.Format("{0} x {1}", item.name, item.Num);
            }
            child.Find("Name").GetComponent<Text>().color = GameData.QualityColors[item.quality];
        }

        foreach (var item in task.enemys)
        {
            var child = autoListVC.BuildNode();
            var role = item.role;
            // A target with no role shows an expiry notice instead of an icon and a count.
            if (role == null)
            {
                child.Find("Icon").gameObject.SetActive(false);
                child.Find("Name").GetComponent<Text>().text = "此任务已过期，请放弃重新接取其他任务！";
                continue;
            }
            child.GetComponent<Image>().color = ColorUtil.ColorRGB(255, 255, 255, 128);
            child.GetComponent<Button>().onClick.AddListener(() =>
            {
                RoleInfoVC.Create(transform.parent, role);
            });

            TransformUtil.ImageCenterCrop(child.Find("Icon"), "Role/" + role.image);

            if (isAccept)
            {
                child.Find("Name").GetComponent<Text>().text = string.Format("{0}({1}/{2}) ", role.name, item.cur, item.num);
            }
            else
            {
                child.Find("Name").GetComponent<Text>().text = string.Format("{0} x {1}", role.name, item.num);
            }
            child.Find("Name").GetComponent<Text>().color = GameData.QualityColors[role.quality];
        }

        AutoListVC bottomList = node.Find("Reward/Content").GetComponent<AutoListVC>();
        bottomList.Clear();

        foreach (var item in task.rewards)
        {
            var child = bottomList.BuildNode();
            child.GetComponent<Image>().color = ColorUtil.ColorRGB(255, 255, 255, 128);
            child.GetComponent<Button>().onClick.AddListener(() =>
            {
                ProductInfoVC.Create(transform.parent, item);
            });
            child.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + item.icon);

            // Cost rewards show only the formatted amount. Other rewards show their name, plus "x
            // N" when N is above 1.
            if (item is Cost)
            {
                child.Find("Name").GetComponent<Text>().text = StringUtil.FormatNum(item.Num);
            }
            else
            {
                child.Find("Name").GetComponent<Text>().text = item.name + (item.Num > 1 ? string.Format(" x {0}", item.Num) : "");
            }
            child.Find("Name").GetComponent<Text>().color = GameData.QualityColors[item.quality];

        }

        node.Find("Action/Accept").gameObject.SetActive(!isAccept);
        node.Find("Action/Accept").GetComponent<Button>().onClick.AddListener(() =>
        {
            Hero hero = GameData.Shared.hero;
            int max = 10;
            // At most 10 tasks can be accepted at once.
            if (hero.tasks.Count >= max)
            {
                ToastUtil.Show(transform, string.Format("最多同时接受{0}个任务", max));
                return;
            }

            // The new task goes to the front of the hero's list and leaves the city board. Both
            // lists are then redrawn.
            hero.tasks.Insert(0, task);
            city.board.tasks.Remove(task);

            RefreshAccepted();
            RefreshUnaccepted();
        });

        // These lookups use the null-conditional operator, so nodes without these children are
        // skipped. Finish is shown only when SortAccepted marked the task finishable.
        node.Find("Red")?.gameObject.SetActive(task.isFinish);
        node.Find("Action/Finish")?.gameObject.SetActive(task.isFinish);
        node.Find("Action/Finish")?.GetComponent<Button>().onClick.AddListener(() =>
        {
            // A task can only be handed in at the city named by its dstCity.
            if (task.dstCity != city.item.name)
            {
                ToastUtil.Show(transform, "该任务需要到『" + task.dstCity + "』进行提交!");
                return;
            }
            if (GameData.Shared.hero.CheckTask(transform.root, task))
            {
                GameData.Shared.hero.tasks.Remove(task);
                RefreshAccepted();

                // A handed-in task moves the game clock forward two hours.
                GameData.Shared.curDate = GameData.Shared.curDate.AddHours(2);
                Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
            }
        });

        // Give Up appears only on accepted tasks. The task is removed only after the player
        // confirms.
        node.Find("Action/GiveUp").gameObject.SetActive(isAccept);
        node.Find("Action/GiveUp").GetComponent<Button>().onClick.AddListener(() =>
        {
            AlertUtil.Show(transform.parent, "放弃任务", "确认放弃《" + task.title + "》任务？", false).okDelegate =
            () =>
            {
                GameData.Shared.hero.tasks.Remove(task);
                RefreshAccepted();
            };
        });
    }

    void SortAccepted()
    {
        var hero = GameData.Shared.hero;
        itemDict.Clear();

        // Walks from the last task to the first, so tasks later in the list claim stock first. A
        // task with no product requirements is never marked finishable.
        for (int i = hero.tasks.Count - 1; i >= 0; i--)
        {
            var task = hero.tasks[i];
            task.isFinish = false;
            if (task.products.Count > 0)
            {
                int enoughCount = 0;
                foreach (var item in task.products)
                {
                    if (!itemDict.ContainsKey(item.id))
                    {
                        itemDict.Add(item.id, GameData.Shared.hero.bag.GetNum(item.id));
                    }
                    if (itemDict[item.id] >= item.Num)
                    {
                        enoughCount++;
                    }
                    else
                    {
                        // Stops at the first short item; enoughCount then falls below the count
                        // and nothing is reserved.
                        break;
                    }
                }
                // Stock is claimed only when every product is covered. Example: with 5 in stock
                // and a 4-unit task checked before a 3-unit one, the first claims 4 and the second
                // fails with 1 left.
                if (enoughCount == task.products.Count)
                {
                    foreach (var item in task.products)
                    {
                        itemDict[item.id] -= item.Num;
                    }
                    task.isFinish = true;
                }
            }
        }
        hero.tasks.Sort((left, right) =>
        {
            int compareResult = 0;
            // Tasks handed in at this city come first, then finishable tasks. List.Sort is not
            // stable, so tasks with equal keys may change order.
            compareResult = (right.dstCity == city.item.name).CompareTo(left.dstCity == city.item.name);
            if (compareResult == 0)
            {
                compareResult = right.isFinish.CompareTo(left.isFinish);
            }
            return compareResult;
        });
    }

    void RefreshSArmor()
    {
        transform.Find("UnacceptedPanel/Help").GetComponent<Button>().onClick.AddListener(() =>
        {
            var panel = transform.Find("UnacceptedPanel/SArmorPanel");
            panel.gameObject.SetActive(!panel.gameObject.activeSelf);
        });

        // The Help button is shown based on the city's armors, but the list below is built from
        // specialDrops.
        transform.Find("UnacceptedPanel/Help").gameObject.SetActive(city.item.armors.Length > 0);
        if (city.item.armors.Length > 0)
        {
            var autoListVC = transform.Find("UnacceptedPanel/SArmorPanel/List").GetComponent<AutoListVC>();
            autoListVC.Clear();
            foreach (var drop in city.item.specialDrops)
            {
                var node = autoListVC.BuildNode();
                var armor = drop.armor;
                node.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[armor.quality];
                node.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + armor.icon);
                // In debug builds the drop chance is added with two decimals.
                node.Find("Name").GetComponent<Text>().text = armor.name + (GameData.isDebug ? "/" + drop.per.ToString("F2") : "");
                node.GetComponent<Button>().onClick.AddListener(() =>
                {
                    ProductInfoVC.Create(transform, armor);
                });
            }
        }
    }

    private void OnDestroy()
    {
        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.RefreshTime, RefreshTime);
        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.RefreshTask, RefreshAccepted);
        // Closing the phone costs one hour of game time and saves the game, after its own
        // listeners are removed.
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
        GameData.Save();
    }

}
