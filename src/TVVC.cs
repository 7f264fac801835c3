/*
 * Runs the TV building screen: a countdown to tv.nextWatchTime decides whether the Watch button
 * may start an ad, and the WatchTV notification reports the ad's result. On success it fetches
 * server time, grants tv.gold as Gold, adds building exp, restarts the countdown from server time
 * and saves. Opening and closing the screen each advance the game clock by one hour.
 */
using UnityEngine;
using UnityEngine.UI;

public class TVVC : MonoBehaviour
{
    public CityModel city;
    TVModel tv;

    // Start is called before the first frame update
    void Start()
    {
        tv = GameData.Shared.tv;
        RefreshTime();
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
        var taskName = transform.Find("Title/Text").GetComponent<Text>().text;
        GameData.Shared.hero.UpdateTask(transform.root, city.item.name, taskName);
    }

    private void OnDestroy()
    {
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
    }

    void RefreshTime()
    {
        // RefreshVC reports readiness through this callback, and each call rebuilds the view so
        // the Watch handler captures the current state.
        transform.Find("RefreshPanel").GetComponent<RefreshVC>().RefreshView(tv.nextWatchTime, true, "可观看", (bool isReady, System.DateTime nowTime) =>
        {
            if (isReady)
            {
                RefreshView(true);
            }
            else
            {
                RefreshView(false);
            }
        });
    }

    void RefreshView(bool isReady)
    {
        // The level is stored zero-based, so a stored 0 is shown as level 1.
        transform.Find("Bg/Level").GetComponent<Text>().text = string.Format("建筑等级：{0}级", tv.Level + 1);
        var exp = transform.Find("Bg/Exp").GetComponent<ExpVC>();
        if (tv.IsMaxLevel())
        {
            exp.Limit("已满级");
        }
        else
        {
            exp.Refresh("财富", tv.Exp, tv.GetExpMax());
        }
        transform.Find("Bg/Cost").GetComponent<CostVC>().Init("Gold", tv.gold, "", 0);
        transform.Find("Bg/Watch").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("Bg/Watch").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (isReady)
            {
                WaitVC.Create(transform.root, "观看节目中……！");
                // The observer is added once per click and removed in FinishWatchTV, so each ad
                // result is handled once.
                Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.WatchTV, FinishWatchTV);
                PlatformModel.Shared.ShowAd("TV");
            }
            else
            {
                ToastUtil.Show(transform, "节目正在准备之中，请耐心等待！");
            }
        });
    }
    void FinishWatchTV(NotifyEvent evt)
    {
        var isSuccess = (bool)evt.args[0];
        var msg = (string)evt.args[1];
        var winType = (string)evt.args[2];
        // Results for other ad placements are ignored, which leaves the observer and the wait
        // screen in place.
        if (winType == "TV")
        {
            if (isSuccess)
            {
                // The reward, exp and next watch time wait for the server time, while the observer
                // and the wait screen are cleared straight away below.
                OnlineModel.GetServerTimeAsync((serverTime) =>
                {
                    RewardVC alert = RewardVC.Create(transform, "看电视", msg);
                    alert.audioName = "Task";
                    var product = Singleton<DataManager>.Shared.CreateProduct("Gold", 1, tv.gold);
                    alert.Add(product);
                    GameData.Shared.hero.bag.Add(product);
                    tv.FetchExp();
                    tv.Refresh(serverTime);
                    RefreshTime();
                    GameData.Save();
                });

            }
            else
            {
                AlertUtil.Show(transform.root, "看电视", msg, false);
            }
            Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.WatchTV, FinishWatchTV);
            WaitVC.Close(transform.root);
        }
    }
}
