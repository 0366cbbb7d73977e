// Stand-in for the Unity engine's services (Debug, Application, PlayerPrefs, JsonUtility, Input,
// Screen, Camera, Animator, ScreenCapture) and its attributes: only the members that the game,
// host/ and tests/ use. The renderer is not rebuilt: a screenshot is a blank PNG.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
    }

    public enum SystemLanguage { English, Russian }

    public static class Application
    {
        /// <summary>
        /// Set by host/ (--data); saves, PlayerPrefs and screenshots go here.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "rhythmhop");

        public static int targetFrameRate { get; set; }

        /// <summary>
        /// Any UI language but Russian reads as English; Unity reports many more languages.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? SystemLanguage.Russian : SystemLanguage.English;
    }

    /// <summary>
    /// Kept as JSON in PlayerPrefs.json under Application.persistentDataPath.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static JsonObject Read() =>
            File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)).AsObject() : new JsonObject();

        /// <summary>
        /// Each write rereads and rewrites the whole file at once; Unity keeps PlayerPrefs in
        /// memory and saves them later or on Save.
        /// </summary>
        private static void Write(string key, JsonNode value)
        {
            JsonObject prefs = Read();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, prefs.ToJsonString());
        }

        public static bool HasKey(string key) => Read().ContainsKey(key);

        public static void SetInt(string key, int value) => Write(key, value);
    }

    /// <summary>
    /// Public and [SerializeField] fields; a field also loads from its [FormerlySerializedAs]
    /// names. A field missing in the text keeps the value that the constructor gave it.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToNode(obj).ToJsonString();

        public static T FromJson<T>(string json) => (T)FromNode(JsonNode.Parse(json), typeof(T));

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                    yield return f;
        }

        private static JsonNode ToNode(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return s;
                case Enum e:
                    return Convert.ToInt32(e);
                case IList list:
                    var array = new JsonArray();
                    foreach (object item in list)
                        array.Add(ToNode(item));
                    return array;
                case object o when o.GetType().IsPrimitive:
                    return JsonSerializer.SerializeToNode(o, o.GetType());
                default:
                    var node = new JsonObject();
                    foreach (FieldInfo f in Fields(value.GetType()))
                        node[f.Name] = ToNode(f.GetValue(value));
                    return node;
            }
        }

        private static object FromNode(JsonNode node, Type type)
        {
            if (node == null)
                return null;
            if (type == typeof(string))
                return node.GetValue<string>();
            if (type.IsEnum)
                return Enum.ToObject(type, node.GetValue<int>());
            if (type.IsPrimitive)
                return node.Deserialize(type);
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonNode item in node.AsArray())
                    list.Add(FromNode(item, type.GetGenericArguments()[0]));
                return list;
            }
            object obj = Activator.CreateInstance(type, true);
            JsonObject fields = node.AsObject();
            foreach (FieldInfo f in Fields(type))
            {
                var names = new List<string> { f.Name };
                foreach (Serialization.FormerlySerializedAsAttribute a in f.GetCustomAttributes<Serialization.FormerlySerializedAsAttribute>())
                    names.Add(a.oldName);
                foreach (string name in names)
                    if (fields.TryGetPropertyValue(name, out JsonNode value))
                    {
                        f.SetValue(obj, FromNode(value, f.FieldType));
                        break;
                    }
            }
            return obj;
        }
    }

    public enum KeyCode { Space }

    public struct Touch
    {
        public Vector2 position;
    }

    /// <summary>
    /// The touch and the keys are the ones that host/ sets.
    /// </summary>
    public static class Input
    {
        private static Vector2? finger;
        private static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; }

        public static Touch[] touches => finger is Vector2 p ? new[] { new Touch { position = p } } : new Touch[0];

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>
        /// A finger down at that pixel from now on; null lifts it.
        /// </summary>
        public static void SetTouch(Vector2? position) => finger = position;

        /// <summary>
        /// The key goes down on the next frame.
        /// </summary>
        public static void PressKey(KeyCode key) => pending.Add(key);

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pending);
            pending.Clear();
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1080, whatever the display; Unity gives the real screen width.
        /// </summary>
        public static int width => 1080;
        public static int sleepTimeout { get; set; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public Color backgroundColor;

        /// <summary>
        /// The camera tagged MainCamera.
        /// </summary>
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        /// <summary>
        /// Ignores the camera's viewport rect, which Unity applies.
        /// </summary>
        public int pixelWidth => Screen.width;
    }

    /// <summary>
    /// Marks the root of a UI.
    /// </summary>
    public class Canvas : Behaviour
    {
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Every trigger set, in order.
        /// </summary>
        public List<string> Triggers { get; } = new List<string>();

        /// <summary>
        /// Only records the name; no state machine runs, unlike Unity's Animator.
        /// </summary>
        public void SetTrigger(string name) => Triggers.Add(name);
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// The file is written at once; Unity writes it at the end of the frame.
        /// </summary>
        public static void CaptureScreenshot(string filename) =>
            File.WriteAllBytes(filename, Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height = 8) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(params Type[] types) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    namespace Serialization
    {
        [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
        public class FormerlySerializedAsAttribute : Attribute
        {
            public readonly string oldName;

            public FormerlySerializedAsAttribute(string oldName) => this.oldName = oldName;
        }
    }
}
