/*
 * Shows a modal alert. Show builds the alert prefab inside a container from AlertsVC.Create,
 * stores the title, message and only-OK flag, and returns the AlertUtil so the caller can set
 * okDelegate. Start runs only after Show returns, so RefreshView sees that delegate when it fills
 * the texts, plays the optional sound and wires the buttons, both of which destroy the alert.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class AlertUtil : MonoBehaviour
{
    private string title;
    private string msg;
    public string audioName;
    public bool onlyOk = false;

    public delegate void AlertDelegate();
    public AlertDelegate okDelegate;

    void Start()
    {
        RefreshView();
    }

    public static AlertUtil Show(Transform parent, string title, string msg, bool onlyOk = false)
    {
        var panel = AlertsVC.Create(parent);
        Transform view = TransformUtil.BuildPrefab(panel, "Prefab/AlertPanel", false);
        AlertUtil alert = view.GetComponent<AlertUtil>();
        alert.title = title;
        alert.msg = msg;
        alert.onlyOk = onlyOk;
        return alert;
    }

    private void RefreshView()
    {
        if (audioName != null && audioName != "")
        {
            AudioSource audioSource = this.transform.GetComponent<AudioSource>();
            audioSource.clip = Resources.Load<AudioClip>("Audio/" + audioName);
            // No sound plays if GameData.Shared is null or has sound turned off; the clip is
            // assigned either way.
            if (GameData.Shared?.isPlaySound == true)
                audioSource.Play();
        }
        this.transform.Find("Title/Text").GetComponent<Text>().text = title;
        this.transform.Find("Bg/List/Msg").GetComponent<Text>().text = msg;
        this.transform.Find("Action/Ok").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (okDelegate != null)
                okDelegate();
            GameObject.Destroy(gameObject);
        });
        var cancelBtn = this.transform.Find("Action/Cancel");
        // Cancel shows only when onlyOk is false and okDelegate is set; otherwise OK stands alone.
        cancelBtn.gameObject.SetActive(!onlyOk && okDelegate != null);
        cancelBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            GameObject.Destroy(gameObject);
        });
    }
}
