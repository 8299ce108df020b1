// Stand-in for the Unity engine's runtime services (Time, Input, Screen, Application, Debug,
// Resources, TextAsset, Sprite, JsonUtility), written from the game's callers. Members marked
// "host side" are set by the example or the tests in place of a device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float dt;
        internal static bool inFixedStep;
        public static float time { get; private set; }
        public static float deltaTime => inFixedStep ? fixedDeltaTime : dt;
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            dt = Engine.FrameTime * timeScale;
            time += dt;
            unscaledTime += Engine.FrameTime;
        }
        internal static void Reset() { time = 0; unscaledTime = 0; frameCount = 0; dt = 0; timeScale = 1f; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    /// <summary>Input as set by the host each frame; presses last one frame.</summary>
    public static class Input
    {
        static Touch[] touches = new Touch[0];
        static readonly bool[] down = new bool[3], held = new bool[3], up = new bool[3];
        static readonly HashSet<string> keysDown = new HashSet<string>();
        static float scroll;

        public static Vector3 mousePosition { get; set; }
        /// <summary>Host side: the device's tilt.</summary>
        public static Vector3 acceleration { get; set; }
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key.ToString().ToLowerInvariant());
        public static bool GetKeyDown(string name) => keysDown.Contains(name.ToLowerInvariant());
        public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? scroll : 0f;

        /// <summary>Host side: the touches of this frame.</summary>
        public static void SetTouches(params Touch[] t) => touches = t;
        /// <summary>Host side: presses (true) or releases (false) a mouse button at a screen point.</summary>
        public static void SetMouseButton(int button, bool pressed, Vector3 position)
        {
            mousePosition = position;
            if (pressed && !held[button]) down[button] = true;
            if (!pressed && held[button]) up[button] = true;
            held[button] = pressed;
        }
        /// <summary>Host side: a key pressed for this frame.</summary>
        public static void PressKey(string name) => keysDown.Add(name.ToLowerInvariant());
        /// <summary>Host side: the scroll wheel's movement in this frame.</summary>
        public static void SetScroll(float value) => scroll = value;

        internal static void EndFrame()
        {
            Array.Clear(down, 0, 3); Array.Clear(up, 0, 3);
            keysDown.Clear(); scroll = 0; touches = new Touch[0];
        }
        internal static void Reset() { EndFrame(); Array.Clear(held, 0, 3); acceleration = Vector3.zero; mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        /// <summary>Host side: the screen's size in pixels.</summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Application
    {
        internal static bool quitRequested;
        /// <summary>Host side: the folder that the game writes to.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "hill-data");
        /// <summary>Host side: the links that OpenURL opened.</summary>
        public static readonly List<string> openedUrls = new List<string>();
        /// <summary>Host side: whether Quit was called.</summary>
        public static bool QuitRequested => quitRequested;
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
        public static void OpenURL(string url) { openedUrls.Add(url); Console.WriteLine("OpenURL: " + url); }
    }

    public static class Debug
    {
        /// <summary>Host side: every line logged, besides standard output.</summary>
        public static event Action<string> Logged;
        static void Write(string line) { Console.WriteLine(line); Logged?.Invoke(line); }
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Write("Warning: " + message);
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogException(Exception e) => Write("Exception: " + e);
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>An image: only its name is kept (rendering is not done).</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static string root;
        /// <summary>Host side: the Assets/Resources folder; by default found above the working folder
        /// or the program's folder.</summary>
        public static string Root
        {
            get => root ??= Up(Directory.GetCurrentDirectory()) ?? Up(AppContext.BaseDirectory);
            set => root = value;
        }
        static string Up(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) return Path.Combine(d.FullName, "Assets", "Resources");
            return null;
        }

        /// <summary>Host side: registers a prefab made in code under a Resources path.</summary>
        public static void RegisterPrefab(string path, GameObject prefab) { Engine.MakePrefab(prefab); prefabs[path] = prefab; }

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return prefabs.TryGetValue(path, out var p) ? (T)(Object)p : null;
            string dir = Path.Combine(Root ?? ".", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
            if (file == null) return null;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (typeof(T) == typeof(TextAsset) && (ext == ".csv" || ext == ".txt" || ext == ".json" || ext == ".bytes"))
                return (T)(Object)new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            if (typeof(T) == typeof(Sprite) && (ext == ".png" || ext == ".jpg"))
                return (T)(Object)new Sprite(Path.GetFileName(path));
            return null;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
