using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating damage number. isFinish lets the battle flow wait until the animation has finished.
/// </summary>
public class DamageVC : MonoBehaviour
{
    public bool isFinish = false;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void AnimInit()
    {
        isFinish = false;
    }

    /// <summary>
    /// Called from the animation event. It clears the text so an old number never flashes when the
    /// node is reused.
    /// </summary>
    public void AnimEnd()
    {
        Debug.Log("Damage " + GetComponent<Text>().text + " AnimEnd");
        isFinish = true;
        gameObject.GetComponent<Text>().text = "";
        gameObject.SetActive(false);
    }
}
