/*
 * Runs actions on the main thread: calls made there run at once, and others are queued until
 * OnUpdate drains them; OnUpdate must be called from the main thread.
 */
using System;
using UnityEngine;

public class ThreadUtil : Singleton<ThreadUtil>
{
    private readonly System.Collections.Concurrent.ConcurrentQueue<System.Action>
        queue = new System.Collections.Concurrent.ConcurrentQueue<System.Action>();
    private System.Action nextAction;
    /// <summary>
    /// Captured when Shared is first read, so that first read must happen on the main thread.
    /// </summary>
    private readonly int mainThreadId
        = System.Threading.Thread.CurrentThread.ManagedThreadId;

    public void InvokeInMainThread(System.Action action)
    {
        if (System.Threading.Thread.CurrentThread.ManagedThreadId == mainThreadId)
        {
            action();
        }
        else
        {
            queue.Enqueue(action);
        }
    }

    public void OnUpdate()
    {
        while (true)
        {
            if (!queue.TryDequeue(out nextAction))
                return;
            nextAction();
        }
    }
}
