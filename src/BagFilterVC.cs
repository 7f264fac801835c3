/*
 * Lists the hero's bag items that pass the chosen filter and opens an info panel for the row
 * toggled on. The list is rebuilt in full on Start and on each RefreshBag notification, whose
 * observer OnDestroy removes again. The action flags and delegate from setAction are handed to
 * each info panel and also decide which red marker a row shows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BagFilterVC : MonoBehaviour {
    public enum Filter {
        None,
        Armor,
        Weapon,
        Usable
    }

    public Filter filter;

    public Transform infoParent;

    public Product actionProduct;

    private ProductInfoVC.Action showAction;

    private ProductInfoVC.ActionDelegate actionDelegate;

    public void setAction(ProductInfoVC.Action showAction, ProductInfoVC.ActionDelegate actionDelegate) {
        this.showAction = showAction;
        this.actionDelegate = actionDelegate;
    }

    // Start is called before the first frame update
    void Start() {
        this.RefreshView();
        Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.RefreshBag, this.RefreshView);
    }

    void OnDestroy() {
        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.RefreshBag, this.RefreshView);
    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// The parameter only fits the notification callback shape and is not read.
    /// </summary>
    public void RefreshView(NotifyEvent evt = null) {
        var bag = GameData.Shared.hero.bag;
        var sizeText = this.transform.Find("Size").GetComponent<Text>();
        sizeText.text = "背包容量：" + StringUtil.ColorStr($"{bag.items.Count}/{GameData.Shared.vip.cur.bagMax}", bag.CheckSize(null) ? Color.green : Color.red);
        var list = this.transform.Find("List").Find("Content").GetComponent<AutoListVC>();
        list.Clear();
        foreach (var item in bag.items) {
            // None shows everything; otherwise Usable keeps Cost, Food, Special and Gift, Weapon
            // keeps armor with isWeapon, Armor keeps the other armor, and Prop items appear only
            // under None.
            if (filter != Filter.None
                && !((filter == Filter.Usable && (item is Cost || item is Food || item is Special || item is Gift))
                    || (filter == Filter.Weapon && (item is Armor weapon && weapon.isWeapon))
                    || (filter == Filter.Armor && (item is Armor armor && !armor.isWeapon)))) {
                continue;
            };
            var node = list.BuildNode();
            node.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[item.quality];
            node.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Product/" + item.icon);
            node.Find("Name").GetComponent<Text>().text = item.name;
            // Armor always shows its level, other items only above level 1; counts show for
            // stackable items or any count other than 1.
            node.Find("Level").GetComponent<Text>().text = item is Armor || item.level > 1 ? "Lv" + item.level : "";
            node.Find("Num").GetComponent<Text>().text = item.canStack || item.Num != 1 ? item.Num + "" : "";
            // The panel goes under infoParent when set, else under this view, and takes the action
            // settings current at toggle time.
            node.GetComponent<Toggle>().onValueChanged.AddListener((isOn) => {
                if (isOn) {
                    ProductInfoVC.Create(this.infoParent == null ? this.transform : infoParent, item).setAction(showAction, this.actionDelegate);
                }
            });
            // Equip or Replace lists mark armor compared against actionProduct, Use lists mark
            // items RedGift accepts, and other lists hide the marker.
            if (((this.showAction & ProductInfoVC.Action.Replace) != ProductInfoVC.Action.None)
                || ((this.showAction & ProductInfoVC.Action.Equip) != ProductInfoVC.Action.None)) {
                node.Find("Red").gameObject.SetActive(Singleton<RedModel>.Shared.RedArmor(this.actionProduct, item));
            } else if ((this.showAction & ProductInfoVC.Action.Use) != ProductInfoVC.Action.None) {
                node.Find("Red").gameObject.SetActive(Singleton<RedModel>.Shared.RedGift(item));
            } else {
                node.Find("Red").gameObject.SetActive(false);
            }
        }
    }
}
