// Stand-in for Unity's UnityEngine engine services: Time, Input/Touch, Application, Screen, QualitySettings, RenderSettings, GUI, Debug and their enums (values set by the host).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time, deltaTime, timeScale = 1f;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Escape = 27 }
    public enum Space { World = 0, Self = 1 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    // The host sets the input state before each frame; scripts read it through Unity's API.
    public static class Input
    {
        public static List<Touch> Touches = new List<Touch>();
        public static bool Fire1Down, Fire1Held;
        public static Vector3 mousePosition { get; set; }
        public static float MouseXAxis, MouseYAxis;
        public static HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();

        public static int touchCount => Touches.Count;
        public static Touch GetTouch(int index) => Touches[index];
        /// <summary>
        /// Only "Fire1" is known and other names give false, as GetAxis gives 0; Unity throws an
        /// ArgumentException for a button or axis not set up in the Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) => buttonName == "Fire1" && (Fire1Held || Fire1Down);
        public static bool GetButtonDown(string buttonName) => buttonName == "Fire1" && Fire1Down;
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? MouseXAxis : axisName == "Mouse Y" ? MouseYAxis : 0f;
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public class AsyncOperation { }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static string dataPath = Path.Combine(AppContext.BaseDirectory, "Data").Replace('\\', '/');
        public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent").Replace('\\', '/');
        public static string loadedLevelName = string.Empty;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate = -1;

        public static string LevelToLoad;                             // host hook: loaded at the frame's end
        public static List<string> OpenedURLs = new List<string>();   // host hook
        public static bool QuitRequested;                             // host hook

        /// <summary>
        /// Records the name and returns at once; Unity loads the scene in the background.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(string levelName) { LevelToLoad = levelName; return new AsyncOperation(); }
        public static void OpenURL(string url) => OpenedURLs.Add(url);
        /// <summary>
        /// Only raises a flag for the host; Unity closes the player and ignores the call in the
        /// editor.
        /// </summary>
        public static void Quit() => QuitRequested = true;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class QualitySettings
    {
        static int _level = 3;
        public static int vSyncCount = 1;
        public static float shadowDistance = 150f;
        public static void IncreaseLevel(bool applyExpensiveChanges = false) => _level = Math.Min(_level + 1, 5);
        public static void DecreaseLevel(bool applyExpensiveChanges = false) => _level = Math.Max(_level - 1, 0);
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public class GUIContent
    {
        public string text = string.Empty;
    }

    public class GUIStyle
    {
        public int fontSize;
    }

    public static class GUI
    {
        public static Vector2? ClickPosition;   // host hook: the click of this OnGUI pass, if any
        static bool Clicked(Rect r) => ClickPosition.HasValue && r.Contains(ClickPosition.Value);
        public static bool Button(Rect position, Texture image) => Clicked(position);
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => Clicked(position);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
