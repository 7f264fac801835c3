/*
 * Debug panel that, on opening, serializes the shared game data to indented JSON and writes it to
 * the hero's save file. It also shows the hero id and the JSON length. Its Update button reloads
 * GameData.Shared from that same file.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class EditVC : MonoBehaviour
{
    static string logStr = "";

    // Use this for initialization
    void Start()
    {
        Button update = transform.Find("Update").GetComponent<Button>();
        update.onClick.AddListener(delegate ()
        {
            GameData.Shared = GameData.Load(Singleton<FileUtil>.Shared.LoadText("/Save/" + GameData.Shared.hero.id + "/GameData.json", false, null, null));
        });
        RefreshView();
    }

    void RefreshView()
    {
        // TypeNameHandling.Auto writes type names where a declared type differs from the runtime
        // one, so polymorphic members can be restored when the file is loaded again.
        string jsonStr = JsonConvert.SerializeObject(GameData.Shared, Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.Auto
        });

        Singleton<FileUtil>.Shared.SaveText("/Save/" + GameData.Shared.hero.id + "/GameData.json", jsonStr, false, null, delegate (bool result, string msg)
        {
            if (!result)
            {
                // A failed save is reported in an alert on the main view; a successful save shows
                // nothing.
                AlertUtil.Show(MainVC.shared.transform, "保存游戏", msg, false);
            }
        });

        InputField input = transform.Find("Content/InputField").GetComponent<InputField>();
        input.text = GameData.Shared.hero.id;

        Text numText = transform.Find("Num").GetComponent<Text>();
        numText.text = string.Format("字符数：{0}", jsonStr.Length);
    }
}
