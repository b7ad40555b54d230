// Stand-ins for UnityEngine's Time (a fixed 1/30 s step), Debug (to the console), PlayerPrefs (a file in the data
// folder), Application (data folder from GAME_DATA_DIR), the serialization and editor attributes, and UnityException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public const float step = 1f / 30f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float deltaTime { get { return step; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static void Advance() { frameCount++; time += deltaTime; unscaledTime += step; }
        internal static void Reset() { time = unscaledTime = 0; frameCount = 0; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void Break() { }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }


    public static class Application
    {
        /// <summary>The folder named by GAME_DATA_DIR, else data/ under the working directory; created on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>Not the shipped store identifier: the stand-in is no published build.</summary>
        public static string identifier { get { return "local.standin.game"; } }
    }

    /// <summary>Key-value preferences kept in the file PlayerPrefs.txt of the data folder (one "kind key=value" a line).</summary>
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (loadedFrom == path) return values;
                values.Clear();
                loadedFrom = path;
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        string[] kv = line.Split(new[] { ' ' }, 2);
                        if (kv.Length < 2) continue;
                        int eq = kv[1].IndexOf('=');
                        if (eq < 0) continue;
                        string key = Uri.UnescapeDataString(kv[1].Substring(0, eq)), v = Uri.UnescapeDataString(kv[1].Substring(eq + 1));
                        values[key] = kv[0] == "i" ? int.Parse(v) : (object)v;
                    }
                return values;
            }
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p =>
                (p.Value is int ? "i " : "s ") + Uri.EscapeDataString(p.Key) + "=" +
                Uri.EscapeDataString(Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
        }
        static void Set(string key, object v) { Values[key] = v; Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
    }

    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
