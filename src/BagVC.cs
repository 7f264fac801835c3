/*
 * Opens the bag through its BagFilterVC child with a given filter and action set, closing itself
 * after a non-stacking item is equipped or replaced. Closing moves the game clock forward one
 * hour, announces the time change and saves.
 */
using UnityEngine;
using UnityEngine.UI;

class BagVC : MonoBehaviour {
    void Start() {
    }

    void OnDestroy() {
        GameData.Shared.curDate = GameData.Shared.curDate.AddHours(1);
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.RefreshTime);
        GameData.Save();
    }

    public void Init(BagFilterVC.Filter filter, ProductInfoVC.Action showAction = ProductInfoVC.Action.Use, ProductInfoVC.ActionDelegate actionDelegate = null) {
        var bagFilterVC = this.transform.Find("BagFilterPanel").GetComponent<BagFilterVC>();
        bagFilterVC.filter = filter;
        // The caller's delegate runs first so it sees the item before this view is destroyed;
        // stackable items and Use, Sale or Takeoff leave the bag open.
        bagFilterVC.setAction(showAction, (targetAction, product) => {
                                  actionDelegate?.Invoke(targetAction, product);
                                  if (!product.canStack) {
                                      if ((targetAction & ProductInfoVC.Action.Equip) != ProductInfoVC.Action.None || (targetAction & ProductInfoVC.Action.Replace) != ProductInfoVC.Action.None) {
                                          Destroy(this.gameObject);
                                      }
                                  }
                              });
    }

    public void setActionProduct(Product actionProduct) {
        // Sets the item that armor red markers are compared against.
        this.transform.Find("BagFilterPanel").GetComponent<BagFilterVC>().actionProduct = actionProduct;
    }
}
