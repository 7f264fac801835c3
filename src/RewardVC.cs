/*
 * Reward popup: Create builds the panel inside an AlertsVC container and stores the title, message
 * and OK callback, then callers Add products and may set audioName before Start runs RefreshView
 * once. RefreshView plays the optional sound, fills the texts, makes OK run okDelegate and close
 * the panel, and builds one clickable row per reward that opens its product info.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 奖励提示
internal class RewardVC : MonoBehaviour
{
    private List<Product> rewards = new List<Product>();

    private string title;
    private string msg;
    public string audioName;

    private AlertDelegate okDelegate;

    // Start is called before the first frame update
    private void Start()
    {
        RefreshView();
    }

    public static RewardVC Create(Transform parent, string title, string msg, AlertDelegate okDelegate = null)
    {

        RewardVC rewardVC = TransformUtil.BuildPrefab(AlertsVC.Create(parent), "Prefab/RewardPanel", false).GetComponent<RewardVC>();
        rewardVC.title = title;
        rewardVC.msg = msg;
        rewardVC.okDelegate = okDelegate;
        return rewardVC;
    }

    /// <summary>
    /// Must be called before Start, since rows are built only once in RefreshView.
    /// </summary>
    public void Add(Product reward)
    {
        rewards.Add(reward);
    }

    /// <summary>
    /// 刷新
    /// </summary>
    private void RefreshView()
    {
        // The clip is loaded whenever a name is set, but it plays only if sound is enabled.
        if (audioName != null && audioName != "")
        {
            AudioSource audioSource = GetComponent<AudioSource>();
            audioSource.clip = Resources.Load<AudioClip>("Audio/" + audioName);
            if (GameData.Shared.isPlaySound)
            {
                audioSource.Play();
            }
        }
        transform.Find("Title/Text").GetComponent<Text>().text = title;
        transform.Find("Msg").GetComponent<Text>().text = msg;

        transform.Find("Action/Ok").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            okDelegate?.Invoke();
            Destroy(gameObject);
        });

        AutoListVC autoList = transform.Find("List").GetComponent<AutoListVC>();
        autoList.Clear();
        foreach (Product item in rewards)
        {
            Transform node = autoList.BuildNode();
            // QualityColors is indexed directly by the product's quality.
            node.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[item.quality];
            node.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + item.icon);
            node.Find("Name").GetComponent<Text>().text = item.name;
            // Armor always shows its level; other items show it only above 1, so a level 1 armor
            // shows "Lv1" and a level 1 potion shows nothing.
            node.Find("Level").GetComponent<Text>().text = item is Armor || item.level > 1 ? "Lv" + item.level : "";
            // Counts appear only for stackable products.
            node.Find("Num").GetComponent<Text>().text = item.canStack ? "" + item.Num : "";
            node.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                // Each row's closure captures its own item, so a click opens the product for that
                // row.
                ProductInfoVC.Create(transform, item);
            });
        }
    }

    public delegate void AlertDelegate();
}
