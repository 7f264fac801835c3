/*
 * Runs an action one frame later through a coroutine on the given MonoBehaviour, which yields once
 * and then calls it; destroying or deactivating that object first cancels the call.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

class AsyncTaskUtil
{
    MonoBehaviour mono;
    UnityAction action;

    public static void Run(MonoBehaviour mono,UnityAction action)
    {
        new AsyncTaskUtil(mono, action);
    }

    private AsyncTaskUtil(MonoBehaviour mono, UnityAction action)
    {
        this.action = action;
        mono.StartCoroutine(Run());
    }

    IEnumerator Run()
    {
        yield return null;
        action();
    }
    
}
