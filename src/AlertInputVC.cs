/*
 * Shows a modal prompt with a title, message, text input and OK/Cancel buttons inside the alerts
 * panel that AlertsVC.Create returns. Create builds the prefab and stores the title, message and
 * onlyOk. The caller then sets okDelegate, and optionally audioName, before Start runs
 * RefreshView, which fills the texts, plays the sound and wires the buttons.
 */
using UnityEngine;
using UnityEngine.UI;

class AlertInputVC : MonoBehaviour
{
    public delegate void AlertInputDelegate(string inputText);

    string title, msg;

    public string audioName;

    public bool onlyOk;

    public AlertInputDelegate okDelegate;

    // Use this for initialization
    void Start()
    {
        RefreshView();
    }

    public static AlertInputVC Create(Transform parent, string title, string msg, bool onlyOk = false)
    {
        Transform panel = AlertsVC.Create(parent);
        Transform view = TransformUtil.BuildPrefab(panel, "Prefab/AlertInputPanel", false);
        AlertInputVC inputVC = view.GetComponent<AlertInputVC>();
        inputVC.title = title;
        inputVC.msg = msg;
        inputVC.onlyOk = onlyOk;
        return inputVC;
    }

    void RefreshView()
    {
        // A null or empty audioName skips sound entirely. The clip loads from Resources/Audio and
        // plays only when shared game data exists and has sound enabled.
        if (this.audioName != null && this.audioName != "")
        {
            AudioSource audio = this.transform.GetComponent<AudioSource>();
            audio.clip = Resources.Load<AudioClip>("Audio/" + this.audioName);
            if (GameData.Shared?.isPlaySound??false)
            {
                audio.Play();
            }

        }

        Text title = this.transform.Find("Title/Text").GetComponent<Text>();
        title.text = this.title;

        Text msg = this.transform.Find("Bg/Msg").GetComponent<Text>();
        msg.text = this.msg;

        Button okBtn = this.transform.Find("Action/Ok").GetComponent<Button>();
        okBtn.onClick.AddListener(delegate ()
        {
            InputField input = this.transform.Find("Bg/Input").GetComponent<InputField>();
            // The input text is read at click time, so it holds what the user typed; the prompt
            // then destroys itself either way.
            okDelegate?.Invoke(input.text);
            Destroy(this.gameObject);
        });

        Component cancel = this.transform.Find("Action/Cancel");
        // Cancel is shown only when a callback exists and onlyOk is false, so okDelegate must be
        // set before Start for the cancel button to appear.
        cancel.gameObject.SetActive(!onlyOk && okDelegate != null);
        cancel.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            Destroy(this.gameObject);
        });
    }
}
