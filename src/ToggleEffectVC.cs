/*
 * Plays the click sound when the attached toggle turns on, but not when it turns off; without a
 * Toggle component nothing is registered.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class ToggleEffectVC : MonoBehaviour
{
    void Start()
    {
        AddAction();
    }
    public void AddAction()
    {
        Toggle toggle = transform.GetComponent<Toggle>();
        if (toggle != null)
        {
            toggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.PlaySound, "Click");
                }
            });
        }
    }
}
