/*
 * Chooses the CanvasScaler match mode by comparing the screen's aspect ratio with that of the
 * reference resolution.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasVC : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        AutoCanvas();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void AutoCanvas()
    {
        CanvasScaler scaler = GameObject.Find("Canvas").GetComponent<CanvasScaler>();
        float cur = Screen.width / (float)Screen.height;
        Debug.Log(string.Format("Screen width {0} height {1} ratio {2}", Screen.width, Screen.height, cur));
        float target = scaler.referenceResolution.x / scaler.referenceResolution.y;
        Debug.Log(string.Format("Design {0} ratio {1}", scaler.referenceResolution, target));

        // Screens wider than the reference match height (1), narrower or equal ones match width
        // (0). For example, reference 640×960 (0.667) on a 1080×1920 screen (0.5625) gives 0.
        scaler.matchWidthOrHeight = target < cur ? 1 : 0;
    }
}
