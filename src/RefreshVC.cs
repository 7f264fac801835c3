/*
 * Drives a refresh widget: a countdown label showing the time left until a refresh date, and a
 * Refresh button that either plays an ad or charges a cost before calling the caller's refresh
 * callback. RefreshView checks the date against either the server time (asynchronously) or the
 * game's current date, and reports readiness through isReady and an optional callback. AddWatchAd
 * and AddAction each clear the same button's listeners, so whichever was called last decides what
 * the button does. The ad path is split in two: the click registers FinishWatchAd for WatchTV
 * notifications, and that handler later runs the stored refreshDelegate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// 刷新
public class RefreshVC : MonoBehaviour
{
    public bool isReady;
    private RefreshDelegate refreshDelegate;

    // Start is called before the first frame update
    private void Start()
    {
    }

    /// <summary>
    /// In real-time mode the label and isReady are set only when the server time callback fires, so
    /// isReady is stale right after this returns. Example: refreshDate 30 hours ahead shows
    /// "30小时0分" in real-time mode and "1天6小时" in game-time mode.
    /// </summary>
    public void RefreshView(DateTime refreshDate, bool isRealTime = false, string readyStr = "", ReadyDelegate readyDelegate = null)
    {
        if (isRealTime)
        {
            transform.Find("Time/Flag").gameObject.SetActive(true);
            OnlineModel.GetServerTimeAsync((DateTime nowTime) =>
            {
                isReady = nowTime >= refreshDate;
                TimeSpan timeSpan = refreshDate - nowTime;
                // Casting TotalHours to int folds whole days into the hour count, and Minutes is
                // the 0 to 59 remainder.
                string desc = string.Format("{0}小时{1}分", (int)timeSpan.TotalHours, timeSpan.Minutes);
                transform.Find("Time/Text").GetComponent<Text>().text = isReady ? readyStr : desc;
                // The callback gets the same now time that was used for the readiness check.
                readyDelegate?.Invoke(isReady, nowTime);
            });
        }
        else
        {
            transform.Find("Time/Flag").gameObject.SetActive(false);
            isReady = GameData.Shared.curDate >= refreshDate;
            TimeSpan timeSpan = refreshDate - GameData.Shared.curDate;
            string desc = string.Format("{0}天{1}小时", (int)timeSpan.TotalDays, timeSpan.Hours);
            transform.Find("Time/Text").GetComponent<Text>().text = isReady ? readyStr : desc;
            readyDelegate?.Invoke(isReady, GameData.Shared.curDate);
        }
    }

    /// <summary>
    /// The delegate is stored in a field rather than captured, because the result arrives later in
    /// FinishWatchAd through a notification.
    /// </summary>
    public void AddWatchAd(RefreshDelegate refreshDelegate)
    {
        this.refreshDelegate = refreshDelegate;
        Button btnRefresh = transform.Find("Refresh").GetComponent<Button>();
        // Clearing the listeners keeps repeated setup calls from stacking several handlers on one
        // button.
        btnRefresh.onClick.RemoveAllListeners();
        btnRefresh.onClick.AddListener(delegate ()
        {
            WaitVC.Create(transform.root, "加载中……");
            // One observer at a time, removed when a WatchTV event with the "Refresh" placement
            // arrives.
            Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.WatchTV, FinishWatchAd);
            Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.WatchTV, FinishWatchAd);
            PlatformModel.Shared.ShowAd("Refresh");
        });
    }

    private void FinishWatchAd(NotifyEvent evt)
    {
        // Expects args as [success bool, message string, placement id string]; a different layout
        // makes these casts throw.
        bool isSuccess = (bool)evt.args[0];
        string msg = (string)evt.args[1];
        string placementId = (string)evt.args[2];
        // Events for other placements are ignored, and the observer and wait panel stay in place
        // for them.
        if (placementId == "Refresh")
        {

            if (isSuccess)
            {
                refreshDelegate?.Invoke();
            }
            else
            {
                // 失败
                AlertUtil.Show(transform.root, "刷新失败", msg, false);
            }
            // The observer is removed and the wait panel closed on both success and failure.
            Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.WatchTV, FinishWatchAd);
            WaitVC.Close(transform.root);
        }
    }

    /// <summary>
    /// A null canRefreshDelegate means a refresh is always allowed. The cost is charged through
    /// hero.Cost, and refreshDelegate runs only if that returns true.
    /// </summary>
    public void AddAction(string costId, int costNum, RefreshDelegate refreshDelegate, CanRefreshDelegate canRefreshDelegate = null)
    {
        Button buttonRefresh = transform.Find("Refresh").GetComponent<Button>();
        buttonRefresh.onClick.RemoveAllListeners();
        buttonRefresh.onClick.AddListener(delegate ()
        {
            if (canRefreshDelegate == null || canRefreshDelegate.Invoke())
            {
                // Only Gold costs of at least 10 ask for confirmation first. For example, Gold 5
                // is charged at once, while Gold 10 opens a dialog naming the product and amount
                // and charges only on OK.
                if (costId == "Gold" && costNum >= 10)
                {
                    AlertUtil.Show(transform.root, "刷新",
                        string.Format("是否花费【{0} x {1}】进行刷新？",
                            Singleton<DataManager>.Shared.ProductNameById(costId),
                            costNum), false).okDelegate = delegate ()
                            {
                                if (GameData.Shared.hero.Cost(costId, costNum))
                                {
                                    refreshDelegate?.Invoke();
                                }
                                else
                                {
                                    ToastUtil.Show(transform, "金钱不足！");
                                }
                            };
                }
                else
                {
                    if (GameData.Shared.hero.Cost(costId, costNum))
                    {
                        refreshDelegate?.Invoke();
                    }
                    else
                    {
                        ToastUtil.Show(transform, "金钱不足！");
                    }
                }
            }
        });
        transform.Find("Refresh/Price").GetComponent<CostVC>().Init(costId, costNum, "", 0);
    }

    public delegate bool CanRefreshDelegate();
    public delegate void ReadyDelegate(bool isReady, DateTime nowTime);
    public delegate void RefreshDelegate();
}
