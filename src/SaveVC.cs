/*
 * Lists local saves so the player can enter, delete or back them up, and can download a save by
 * ID. Init scans each folder under the persistent Save directory, newest first, and keeps each
 * GameData that loads. RefreshView then fetches the server list and, for each save, its online
 * record, and adds a row only when the save's server is found. Each row's buttons enter the game,
 * delete the folder or upload the save. Deleting and downloading both rerun Init and RefreshView
 * so the list matches the disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class SaveVC : MonoBehaviour
{
    /// <summary>
    /// Saves read by Init, in newest-first folder order; RefreshView builds its rows from this
    /// list.
    /// </summary>
    List<GameData> gameDatas = new List<GameData>();
    void Start()
    {
        Init();
        RefreshView();
        AddAction();
    }
    void Update()
    {
        
    }
    void Init()
    {
        // Cleared first because Init runs again after every delete or download.
        gameDatas.Clear();
        string savePath = Application.persistentDataPath + "/Save";
        if (Directory.Exists(savePath))
        {
            DirectoryInfo saveDir = new DirectoryInfo(savePath);
            List<DirectoryInfo> saveDirs = new List<DirectoryInfo>(saveDir.GetDirectories());
            // Sorted by LastWriteTime in descending order, so the most recently written save comes
            // first.
            saveDirs.Sort(new System.Comparison<DirectoryInfo>((left, right) =>
            {
                return right.LastWriteTime.CompareTo(left.LastWriteTime);
            }));
            foreach (DirectoryInfo di in saveDirs)
            {
                // The folder name from its ninth character on is passed to LoadText along with the
                // path. A failed read shows an alert, and a null result is skipped.
                GameData gameData = GameData.Load(Singleton<FileUtil>.Shared.LoadText("/Save/" + di.Name + "/GameData.json", true, di.Name.Substring(8), (result, msg) =>
                {
                    if (result == false)
                    {
                        AlertUtil.Show(transform, "读取存档", msg);
                    }
                }));
                if (gameData != null)
                {
                    gameDatas.Add(gameData);
                }
            }
        }
        // Shown when no folder exists or no save could be loaded.
        if (gameDatas.Count == 0)
        {
            AlertUtil.Show(transform, "提示", "尚未搜寻到任何异世界！");
        }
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
            // Cleared once per server fetch; rows are added later, from each save's own fetch
            // callback.
            listVC.Clear();
            foreach (GameData data in gameDatas)
            {
                OnlineModel.FetchGameData(data.hero.id, delegate (Exception fetchEx, Parse.ParseObject pObj)
                {
                    if (fetchEx != null)
                    {
                        AlertUtil.Show(transform, "错误", "如未加载出已有角色，请重新打开此界面进行尝试！" + fetchEx.Message);
                        return;
                    }
                    // Starts empty, so a save with no online record or no BlackReason can still be
                    // entered.
                    string blackReason = "";
                    if (pObj != null)
                    {
                        pObj.TryGetValue<string>("BlackReason", out blackReason);
                        string serverId = "";
                        pObj.TryGetValue<string>("Server", out serverId);
                        // A non-empty server from the online record replaces the save's local
                        // serverId before the server is looked up.
                        if (serverId?.Length > 0)
                        {
                            data.serverId = serverId;
                        }
                    }
                    ServerItem server = ServerById(servers, data.serverId);
                    // Saves whose server is not in the fetched list get no row.
                    if (server == null)
                    {
                        return;
                    }
                    try
                    {
                        Transform tNode = listVC.BuildNode();
                        tNode.Find("Name").GetComponent<Text>().text = data.hero.name;
                        tNode.Find("Level").GetComponent<Text>().text = string.Format("Lv.{0}", data.hero.level);
                        tNode.Find("Power").GetComponent<Text>().text = string.Format("战力：{0}", data.GetTeamPower());
                        tNode.Find("Gold").GetComponent<Text>().text = string.Format("水晶：{0}", data.hero.Gold);
                        tNode.Find("Coin").GetComponent<Text>().text = string.Format("钻石：{0}", data.hero.Coin);
                        tNode.Find("Server").GetComponent<Text>().text = "宇宙：" + server?.name;
                        tNode.Find("StayCity").GetComponent<Text>().text = "当前逗留城市：" + Singleton<DataManager>.Shared.getCityById(data.hero.curStayCity)?.name;
                        tNode.Find("Date").GetComponent<Text>().text = "当前日期：" + data.curDate.ToString("yyyy年MM月dd日 HH点");
                        tNode.Find("Bg").GetComponent<Image>().color = GameData.QualityColors[data.hero.quality];
                        TransformUtil.ImageCenterCrop(tNode.Find("Image"), "Role/" + data.hero.image);
                        // Entering is refused when the online record gives a reason, or when the
                        // app version is older than the server's clientVersion. Otherwise the save
                        // becomes GameData.Shared before the map panel is built.
                        tNode.Find("Enter").GetComponent<Button>().onClick.AddListener(delegate
                        {
                            if (blackReason?.Length > 0)
                            {
                                AlertUtil.Show(transform, "提示", blackReason, true);
                                return;
                            }
                            string verStr = Application.version;
                            // Compared part by part as numbers, so "1.10" is above "1.9".
                            if (new Version(verStr).CompareTo(new Version(server.clientVersion)) < 0)
                            {
                                AlertUtil.Show(transform, "提示", "当前宇宙需要客户端版本" + server.clientVersion + "才能进入，请到应用市场中进行更新！当前版本为" + verStr);
                                return;
                            }
                            GameData.Shared = data;
                            TransformUtil.BuildPrefab(transform.root, "Prefab/MapPanel", true);
                            Destroy(gameObject);
                        });
                        tNode.Find("Delete").GetComponent<Button>().onClick.AddListener(delegate
                        {
                            AlertUtil.Show(transform, "提示", "是否遗忘" + StringUtil.ColorStr(data.hero.name, Color.green) + "所在的世界，遗忘此世界后将再也无法找到此世界的入口？").okDelegate = delegate
                            {
                                // Removes the folder named by the hero id, with its contents, once
                                // the player confirms.
                                Directory.Delete(Application.persistentDataPath + "/Save/" + data.hero.id, true);
                                Init();
                                RefreshView();
                            };
                        });
                        tNode.Find("Upload").GetComponent<Button>().onClick.AddListener(delegate
                        {
                            AlertUtil.Show(transform, "存档备份", "是否备份此存档到云端？").okDelegate = delegate
                            {
                                OnlineModel.UploadGameSave(data, delegate (bool result, string msg)
                                {
                                    AlertUtil.Show(transform, "备份存档", msg, true);
                                });
                            };
                        });
                    }
                    catch (Exception e)
                    {
                        // Errors while filling a row are logged, and that row's remaining fields
                        // are left unset.
                        LogVC.Log(e.Message);
                    }
                });
            }
        });
    }
    ServerItem ServerById(List<ServerItem> servers, string id)
    {
        // Linear search by exact id; returns null when nothing matches.
        foreach (var server in servers)
        {
            if (id == server.id)
            {
                return server;
            }
        }
        return null;
    }
    void AddAction()
    {
        transform.Find("Fetch").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The entered ID goes to FetchGameSave, whose callback reloads saves from disk and
            // rebuilds the list.
            AlertInputVC.Create(transform, "下载存档", "请输入存档ID，联系作者获取。", false).okDelegate = (string text) =>
            {
                OnlineModel.FetchGameSave(text, () =>
                {
                    Init();
                    RefreshView();
                });
            };
        });
    }
}
