/*
 * Keeps an in-memory log shared by all instances, appended through the static Log method and
 * redrawn with its length every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogVC : MonoBehaviour
{
    static string logStr = "";

    public static void Log(object msg)
    {
        // Once the buffer passes 10,000 characters, it is wiped entirely before the new entry is
        // added, not trimmed.
        if (logStr.Length > 10000)
        {
            logStr = "";
        }
        logStr += "[" + StringUtil.ColorStr(System.DateTime.Now.ToString("MM月dd日 HH:mm:ss"), Color.green) + "]" + msg + "\n";
        Debug.Log(msg);
    }

    // Use this for initialization
    void Start()
    {
        Button clear = transform.Find("Clear").GetComponent<Button>();
        clear.onClick.AddListener(delegate ()
        {
            logStr = "";
        });
    }

    // Update is called once per frame
    void Update()
    {
        Text numText = transform.Find("Num").GetComponent<Text>();
        numText.text = string.Format("字符数：{0}", logStr.Length);

        Text contentText = transform.Find("Content/Text").GetComponent<Text>();
        contentText.text = logStr;
    }
}
