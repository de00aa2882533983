// Stand-in for the Unity engine (not Unity's code): Time, Application, Debug, Input, Screen,
// Resources, scene loading, the yield instructions and the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum RuntimePlatform { WindowsEditor = 7, WindowsPlayer = 2, Android = 11 }

    public static class Application
    {
        /// <summary>
        /// This stub returns Host.dataPath, by default the relative folder "data", unlike Unity,
        /// which gives a platform-specific folder for persistent files.
        /// </summary>
        public static string persistentDataPath { get { return Host.dataPath; } }
        public static RuntimePlatform platform { get { return Host.platform; } }
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            Host.Log("Application.Quit");
            Host.quitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Log("Log: " + message); }
        public static void LogWarning(object message) { Host.Log("Warning: " + message); }
        public static void LogError(object message) { Host.Log("Error: " + message); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080 in this stub, unlike Unity, where Screen.width and
        /// Screen.height give the current window or screen resolution.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public enum KeyCode
    {
        None = 0, Space = 32, Escape = 27,
        A = 97, D = 100, K = 107, S = 115, W = 119, X = 120,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Input as the host sets it: held keys and buttons, the ones pressed this frame, the
    /// mouse position and the touches.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3];
        static readonly bool[] buttonsDown = new bool[3];
        static Touch[] currentTouches = new Touch[0];

        public static Vector3 mousePosition { get; set; }

        public static Touch[] touches { get { return currentTouches; } set { currentTouches = value ?? new Touch[0]; } }

        public static int touchCount { get { return currentTouches.Length; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static bool GetMouseButton(int button) { return buttons[button]; }

        public static bool GetMouseButtonDown(int button) { return buttonsDown[button]; }

        /// <summary>
        /// Each axis jumps straight to -1, 0 or 1 from the held keys, unlike Unity, whose keyboard
        /// axes ease toward their target using the axis's sensitivity and gravity settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow);
            }
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        static float Axis(KeyCode a, KeyCode b) { return held.Contains(a) || held.Contains(b) ? 1f : 0f; }

        /// <summary>Host: presses (down this frame) or releases a key.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed) held.Remove(key);
        }

        /// <summary>Host: presses or releases a mouse button.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && !buttons[button]) buttonsDown[button] = true;
            buttons[button] = pressed;
        }

        internal static void EndFrame()
        {
            down.Clear();
            Array.Clear(buttonsDown, 0, buttonsDown.Length);
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
            Array.Clear(buttons, 0, buttons.Length);
            currentTouches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text) { this.text = text; }

        internal static TextAsset FromFile(string path)
        {
            string folder = Path.Combine(Host.resourcesFolder, Path.GetDirectoryName(path));
            if (!Directory.Exists(folder)) return null;
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
                return new TextAsset(File.ReadAllText(file).TrimStart('\uFEFF')) { name = Path.GetFileName(path) };
            return null;
        }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Host.LoadResource(path); }

        public static T Load<T>(string path) where T : Object { return Host.LoadResource(path) as T; }

        /// <summary>
        /// Only paths registered with Host.RegisterResource are listed, so text files that Load
        /// finds through TextAsset.FromFile are never returned, unlike Unity's LoadAll, which
        /// returns the assets in the folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            foreach (string each in Host.ResourcePaths(path))
                if (Host.LoadResource(each) is T t) found.Add(t);
            return found.ToArray();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal float seconds;

        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitWhile : YieldInstruction
    {
        internal Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal float until;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;

        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are ignored in this stub, unlike Unity's RangeAttribute, which keeps them in
        /// its min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Host.RequestLoad(sceneName, null); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(Host.SceneName(sceneBuildIndex)); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation { scene = sceneName };
            Host.RequestLoad(sceneName, op);
            return op;
        }
    }
}
