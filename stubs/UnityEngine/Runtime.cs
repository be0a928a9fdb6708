// Stand-in for Unity's runtime services: Time, Input, Screen, Debug, Application, Resources, JsonUtility, GUI, AudioSource,
// and the Android permission API (the device stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        /// <summary>
        /// Each frame the Player steps adds exactly 1/60 second, so time is frameCount / 60 (frame
        /// 120 gives 2 seconds). Unity's clock follows real elapsed time.
        /// </summary>
        internal static void Advance() { frameCount++; time = frameCount / 60f; }
        internal static void Reset() { frameCount = 0; time = 0; }
    }

    public enum KeyCode { None, Escape, LeftControl }
    public struct Touch { public int fingerId; }

    /// <summary>Input as the Player sets it between frames; the mouse's Down and Up states last one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new();
        static readonly bool[] mouse = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static float scroll;
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Any index gives a touch whose fingerId is that index, whereas Unity throws for an index
        /// past touchCount.
        /// </summary>
        public static Touch GetTouch(int index) => new() { fingerId = index };

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];
        /// <summary>
        /// Only "Mouse ScrollWheel" returns a value and any other name gives 0, whereas Unity
        /// throws for an axis that is not set up in its Input Manager.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? scroll : 0;

        // Stand-in only: the Player's and the tests' hands.
        public static void PressKey(KeyCode key) => held.Add(key);
        public static void ReleaseKey(KeyCode key) => held.Remove(key);
        public static void PressMouse(int button = 0) { if (!mouse[button]) { mouse[button] = true; mouseDown[button] = true; } }
        public static void ReleaseMouse(int button = 0) { if (mouse[button]) { mouse[button] = false; mouseUp[button] = true; } }
        public static void Scroll(float delta) => scroll = delta;

        internal static void EndFrame() { Array.Clear(mouseDown); Array.Clear(mouseUp); scroll = 0; }
        internal static void Reset() { held.Clear(); EndFrame(); Array.Clear(mouse); mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 800;
        public static int height { get; set; } = 600;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
        /// <summary>
        /// Draws nothing, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".blockapp");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>The project folder that holds Resources/ (Unity's Assets folder): UNITY_DATA_PATH, else found above the program.</summary>
        public static string dataPath => Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? FindProject();
        static string FindProject()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && Directory.Exists(Path.Combine(d.FullName, "src"))) return d.FullName;
            return Directory.GetCurrentDirectory();
        }
        /// <summary>Stand-in for the system browser: prints the URL.</summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>Prefabs that the Player registered, and text assets read from the Resources folder.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new();
        static string folder => Path.Combine(Application.dataPath, "Resources");

        /// <summary>Stand-in only: registers a prefab (an asset, not in the scene) under its Resources path.</summary>
        public static void Register(string path, GameObject prefab) { Engine.MakeAsset(prefab); prefabs[path] = prefab; }

        public static Object Load(string path)
        {
            if (prefabs.TryGetValue(path, out var prefab)) return prefab;
            var dir = Path.GetDirectoryName(Path.Combine(folder, path));
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
            // Any file whose name matches is read as text, whatever its extension, so images also
            // come back as TextAsset.
            return file == null ? null : Text(file);
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        /// <summary>The scene's objects of the type, inactive ones included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.SceneObjects().SelectMany(g => g.components.OfType<T>().Concat(new[] { g }.OfType<T>())).Distinct().ToArray();
        public static Object[] LoadAll(string path)
        {
            var dir = Path.Combine(folder, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).Select(Text).ToArray();
        }
        static TextAsset Text(string file) => new(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
    }

    /// <summary>Public fields and [SerializeField] ones, nested objects and arrays included.</summary>
    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type t) => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsNotSerialized);

        public static string ToJson(object obj) => ToNode(obj)?.ToJsonString() ?? "{}";
        static JsonNode ToNode(object v) => v switch
        {
            null => null,
            string s => JsonValue.Create(s),
            bool b => JsonValue.Create(b),
            int i => JsonValue.Create(i),
            long l => JsonValue.Create(l),
            float f => JsonValue.Create(f),
            double d => JsonValue.Create(d),
            System.Collections.IEnumerable list => new JsonArray(list.Cast<object>().Select(ToNode).ToArray()),
            _ => new JsonObject(Fields(v.GetType()).Select(f => KeyValuePair.Create(f.Name, ToNode(f.GetValue(v)) ?? (f.FieldType == typeof(string) ? JsonValue.Create("") : null)))),
        };

        public static T FromJson<T>(string json) => (T)FromNode(JsonNode.Parse(json), typeof(T));
        static object FromNode(JsonNode node, Type t)
        {
            if (node == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return node is JsonValue ? node.ToString() : node.ToJsonString();
            if (t.IsPrimitive) return Convert.ChangeType(node is JsonValue jv && jv.TryGetValue<string>(out var s) ? s : node.ToJsonString(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (t.IsArray) return ToArray(node.AsArray().Select(n => FromNode(n, t.GetElementType())).ToList(), t.GetElementType());
            // A List<T> field reaches this point and stays empty, because its JSON array is not a
            // JsonObject. Unity's JsonUtility fills such lists.
            var obj = Activator.CreateInstance(t);
            if (node is JsonObject o)
                foreach (var f in Fields(t))
                    if (o.TryGetPropertyValue(f.Name, out var value)) f.SetValue(obj, FromNode(value, f.FieldType));
            return obj;
        }
        static Array ToArray(List<object> items, Type element)
        {
            var a = Array.CreateInstance(element, items.Count);
            for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
            return a;
        }
    }

    public static class GUI
    {
        static readonly HashSet<string> clicked = new();
        /// <summary>Stand-in only: the Player clicks an OnGUI button by its label (line breaks as spaces).</summary>
        public static void Click(string label) => clicked.Add(label);
        public static bool Button(Rect position, string text) => clicked.Contains(text.Replace('\n', ' '));
        internal static void EndFrame() => clicked.Clear();
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Logs instead of playing any sound.
        /// </summary>
        public void Play() => Debug.Log($"AudioSource.Play ({gameObject.name})");
    }
}

namespace UnityEngine.Android
{
    /// <summary>The device stand-in: remembers what was granted; a request is logged and granted.</summary>
    public struct Permission
    {
        static readonly HashSet<string> granted = new();
        public static bool HasUserAuthorizedPermission(string permission) => granted.Contains(permission);
        public static void RequestUserPermission(string permission)
        {
            Debug.Log("Permission requested: " + permission);
            granted.Add(permission);
        }
    }
}
