/*
 * Quantity picker for selling: a slider between min and max, where each change asks changeDelegate
 * for the products earned at that quantity and lists them. OK hands the quantity and the latest
 * product list to okDelegate and closes the panel. Open sets the fields that Start reads; both
 * delegates are invoked without null checks, so Open needs both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 出售显示
public class SaleVC : MonoBehaviour
{
    private int min;
    private int max;
    private string title;
    private string desc;
    private List<Product> products;
    public ChangeDelegate changeDelegate;
    public OkDelegate okDelegate;

    private Transform changeNode;
    private Slider slider;

    // Start is called before the first frame update
    private void Start()
    {
        changeNode = transform.Find("Change");

        slider = changeNode.Find("Slider").GetComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        // The slider starts at min.
        slider.value = min;

        // This first call fills products, so OK always has a list even if the slider is never
        // moved.
        RefreshView();
        changeNode.Find("Slider").GetComponent<Slider>().onValueChanged.AddListener(delegate (float value)
        {
            RefreshView();
        });
        transform.Find("OK").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            // products comes from the last RefreshView, so it matches the value being confirmed.
            okDelegate.Invoke((int)slider.value, products);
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
        transform.Find("Title/Text").GetComponent<Text>().text = title;
        // desc is a format string whose {0} gets the slider value; for example, "Sell {0}" at
        // value 3 shows "Sell 3".
        transform.Find("Desc").GetComponent<Text>().text = string.Format(desc, (int)slider.value);
        changeNode.Find("Min").GetComponent<Text>().text = string.Format("{0}", min);
        changeNode.Find("Max").GetComponent<Text>().text = string.Format("{0}", max);

        // The delegate is called on every slider change, and its result replaces products.
        products = changeDelegate.Invoke((int)slider.value);
        AutoListVC listVC = transform.Find("Earns").GetComponent<AutoListVC>();
        listVC.Clear();
        foreach (Product item in products)
        {
            Transform node = listVC.BuildNode();
            // Each earned product is shown as a cost widget with its id and Num.
            node.GetComponent<CostVC>().Init(item.id, item.Num, "", 0);
        }
    }

    public static void Open(Transform trans, string title, string desc, int min, int max, ChangeDelegate changeDelegate, OkDelegate okDelegate)
    {
        SaleVC saleVC = TransformUtil.BuildPrefab(trans, "Prefab/SalePanel", true).GetComponent<SaleVC>();
        saleVC.title = title;
        saleVC.desc = desc;
        saleVC.min = min;
        saleVC.max = max;
        saleVC.changeDelegate = changeDelegate;
        saleVC.okDelegate = okDelegate;
    }

    public delegate List<Product> ChangeDelegate(int value);
    public delegate void OkDelegate(int value, List<Product> products);

}
