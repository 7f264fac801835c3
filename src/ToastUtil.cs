/*
 * Shows toasts under the canvas root. Top tips are stacked 20 units lower for each tip still
 * listed in topTips, and ToastVC.Disappear removes tips from that list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class ToastUtil
{
    public static List<string> topTips = new List<string>();
    public static void Show(Transform parent, string msg)
    {
        var toast = TransformUtil.BuildPrefab(parent.root, "Prefab/Toast", true);
        toast.Find("Text").GetComponent<Text>().text = msg;

    }

    public static void ShowTop(Transform parent, string msg)
    {
        var toast = TransformUtil.BuildPrefab(parent.root, "Prefab/TopTip", true);
        // ToastVC.Disappear relies on this name to remove the tip's text from topTips.
        toast.name = "TopTip";
        toast.localPosition = new Vector3(toast.localPosition.x, toast.localPosition.y - topTips.Count * 20);
        toast.GetComponent<Text>().text = msg;
        topTips.Add(msg);
    }
}
