/*
 * Settings panel that connects the music and sound toggles to GameData, offers a gift-code prompt,
 * debug-only log and edit panels, a version label and a rating button, and shows the total play
 * time refreshed every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// 设置
public class SetVC : MonoBehaviour
{
    private TimeSpan interval;

    // Start is called before the first frame update
    private void Start()
    {
        // The listeners are added before the toggles are set from GameData, so setting them may
        // fire these handlers; they then write back the same value and, for music, post
        // ChangeMusic again.
        transform.Find("Music").GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn)
        {
            GameData.Shared.isPlayMusic = isOn;
            Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.ChangeMusic, typeof(CityVC), isOn);
        });
        transform.Find("Sound").GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn)
        {
            GameData.Shared.isPlaySound = isOn;
        });
        // 礼包
        transform.Find("Gift").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            AlertInputVC.Create(transform, "获取礼包", "请输入礼包码以获取礼包：", false).okDelegate = delegate (string id)
              {
                  // Only failures are shown here; a successful check shows nothing in this panel.
                  OnlineModel.CheckGiftAll(id, delegate (bool result, string msg)
                  {
                      if (!result)
                      {
                          AlertUtil.Show(transform, "获取礼包", msg, false);
                      }
                  });
              };
        });
        transform.Find("Music").GetComponent<Toggle>().isOn = GameData.Shared.isPlayMusic;
        transform.Find("Sound").GetComponent<Toggle>().isOn = GameData.Shared.isPlaySound;
        // The Log and Edit buttons are visible only in debug builds.
        transform.Find("Log").gameObject.SetActive(GameData.isDebug);
        transform.Find("Log").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            TransformUtil.BuildPrefab(transform.root, "Prefab/LogPanel", true);
        });
        transform.Find("Edit").gameObject.SetActive(GameData.isDebug);
        transform.Find("Edit").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            TransformUtil.BuildPrefab(transform.root, "Prefab/EditPanel", true);
        });
        transform.Find("Version").GetComponent<Text>().text = "版本：" + Application.version;

        transform.Find("Cost").GetComponent<CostVC>().Init("Gold", 100, "", 0);
        // The cost badge appears only while the current version has not been rated.
        transform.Find("Cost").gameObject.SetActive(GameData.Shared.lastAppraiseVersion != Application.version);
        transform.Find("Appraise").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            // Both branches open the rating page and differ only in the message; no reward is
            // granted here.
            if (GameData.Shared.lastAppraiseVersion == Application.version)
            {
                AlertUtil.Show(transform, "五星好评", "当前版本已进行过评价，不能再次获得奖励，确认前往评价？", false).okDelegate = delegate ()
                {
                    PlatformModel.Shared.Appraise();
                };
            }
            else
            {
                AlertUtil.Show(transform, "五星好评", "进行五星好评可获得100水晶奖励，确认前往评价？", false).okDelegate = delegate ()
                {
                    PlatformModel.Shared.Appraise();
                };
            }
        });
        OnlineModel.Shared.CheckSpeedCheat(null);
    }

    // Update is called once per frame
    private void Update()
    {
        // Days are not capped. Example: 90061 seconds shows 1 day, 1 hour, 1 minute, 1 second.
        interval = TimeSpan.FromSeconds(GameData.Shared.totalRunSeconds);
        transform.Find("PlayTime").GetComponent<Text>().text = string.Format("已游戏时间：{0}天{1}小时{2}分{3}秒", interval.Days, interval.Hours, interval.Minutes, interval.Seconds);
    }
}
