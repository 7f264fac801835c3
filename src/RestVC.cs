/*
 * Rest panel where a slider picks how much energy to recover, which is turned into hours and a
 * cost; OK charges the cost and reports the hours to restDelegate. Use Open to create it, because
 * it sets the fields right after building the prefab and Start, which runs later, reads them to
 * set up the slider.
 */
using UnityEngine;
using UnityEngine.UI;

// 休息类型选择
public class RestVC : MonoBehaviour
{
    private string costId;
    private int costPerHour;
    private int min;
    private int max;
    /// <summary>
    /// Divisor used to turn the slider's energy value into hours in RefreshView.
    /// </summary>
    private int energyPerHour = 1;

    public RestDelegate restDelegate;

    private int costNum;
    private int time;
    private Transform costNode;
    private Slider slider;

    // Start is called before the first frame update
    private void Start()
    {
        costNode = transform.Find("Cost");
        slider = costNode.Find("Slider").GetComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        // The slider starts at max, so the first view offers the largest rest.
        slider.value = max;
        RefreshView();
        costNode.Find("Slider").GetComponent<Slider>().onValueChanged.AddListener(delegate (float value)
        {
            RefreshView();
        });
        transform.Find("OK").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            // 检查材料是否足够
            if (GameData.Shared.hero.Cost(costId, costNum))
            {
                // Called only with true; hours is the truncated time from the last RefreshView.
                restDelegate?.Invoke(true, time);
            }
            else
            {
                ToastUtil.Show(transform, "金钱不足。");
            }
            // The panel closes after OK whether or not the charge went through.
            Destroy(gameObject);
        });
        transform.Find("Cancel").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            Destroy(gameObject);
        });
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void RefreshView()
    {
        // Cost is computed from the unrounded hours and time is truncated separately. Example:
        // slider 6, energyPerHour 2, costPerHour 10 gives 3 hours and cost 30; slider 5 gives 2
        // hours and cost 25.
        costNum = (int)((slider.value / energyPerHour) * costPerHour);
        time = (int)(slider.value / energyPerHour);
        transform.Find("Desc").GetComponent<Text>().text = string.Format("休息{0}小时，可回复{1}点体力。", time, slider.value);
        costNode.Find("Coin").GetComponent<Text>().text = string.Format("{0}", costNum);
        costNode.Find("Time").GetComponent<Text>().text = string.Format("{0}小时", time);
    }

    public static void Open(Transform trans, int min, int max, int energyPerHour, string costId, int costPerHour, RestDelegate restDelegate)
    {
        // Returns without building a panel when energy is already at or above the VIP cap.
        if (GameData.Shared.hero.Energy >= GameData.Shared.vip.cur.energyMax)
        {
            ToastUtil.Show(trans, "体力已满，无需休息");
            return;
        }
        RestVC restVC = TransformUtil.BuildPrefab(trans, "Prefab/RestPanel", true).GetComponent<RestVC>();
        restVC.min = min;
        restVC.max = max;
        restVC.energyPerHour = energyPerHour;
        restVC.costId = costId;
        restVC.costPerHour = costPerHour;
        restVC.restDelegate = restDelegate;
    }

    public delegate void RestDelegate(bool isRest, int hours);
}
