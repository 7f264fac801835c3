using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle tip text. isFinish tells the battle flow when the animation is done.
/// </summary>
public class FightTipVC : MonoBehaviour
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

    public void AnimEnd()
    {
        // Clears the text so reusing the node never shows the previous tip.
        isFinish = true;
        gameObject.GetComponent<Text>().text = "";
        gameObject.SetActive(false);
    }
}
