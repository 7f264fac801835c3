/*
 * Makes its button close a dialog by destroying the button's parent object.
 */
using UnityEngine;

public class CloseVC : MonoBehaviour
{
    // Use this for initialization
    public void Start()
    {
        GetComponent<UnityEngine.UI.Button>().onClick.AddListener(Close);
    }

    public void Close()
    {
        Destroy(transform.parent.gameObject);
    }
}
