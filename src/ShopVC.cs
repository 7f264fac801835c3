/*
 * Shows a product list as shop rows and hands purchases to buyDelegate. Init stores the list and
 * must come before Refresh, which builds one row per product into the Content list. With joinVip
 * set, prices use the current VIP's cocDiscount and a discount flag is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopVC : MonoBehaviour
{
    public delegate void BuyDelegate(Product product);

    private List<Product> products;
    public BuyDelegate buyDelegate;
    public bool joinVip = false; // 是否加入VIP后的优惠

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Init(List<Product> products)
    {
        this.products = products;
    }

    public bool showNum = true;

    public void Refresh()
    {
        var content = transform.Find("Content").GetComponent<AutoListVC>();
        content.Clear();
        
        var vip = GameData.Shared.vip;

        foreach (var product in products)
        {
            var node = content.BuildNode();
            node.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[product.quality];
            node.Find("Bg/Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + product.icon);
            node.Find("Bg/Icon").GetComponent<Button>().onClick.AddListener(() =>
            {
                ProductInfoVC.Create(this.transform, product);
            });
            node.Find("Bg/Num").GetComponent<Text>().text = showNum ? $"{product.Num}" : "";
            node.Find("Bg/Red").gameObject.SetActive(joinVip && Singleton<RedModel>.Shared.RedCocGift(product));
            node.Find("Bg/Vip").GetComponent<Text>().text = $"VIP{product.vipLimit}";
            node.Find("Bg/Vip").gameObject.SetActive(product.vipLimit > 0);
            node.Find("Name").GetComponent<Text>().text = product.name;
            node.Find("Desc").GetComponent<Text>().text = product.desc;
            // cocDiscount is in tenths: 8 turns a price of 200 into 160, and a value of 10 or more
            // keeps the flag hidden.
            var costNum = joinVip ? (int)(product.CostNum * vip.cur.cocDiscount / 10f) : product.CostNum;
            node.Find("Price").GetComponent<CostVC>().Init(product.costId, costNum, "", 0);
            node.Find("Flag/Text").GetComponent<Text>().text = $"{vip.cur.cocDiscount}折";
            node.Find("Flag").gameObject.SetActive(joinVip && vip.cur.cocDiscount < 10);
            // An actionState, when present, sets the button label and whether buying is allowed.
            // Without one, any stock left enables the button.
            node.Find("Buy/Text").GetComponent<Text>().text = product.actionState?.name ?? (product.Num > 0 ? "购买" : "已售罄");
            node.Find("Buy").GetComponent<Button>().interactable = product.actionState?.canBuy ?? product.Num > 0;
            node.Find("Buy").GetComponent<Button>().onClick.AddListener(() =>
            {
                // vip.level is read when the button is clicked, from the vip object captured
                // during Refresh.
                if (vip.level < product.vipLimit)
                {
                    AlertUtil.Show(this.transform.root, "购买", $"此商品需要达到【VIP{product.vipLimit}】才可购买。", false);
                }
                else
                {
                    // Only Gold prices of 100 or more ask for confirmation. The check uses the
                    // undiscounted CostNum while the prompt shows costNum, and the delegate
                    // receives the product itself.
                    if (product.costId == "Gold" && product.CostNum >= 100)
                    {
                        AlertUtil.Show(this.transform.root, "购买", $"是否花费【{DataManager.Shared.ProductNameById(product.costId)} x {costNum}】购买【{product.name}】？", false).okDelegate = () =>
                        {
                            buyDelegate?.Invoke(product);
                        };
                    }
                    else
                    {
                        buyDelegate?.Invoke(product);
                    }
                }
            });
        }
    }
}
