/*
 * Gives a pressable element click feedback: pressing posts a Click sound notification and scales
 * it to 105%, and releasing restores the normal scale.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class SoundVC : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    bool isDown = false;
    void Start()
    {

    }

    void Update()
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.PlaySound, "Click");
        transform.localScale = new Vector2(1.05f, 1.05f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
        transform.localScale = new Vector2(1, 1);
    }
}
