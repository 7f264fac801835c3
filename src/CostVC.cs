/*
 * Shows one cost or reward entry. Init asks the DataManager for a product built from the id and
 * amount, then RefreshView draws its icon and a label in one of three layouts chosen by showType.
 * For a non-negative amount it also compares the hero's bag count with costNum and stores the
 * result in isEnough. A negative amount instead hides the icon and shows only desc.
 */
using UnityEngine;
using UnityEngine.UI;

public class CostVC : MonoBehaviour
{
    public Product product;
    public string costId;
    public int costNum;
    int showType;
    public bool isEnough;

    public const int ShowSimple = 0;
    public const int ShowCostDetail = 1;
    public const int ShowReward = 2;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(string costId, int costNum, string desc = "", int showType = 0)
    {
        this.costId = costId;
        this.costNum = costNum;
        this.showType = showType;
        this.product = Singleton<DataManager>.Shared.CreateProduct(costId, 1, costNum);
        this.desc = desc;
        RefreshView();
    }

    void RefreshView()
    {
        if (product.Num >= 0)
        {
            // The bag count is looked up by product id and level. isEnough is updated only in this
            // branch, so for negative amounts it keeps its earlier value.
            int curNum = GameData.Shared.hero.bag.GetNum(product.id, product.level);
            this.isEnough = curNum >= costNum;
            switch (showType)
            {
                case ShowSimple:
                    {
                        Image icon = transform.Find("Icon").GetComponent<Image>();
                        icon.sprite = Resources.Load<Sprite>("Product/" + product.icon);

                        Text num = transform.Find("Num").GetComponent<Text>();
                        // Simple layout: the formatted amount followed by desc.
                        num.text = string.Format("{0}{1}", StringUtil.FormatNum(product.Num), desc);
                    }
                    break;
                case ShowCostDetail:
                    {
                        Image icon = transform.Find("Icon").GetComponent<Image>();
                        icon.sprite = Resources.Load<Sprite>("Product/" + product.icon);

                        Text num = transform.Find("Num").GetComponent<Text>();
                        // Shows held against required, e.g. "Iron(3/5)" when the bag holds 3 of
                        // the 5 needed.
                        num.text = string.Format("{0}({1}/{2})", product.name, curNum, costNum);
                    }
                    break;
                case ShowReward:
                    {
                        Image icon = transform.Find("Icon").GetComponent<Image>();
                        icon.sprite = Resources.Load<Sprite>("Product/" + product.icon);

                        Text num = transform.Find("Num").GetComponent<Text>();
                        // Reward layout: name and raw amount, e.g. "Iron x 5".
                        num.text = string.Format("{0} x {1}", product.name, product.Num);
                    }
                    break;
            }
        }
        else
        {
            Transform icon = transform.Find("Icon");
            icon.gameObject.SetActive(false);

            Text num = transform.Find("Num").GetComponent<Text>();
            num.text = desc;
        }
    }

    string desc = "";

    /// <summary>
    /// Puts the amount and the name together with no separator, e.g. 5 and Iron gives "5Iron".
    /// </summary>
    public string Desc()
    {
        return string.Format("{0}{1}", product.Num, product.name);
    }
}
