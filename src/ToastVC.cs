/*
 * Removes its toast; a top tip also removes its text from ToastUtil.topTips, only the first equal
 * entry when texts repeat.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ToastVC:MonoBehaviour
{
    public void Disappear()
    {
        if(name == "TopTip")
        {
            string tip = transform.GetComponent<Text>().text;
            ToastUtil.topTips.Remove(tip);
        }
        GameObject.Destroy(gameObject);
    }
}
