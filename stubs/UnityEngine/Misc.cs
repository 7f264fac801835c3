// Stand-in for Unity's engine API (headless): Debug, Time, Application, Screen, Input, assets, Animator, audio, camera, native plugin bridge, networking.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        // Every line logged (with a "[Warning] " or "[Error] " prefix for those levels); tests can capture it.
        public static event Action<string> logged;
        // Set false to keep standard error quiet (the hook still gets every line).
        public static bool echo = true;

        static void Write(string line)
        {
            if (echo) Console.Error.WriteLine(line);
            logged?.Invoke(line);
        }
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Write("[Warning] " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => Write("[Error] " + (message?.ToString() ?? "Null"));
    }

    public static class Time
    {
        // Set by FrameLoop.Tick.
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        static string saveDir;

        // Writable folder for saves: set by the host, else $GAME_SAVE_DIR, else a folder under the temp dir.
        public static string persistentDataPath
        {
            get
            {
                if (saveDir == null)
                {
                    var env = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                    saveDir = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), "unity-standin-save");
                }
                Directory.CreateDirectory(saveDir);
                return saveDir;
            }
            set => saveDir = value;
        }
        public static string version { get; set; } = "1.0.0";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) => Debug.Log("ScreenCapture.CaptureScreenshot(" + filename + ") ignored: headless");
    }

    public static class Input
    {
        // No keyboard headless: no key is ever down.
        public static bool GetKey(string name) => false;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        internal override void AfterClone() => isPlaying = false;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    // Compile-only: no bundles exist headless.
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) { Debug.LogWarning("AssetBundle.LoadFromFile(" + path + "): no asset bundles headless"); return null; }
        public T LoadAsset<T>(string name) where T : Object => null;
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            return true;
        }
    }

    // Placeholder clips: no picture, but Play schedules the animation events the scripts wait for, sent by
    // SendMessage on this object: AnimInit on the next frame, AnimHit at half the clip, AnimEnd and Disappear
    // at its end (clipLength seconds of scaled time divided by speed; speed 0 never ends).
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1;
        public float clipLength = 0.5f;
        // State played by itself whenever the object becomes active (a view option, e.g. for toasts).
        public string defaultState;
        // Comma-separated states whose clip carries no events (e.g. "Shoot", which EffectVC moves and ends in code).
        public string silentStates;
        public string state { get; private set; }

        bool playing, initSent, hitSent, wasActive;
        float elapsed;
        int playFrame, generation;

        public void Play(string stateName)
        {
            state = stateName;
            playing = silentStates == null || Array.IndexOf(silentStates.Split(','), stateName) < 0;
            initSent = hitSent = false;
            elapsed = 0;
            playFrame = FrameLoop.Frame;
            generation++;
        }

        // Evaluates the clip at once in Unity; events still come from the frame loop here.
        public void Update(float deltaTime) { }

        bool Active => !destroyed && enabled && !go.pendingDestroy && go.activeInHierarchy && go.IsLive;

        bool Send(string message, int gen)
        {
            if (!Active || gen != generation) return false;
            go.SendMessage(message);
            return gen == generation;
        }

        internal void Step()
        {
            bool active = Active;
            if (!active) { wasActive = false; return; }
            if (!wasActive)
            {
                wasActive = true;
                if (!playing && !string.IsNullOrEmpty(defaultState)) Play(defaultState);
            }
            if (!playing || FrameLoop.Frame <= playFrame) return;
            int gen = generation;
            if (!initSent) { initSent = true; Send("AnimInit", gen); return; }
            elapsed += Time.deltaTime * speed;
            if (!hitSent && elapsed >= clipLength / 2) { hitSent = true; if (!Send("AnimHit", gen)) return; }
            if (elapsed >= clipLength)
            {
                playing = false;
                if (Send("AnimEnd", gen)) Send("Disappear", gen);
            }
        }

        internal override void AfterClone() { playing = false; wasActive = false; elapsed = 0; generation = 0; }
    }

    // The phone's native plugin bridge: calls go to a handler registered for the Java class name.
    public class AndroidJavaObject
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void CallStatic(string methodName, params object[] args) => AndroidJavaClass.Dispatch(className, methodName, args ?? Array.Empty<object>());
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        static readonly Dictionary<string, Action<string, object[]>> handlers = new Dictionary<string, Action<string, object[]>>();

        public AndroidJavaClass(string className) : base(className) { }

        // Host side: route CallStatic on className to handler(method, args); null removes it.
        public static void Register(string className, Action<string, object[]> handler)
        {
            lock (handlers) { if (handler == null) handlers.Remove(className); else handlers[className] = handler; }
        }

        internal static void Dispatch(string className, string methodName, object[] args)
        {
            Action<string, object[]> h;
            // "*" is a plugin that answers for any class name.
            lock (handlers) if (!handlers.TryGetValue(className, out h)) handlers.TryGetValue("*", out h);
            if (h != null) h(methodName, args);
            else Debug.Log("AndroidJavaClass " + className + "." + methodName + ": no native plugin registered");
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; protected set; }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    // No network headless: every request completes at once with a network error.
    public class UnityWebRequest : IDisposable
    {
        public UnityWebRequest(string url) { }
        public DownloadHandler downloadHandler { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => false;
        public bool isDone { get; private set; }
        public string error { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            isDone = true;
            isNetworkError = true;
            error = "Cannot connect to destination host (headless: no network)";
            return new UnityWebRequestAsyncOperation { isDone = true };
        }
        public void Dispose() { }
    }
}
