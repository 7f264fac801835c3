/*
 * Shows a wait panel with a message and closes it by name. Create records the panel's object name
 * in a static field, so Close(parent) finds and destroys the panel with that name under the
 * parent. The message text is applied in Start.
 */
using UnityEngine;

internal class WaitVC : MonoBehaviour
{
    string msg;
    static string nodeName;

    // Start is called before the first frame update
    void Start()
    {
        RefreshView();
    }

    public static WaitVC Create(Transform parent, string msg)
    {
        var waitVC = TransformUtil.BuildPrefab(parent, "Prefab/WaitPanel", true).GetComponent<WaitVC>();
        waitVC.msg = msg;
        nodeName = waitVC.transform.name;
        return waitVC;
    }

    public static void Close(Transform parent)
    {
        if (nodeName != null)
        {
            Transform old = parent.Find(nodeName);
            if (old != null)
            {
                Destroy(old.gameObject);
            }
        }
    }

    void RefreshView()
    {
        transform.Find("Msg").GetComponent<UnityEngine.UI.Text>().text = msg;
    }
}
