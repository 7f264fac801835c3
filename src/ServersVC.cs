/*
 * Lists the fetched servers with their state and devices. Choosing one starts a new GameData bound
 * to that server and opens the prelude panel in place of this screen, as long as the app version
 * meets the server's minimum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class ServersVC : MonoBehaviour
{
    void Start()
    {
        RefreshView();
    }
    void RefreshView()
    {
        OnlineModel.FetchServers(delegate (Exception ex, List<ServerItem> servers)
        {
            if (ex != null)
            {
                AlertUtil.Show(transform, "错误", ex.Message);
                return;
            }
            AutoListVC listVC = transform.Find("List/Content").GetComponent<AutoListVC>();
            listVC.Clear();
            foreach (ServerItem server in servers)
            {
                Transform tNode = listVC.BuildNode();
                tNode.Find("Name").GetComponent<Text>().text = server.name;
                tNode.Find("State").GetComponent<Text>().text = server.state;
                string devStr = "";
                // Joins devices with an ideographic comma and puts none after the last, so A, B, C
                // becomes A、B、C.
                for (int i = 0; i < server.devices.Count; i ++)
                {
                    devStr += server.devices[i].ToString();
                    if (i != server.devices.Count - 1)
                    {
                        devStr += "、";
                    }
                }
                tNode.Find("Devices").GetComponent<Text>().text = devStr;
                tNode.GetComponent<Button>().onClick.AddListener(delegate
                {
                    string verStr = Application.version;
                    // Compared part by part as numbers, as on the save screen.
                    if (new Version(verStr).CompareTo(new Version(server.clientVersion)) < 0)
                    {
                        AlertUtil.Show(transform, "提示", "当前宇宙需要客户端版本" + server.clientVersion + "才能进入，请到应用市场中进行更新！当前版本为" + verStr);
                        return;
                    }
                    // A new GameData replaces any shared one, and only its serverId is set here.
                    GameData.Shared = new GameData();
                    GameData.Shared.serverId = server.id;
                    TransformUtil.BuildPrefab(transform.parent, "Prefab/PreludePanel", true);
                    Destroy(gameObject);
                });
            }
        });
    }
}
/// <summary>
/// Server entry as passed back by OnlineModel.FetchServers; clientVersion must parse as
/// System.Version for the entry checks, and devices are shown through their ToString.
/// </summary>
public class ServerItem
{
    public string id;
    public string name;
    public string state;
    public string clientVersion;
    public List<object> devices;
}
