/*
 * Shows the prelude panel and, once its Start button is pressed, replaces itself with the
 * role-creation panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class PreludeVC : MonoBehaviour
{
    void Start()
    {
        if (GameData.isDebug)
        {
            // Debug runs play the panel animation ten times faster.
            transform.Find("Panel").GetComponent<Animator>().speed = 10;
        }
        AddAction();
    }
    void Update()
    {
        
    }
    void AddAction()
    {
        transform.Find("Panel").Find("Start").GetComponent<Button>().onClick.AddListener(() => {
            TransformUtil.BuildPrefab(transform.root, "Prefab/CreateRolePanel", true);
            Destroy(gameObject);
        });
    }
}
