/*
 * Checks the shared notification bus. Observers added through either singleton accessor get a post
 * in the order they were added, and removed observers get nothing. An observer may also remove
 * itself during dispatch without the others being skipped.
 */
using System.Collections.Generic;
using Xunit;

public class NotificationCenterTests
{
    [Fact]
    public void PostReachesObserversInOrderOnOneBusForBothSpellings()
    {
        var calls = new List<string>();
        OnNotificationDelegate first = evt => calls.Add("first " + evt.args[0]);
        OnNotificationDelegate second = evt => calls.Add("second " + evt.args[0]);
        // first is added through NotificationCenter.Shared and second through
        // Singleton<NotificationCenter>.Shared, so the expected pair holds only if both name one
        // instance.
        NotificationCenter.Shared.AddObserver(NotifyType.SwitchWorld, first);
        Singleton<NotificationCenter>.Shared.AddObserver(NotifyType.SwitchWorld, second);

        Singleton<NotificationCenter>.Shared.PostNotification(NotifyType.SwitchWorld, "洛阳");
        NotificationCenter.Shared.RemoveObserver(NotifyType.SwitchWorld, first);
        NotificationCenter.Shared.RemoveObserver(NotifyType.SwitchWorld, second);
        NotificationCenter.Shared.PostNotification(NotifyType.SwitchWorld, "长安");

        Assert.Equal(new[] { "first 洛阳", "second 洛阳" }, calls);
    }

    [Fact]
    public void ObserverThatRemovesItselfWhileNotifiedIsNotCalledAgain()
    {
        var calls = new List<string>();
        OnNotificationDelegate once = null;
        once = evt =>
        {
            calls.Add("once");
            NotificationCenter.Shared.RemoveObserver(NotifyType.Purchase, once);
        };
        OnNotificationDelegate after = evt => calls.Add("after");
        NotificationCenter.Shared.AddObserver(NotifyType.Purchase, once);
        // once is added twice, yet the expected list has a single "once": after its self-removal
        // neither the duplicate nor the second post calls it, while "after" still runs both times.
        NotificationCenter.Shared.AddObserver(NotifyType.Purchase, once);
        NotificationCenter.Shared.AddObserver(NotifyType.Purchase, after);

        NotificationCenter.Shared.PostNotification(NotifyType.Purchase, "Vip1", false, 0, "");
        NotificationCenter.Shared.PostNotification(NotifyType.Purchase, "Vip1", false, 0, "");
        NotificationCenter.Shared.RemoveObserver(NotifyType.Purchase, after);

        Assert.Equal(new[] { "once", "after", "after" }, calls);
    }
}
