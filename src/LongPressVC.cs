using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
/// <summary>
/// A short tap fires onClick; a press held past holdTime fires onKeepPress, then again every
/// repeatTime while it is held, and no onClick on release.
/// </summary>
public class LongPressVC : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public UnityEvent onClick = new UnityEvent();
    public UnityEvent onKeepPress = new UnityEvent();
    public float holdTime = 0.5f;
    public float repeatTime = 0.1f;
    bool isDown = false;
    bool didKeep = false;
    float downTime = 0;

    void Update()
    {
        if (isDown)
        {
            downTime += Time.deltaTime;
            if (downTime >= holdTime)
            {
                didKeep = true;
                downTime -= repeatTime;
                onKeepPress.Invoke();
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
        didKeep = false;
        downTime = 0;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
        if (!didKeep)
            onClick.Invoke();
    }
}
