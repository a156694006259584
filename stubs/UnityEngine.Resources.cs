// Stand-in for the Unity engine: assets, PlayerPrefs, Application, QualitySettings and Debug.
// ScriptableObject assets are read from <dataPath>/Resources/<path>.json, text assets from .txt;
// prefabs and placeholder art are what the host registers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, string[]> folders = new Dictionary<string, string[]>();
        static readonly JsonSerializerOptions json = new JsonSerializerOptions
        {
            IncludeFields = true,
            Converters = { new JsonStringEnumConverter() }
        };

        // Registered prefabs are assets: out of the scene, never updated, only copied.
        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
            (asset as GameObject)?.MarkAsset();
        }

        public static T Load<T>(string path) where T : Object
        {
            if (!assets.TryGetValue(path, out var asset) && (asset = FromFile(path, typeof(T))) != null)
            {
                assets[path] = asset;
            }
            return asset as T;
        }

        static Object FromFile(string path, Type type)
        {
            var file = Path.Combine(Application.dataPath, "Resources", path);
            Object asset = null;
            if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(file + ".json"))
            {
                asset = (Object)JsonSerializer.Deserialize(File.ReadAllText(file + ".json"), type, json);
            }
            else if (type == typeof(TextAsset) && File.Exists(file + ".txt"))
            {
                asset = new TextAsset { text = File.ReadAllText(file + ".txt") };
            }
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
            }
            return asset;
        }

        // The scripts look configs up every frame, so each folder is listed once.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = path.TrimEnd('/');
            var dir = Path.Combine(Application.dataPath, "Resources", path);
            if (!folders.TryGetValue(dir, out var files))
            {
                files = folders[dir] = Directory.Exists(dir) ? Directory.GetFiles(dir).Select(f => path + "/" + Path.GetFileNameWithoutExtension(f)).ToArray() : new string[0];
            }
            return files.Concat(assets.Keys.Where(k => Path.GetDirectoryName(k) == path)).Distinct()
                .OrderBy(p => p, StringComparer.Ordinal).Select(Load<T>).Where(a => a != null).ToArray();
        }
    }

    public class TextAsset : Object
    {
        public string text;

        public override string ToString() => text;
    }

    // Kept in a file under persistentDataPath, so settings outlive a run.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    prefs = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        static void Set(string key, string value)
        {
            Prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(prefs));
        }

        // Each value is stored with its type, as Unity keeps int, float and string apart.
        static string Get(string key, string type) => Prefs.TryGetValue(key, out var v) && v.StartsWith(type) ? v.Substring(2) : null;

        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static void SetInt(string key, int value) => Set(key, "i:" + value);

        public static int GetInt(string key, int defaultValue = 0) => Get(key, "i:") is string s ? int.Parse(s) : defaultValue;

        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString(CultureInfo.InvariantCulture));

        public static float GetFloat(string key, float defaultValue = 0) =>
            Get(key, "f:") is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;

        public static void SetString(string key, string value) => Set(key, "s:" + value);

        public static string GetString(string key, string defaultValue = "") => Get(key, "s:") ?? defaultValue;
    }

    public static class Application
    {
        // The build's output folder; the host and the tests may point either path elsewhere.
        public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>
        /// Unity gives a fixed per-user folder here; in this stub it is a writable field under
        /// dataPath, which GameTest moves to a temporary folder per test.
        /// </summary>
        public static string persistentDataPath = Path.Combine(dataPath, "Saves");

        /// <summary>
        /// Unity reads the version from the player settings; here it is the first three parts of
        /// the assembly version.
        /// </summary>
        public static string version => typeof(Application).Assembly.GetName().Version.ToString(3);

        // The host ends its loop on it.
        public static event Action quitting;

        /// <summary>
        /// Unity's Quit closes the player; this stub only raises quitting, and the process keeps
        /// running.
        /// </summary>
        public static void Quit() => quitting?.Invoke();

        // There is no browser: the address is logged.
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public static class QualitySettings
    {
        static int level;

        public static int GetQualityLevel() => level;

        /// <summary>
        /// Unity applies the level's settings; this stub only stores the index and ignores
        /// applyExpensiveChanges.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        /// <summary>
        /// The context argument is ignored here; Unity uses it to highlight the object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context) => Console.Error.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }
}
