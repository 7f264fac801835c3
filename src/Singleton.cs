/*
 * Lazily creates one shared instance per type argument, using double-checked locking so that
 * concurrent first calls to Shared build only one instance.
 */
using System;

public class Singleton<T> where T : class, new()
{
    private static readonly object syslock = new object();
    private static T _instance = null;
    public static T Shared
    {
        get
        {
            if (Singleton<T>._instance == null)
            {
                lock (Singleton<T>.syslock)
                {
                    if (Singleton<T>._instance == null)
                    {
                        // Each closed type, such as Singleton<FileUtil>, has its own instance and
                        // lock.
                        Singleton<T>._instance = (Activator.CreateInstance<T>());
                    }
                }
            }
            return Singleton<T>._instance;
        }
    }
}
