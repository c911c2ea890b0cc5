// Stand-in for Unity's engine services (UnityEngine.CoreModule, InputModule, IMGUIModule and
// UnityEngine.SceneManagement): Debug, Application, PlayerPrefs, Resources, Random, Input, Screen,
// GUI and the scene list that the host registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.PlayerLoop;

namespace UnityEngine
{
    public class Logger { public bool logEnabled = true; }

    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();
        public static void Log(object message) { if (unityLogger.logEnabled) Console.Error.WriteLine(message); }
        public static void Log(object message, Object context) => Log(message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static void Quit()
        {
            foreach (var b in Engine.All<MonoBehaviour>().ToList()) Engine.Send(b, "OnApplicationQuit");
            Engine.quitRequested = true;
        }

        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
    }

    /// <summary>In memory; the host loads them from a file at its start and writes them when it ends.</summary>
    public static class PlayerPrefs
    {
        public static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int fallback = 0) => values.TryGetValue(key, out var v) && v is int i ? i : fallback;
        public static float GetFloat(string key, float fallback = 0) => values.TryGetValue(key, out var v) && v is float f ? f : fallback;
        public static string GetString(string key, string fallback = "") => values.TryGetValue(key, out var v) && v is string s ? s : fallback;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    /// <summary>
    /// Loads Resources/&lt;path&gt;.json next to the program: "m_Script" names the type, the other
    /// properties fill its public fields. Each path loads once, as Unity shares one asset.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out var asset)) return asset;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            var typeName = doc.RootElement.GetProperty("m_Script").GetString();
            var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetExportedTypes()).First(t => t.Name == typeName);
            asset = (Object)Read(doc.RootElement, type);
            asset.name = Path.GetFileName(path);
            return loaded[path] = asset;
        }

        static object Read(JsonElement json, Type type)
        {
            if (type.IsArray)
            {
                var items = json.EnumerateArray().Select(e => Read(e, type.GetElementType())).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (type == typeof(string)) return json.GetString();
            if (type.IsPrimitive) return Convert.ChangeType(json.ToString(), type, System.Globalization.CultureInfo.InvariantCulture);
            var value = Activator.CreateInstance(type);
            foreach (var p in json.EnumerateObject())
            {
                var field = type.GetField(p.Name, BindingFlags.Public | BindingFlags.Instance);
                if (field != null) field.SetValue(value, Read(p.Value, field.FieldType));
            }
            return value;
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();
        public static void InitState(int seed) => generator = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : generator.Next(min, max);
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public enum KeyCode { E, P, Q, R, Insert, Home }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The host sets this frame's touches and key downs; they clear after the frame.</summary>
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        /// <summary>Fingers over UI. The host's touches never are (it taps UI by pointer events); a test may add one.</summary>
        public static readonly HashSet<int> overUI = new HashSet<int>();
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        internal static void EndFrame() { touches = new Touch[0]; keysDown.Clear(); }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public enum TextAnchor { UpperLeft }

    public class GUIStyleState { public Color textColor; }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>Immediate-mode GUI: a click for the next frame (no scene draws a GUI button, so only a test sets one), and the labels drawn this frame.</summary>
    public static class GUI
    {
        public static Vector2? pendingClick;
        public static readonly List<string> labels = new List<string>();
        static readonly List<string> drawing = new List<string>();

        public static bool Button(Rect rect, string text) => pendingClick is Vector2 p && rect.Contains(p);
        public static void Label(Rect rect, string text, GUIStyle style) => drawing.Add(text);

        internal static void BeginFrame() => drawing.Clear();
        internal static void EndFrame()
        {
            labels.Clear();
            labels.AddRange(drawing);
            pendingClick = null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> buildList = new List<(string, Action)>();
        static Scene active = new Scene { buildIndex = -1, name = "" };
        static int? pending;

        /// <summary>The host's build list: a name and a builder per scene, in build order.</summary>
        public static void Register(string name, Action build) => buildList.Add((name, build));

        public static int sceneCountInBuildSettings => buildList.Count;
        public static Scene GetActiveScene() => active;

        public static void LoadScene(int index)
        {
            if (index < 0 || index >= buildList.Count) Console.Error.WriteLine($"Scene with build index {index} couldn't be loaded because it is not in the build settings");
            else pending = index;
        }
        public static void LoadScene(string name)
        {
            int index = buildList.FindIndex(s => s.name == name);
            if (index < 0) Console.Error.WriteLine($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            else pending = index;
        }

        internal static void LoadPending()
        {
            if (pending is int index) { pending = null; LoadNow(index); }
        }

        /// <summary>Unloads the active scene and builds the one at index, as a load does at the end of a frame.</summary>
        public static void LoadNow(int index)
        {
            pending = null;
            Engine.UnloadScene();
            active = new Scene { buildIndex = index, name = buildList[index].name };
            Engine.Build(buildList[index].build);
        }
    }
}
