/*
 * Widens an orthographic camera's view when the screen is too narrow, so at least 6.4 world units
 * stay visible horizontally.
 */
using UnityEngine;

public class CameraVC : MonoBehaviour
{
    float devHeight = 9.6f;
    float devWidth = 6.4f;

    // Use this for initialization
    void Start()
    {
        float screenHeight = (float)Screen.height;
        Debug.Log("screenHeight = " + screenHeight);
        float orthographicSize = GetComponent<Camera>().orthographicSize;
        float ratio = (float)Screen.width / (float)Screen.height;
        float cameraWidth = orthographicSize * 2 * ratio;
        Debug.Log("cameraWidth = " + cameraWidth);
        if (cameraWidth < devWidth)
        {
            // Solves width = 2 × size × ratio for size; e.g. with ratio 0.5 the size becomes 6.4 /
            // 1 = 6.4.
            orthographicSize = devWidth / (2 * ratio);
            Debug.Log("new orthographicSize = " + orthographicSize);
            GetComponent<Camera>().orthographicSize = orthographicSize;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
