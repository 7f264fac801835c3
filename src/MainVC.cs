/*
 * Drives the start screen. Start records the instance in shared, loads or creates a device id,
 * requests online resources for DataManager, registers the music and sound observers and wires the
 * Start, Load and Setup buttons. The Start and Load buttons open their panels only after
 * DataManager reports hadLoad. OnDestroy removes the same observers that Start added, and Update
 * pumps ThreadUtil every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainVC : MonoBehaviour {

    public static MainVC shared;

    void Start() {
        shared = this;
        FetchDeviceId();

        OnlineModel.Init(transform);
        // reses is stored only when the fetch succeeds, but LoadAll runs in both cases and reses
        // is cleared right after, so DataManager sees the fetched data only while LoadAll runs.
        OnlineModel.FetchRes((bool result, Dictionary<string, object> reses) => {
            if (result) {
                Singleton<DataManager>.Shared.reses = reses;
            }
            Singleton<DataManager>.Shared.LoadAll();
            Singleton<DataManager>.Shared.reses = null;
        });

        PlatformModel.Init();

        AddAction();
        Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.ChangeMusic, ChangeMusic);
        Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.PlaySound, PlaySound);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        InitBugly();
    }

    void OnDestroy() {
        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.ChangeMusic, ChangeMusic);
        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.PlaySound, PlaySound);
    }

    private void InitBugly() {
        BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
        BuglyAgent.EnableExceptionHandler();
    }

    void RcvJson(string json) {
        PlatformModel.Shared.RcvJson(json);
    }

    void AddAction() {
        transform.Find("Start").GetComponent<Button>().onClick.AddListener(() => {
            if (Singleton<DataManager>.Shared.hadLoad) {
                TransformUtil.BuildPrefab(transform, "Prefab/ServersPanel", true);
            } else {
                ToastUtil.Show(transform, "正在加载配置，请稍候……");
            }
        });

        transform.Find("Load").GetComponent<Button>().onClick.AddListener(() => {
            if (Singleton<DataManager>.Shared.hadLoad) {
                TransformUtil.BuildPrefab(transform, "Prefab/SavePanel", true);
            } else {
                ToastUtil.Show(transform, "正在加载配置，请稍候……");
            }
        });

        // Setup is shown only when GameData.isDebug is true, and its confirm action calls
        // OnlineModel.SetupRes.
        transform.Find("Setup").gameObject.SetActive(GameData.isDebug);
        transform.Find("Setup").GetComponent<Button>().onClick.AddListener(() => {
            var alert = AlertUtil.Show(transform, "配置资源", "是否配置" + Application.version + "版本的资源 ？", false);
            alert.okDelegate = () => {
                OnlineModel.SetupRes();
            };
        });        
    }

    void ChangeMusic(NotifyEvent evt) {
        // args[0] must be a System.Type and args[1] a bool, or the casts throw; only events naming
        // MainVC's own type start or stop the root AudioSource.
        var cls = (System.Type)evt.args[0];
        var isPlay = (bool)evt.args[1];
        if (GetType() == cls) {
            if (isPlay) {
                transform.GetComponent<AudioSource>().Play();
            } else {
                transform.GetComponent<AudioSource>().Stop();
            }
        }
    }

    void PlaySound(NotifyEvent evt) {
        var resName = (string)evt.args[0];
        transform.Find("Bg").GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/" + resName);
        // The clip is always assigned, but it plays only when no GameData.Shared exists yet or its
        // isPlaySound is true.
        if (GameData.Shared == null || GameData.Shared.isPlaySound) {
            transform.Find("Bg").GetComponent<AudioSource>().Play();
        }
    }

    void Update() {
        Singleton<ThreadUtil>.Shared.OnUpdate();

        // GetKey is true on every frame while both keys are held, so holding them saves one
        // screenshot per frame into the Save folder.
        if (Input.GetKey("q") && Input.GetKey("w")) {
            string fileName = Application.persistentDataPath + "/Save/Shot_" + System.DateTime.Now.ToString("MM_dd_hh_mm_ss") + ".jpg";
            ScreenCapture.CaptureScreenshot(fileName);
            Debug.Log("Save screenshot in " + fileName);
        }
    }

    void FetchDeviceId() {
        string pathName = "/Save/DeviceId";
        // When no file exists, a 32-hex-digit id from Guid format N is prefixed with And_ and
        // saved; while the file exists, later runs read it back, so the same id is reused.
        if (!Singleton<FileUtil>.Shared.IsFileExist(pathName)) {
            GameData.DeviceId = System.Guid.NewGuid().ToString("N");
            GameData.DeviceId = "And_" + GameData.DeviceId;
            Singleton<FileUtil>.Shared.SaveText(pathName, GameData.DeviceId, false, null, null);
        } else {
            GameData.DeviceId = Singleton<FileUtil>.Shared.LoadText(pathName, false, null, null);
        }
        // DeviceType is set to Android whatever the running platform is.
        GameData.DeviceType = "Android";
        Debug.Log("DeviceId " + GameData.DeviceId + " DeviceType " + GameData.DeviceType);
    }
}
