/*
 * Shows a one-line news message in a popup. The message is either supplied by the caller or drawn
 * at random from the news data, keeping only entries that fit the current city. Create runs Init
 * before Start, so msg is settled before ShowMsg types it out one character every 0.1 seconds. The
 * first tap finishes the typing at once; the next tap closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewsVC : MonoBehaviour
{
    public CityModel city;
    public Text text;

    /// <summary>
    /// An empty value means "pick one at random" in Init. showAll marks the message as fully
    /// printed.
    /// </summary>
    public string msg = "";
    public bool showAll;

    // Start is called before the first frame update
    void Start()
    {
        AddAction();
        RefreshView();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static NewsVC Create(Transform parent, CityModel city, string msg = "")
    {
        // The panel is built under the scene root, not under the given parent.
        var vc = TransformUtil.BuildPrefab(parent.root, "Prefab/NewsPanel", false).GetComponent<NewsVC>();
        vc.city = city;
        vc.msg = msg;
        vc.Init();
        return vc;
    }

    public void Init()
    {
        var news = Singleton<DataManager>.Shared.newsData.list;
        // Draws entries until one qualifies. When city is null, only NoLimt entries can qualify. A
        // message passed to Create skips this loop.
        while (msg == "")
        {
            var newsItem = news[RandomUtil.Rand(0, news.Length)];
            switch (newsItem.type)
            {
                case NewsType.NoLimt:
                    msg = newsItem.msg;
                    break;
                case NewsType.CurCity:
                    if (city != null && city.item.index == newsItem.city)
                    {
                        msg = newsItem.msg;
                    }
                    break;
                case NewsType.CityBefore:
                    // Applies only while the current city's index is below the entry's city index.
                    if (city != null && city.item.index < newsItem.city)
                    {
                        msg = newsItem.msg;
                    }
                    break;
                case NewsType.Monster:
                    var siegeCity = GameData.Shared.monsterSiege.GetReActiveCity();
                    // A Monster entry is used only if some city is under siege and it is not the
                    // current city. Its text gets that city's name through string.Format.
                    if (siegeCity != null && city != null && city.item.id != siegeCity.id)
                    {
                        msg = string.Format(newsItem.msg, siegeCity.name);
                    }
                    break;
            }
        }
    }

    void RefreshView()
    {
        text = transform.Find("Bg").Find("Text").GetComponent<Text>();

        text.text = "";
        // The tap hint stays hidden until typing ends.
        transform.Find("Bg").Find("Tap").gameObject.SetActive(false);

        StartCoroutine(ShowMsg());
    }

    void AddAction()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            // The first tap makes ShowMsg print everything. Once typing has finished on its own,
            // showAll is already true, so one tap closes the popup.
            if (!showAll)
            {
                showAll = true;
            }
            else
            {
                Destroy(gameObject);
            }
        });
    }

    private IEnumerator ShowMsg()
    {
        foreach (char item in msg)
        {
            // Checked before each character, so a tap shows the full message within one 0.1 second
            // step.
            if (showAll)
            {
                text.text = msg;
                break;
            }
            text.text += item;
            yield return new WaitForSeconds(0.1f);
        }
        transform.Find("Bg").Find("Tap").gameObject.SetActive(true);
        showAll = true;
    }
}
