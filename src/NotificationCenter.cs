using System.Collections.Generic;

public delegate void OnNotificationDelegate(NotifyEvent evt);

//消息中心，观察者按注册顺序收到通知
public class NotificationCenter : Singleton<NotificationCenter>
{
    private Dictionary<NotifyType, List<OnNotificationDelegate>> observers = new Dictionary<NotifyType, List<OnNotificationDelegate>>();

    public void AddObserver(NotifyType type, OnNotificationDelegate handler)
    {
        if (!observers.ContainsKey(type))
            observers[type] = new List<OnNotificationDelegate>();
        observers[type].Add(handler);
    }

    // Removes every equal registration, since some views add the same handler on each press.
    public void RemoveObserver(NotifyType type, OnNotificationDelegate handler)
    {
        if (observers.ContainsKey(type))
            observers[type].RemoveAll(h => h == handler);
    }

    public void PostNotification(NotifyType type, params object[] args)
    {
        if (!observers.ContainsKey(type))
            return;
        NotifyEvent evt = new NotifyEvent(type, args, this);
        // A handler may remove itself or post again while notified, so the list is copied first,
        // and one removed meanwhile is not called.
        foreach (OnNotificationDelegate handler in observers[type].ToArray())
        {
            if (observers[type].Contains(handler))
                handler(evt);
        }
    }
}
