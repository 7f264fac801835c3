/*
 * Listens for RefreshTime notifications from creation until destruction; OnDestroy removes the
 * same handler that Start added.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class TimeLineVC : MonoBehaviour
{
    void Start()
    {
        Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.RefreshTime, RefreshTime);
    }
    void OnDestroy()
    {
        Singleton<NotificationCenter>.Shared.RemoveObserver(NotifyType.RefreshTime, RefreshTime);
    }
    void Update()
    {
        
    }
    void RefreshTime(NotifyEvent evt = null)
    {
    }
}
