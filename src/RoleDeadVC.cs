using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Death animation. isFinish tells the battle flow when to continue.
/// </summary>
public class RoleDeadVC : MonoBehaviour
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
        isFinish = true;
        gameObject.SetActive(false);
    }
}
