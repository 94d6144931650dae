// Stand-in for Unity's PlayerPrefs, Resources, TextAsset and JsonUtility (engine not rebuilt). PlayerPrefs persist to
// PlayerPrefs.json in Application.persistentDataPath; Resources returns assets registered by the start, else a
// TextAsset read from the data folder; JsonUtility follows Unity's field rules on top of System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        static Dictionary<string, string> s_values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Values => s_values ?? Reload();

        internal static Dictionary<string, string> Reload()
        {
            s_values = new Dictionary<string, string>();
            try { if (File.Exists(FilePath)) s_values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? s_values; }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs could not be read: " + e.Message); }
            return s_values;
        }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));

        static string Get(string key, char kind) => Values.TryGetValue(key, out var v) && v.Length > 1 && v[0] == kind ? v.Substring(2) : null;
        /// <summary>
        /// Every Set writes the whole file at once, while Unity keeps changes in memory until Save
        /// or quitting.
        /// </summary>
        static void Set(string key, char kind, string value) { Values[key] = kind + ":" + value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, 'f') is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public partial class TextAsset : Object
    {
        byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { m_bytes = bytes; m_name = name; }
        public byte[] bytes => m_bytes;
        public string text => new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    // Stand-in setter: Resources.Register(path, asset) (GameObjects registered become assets, see EngineLoop.MakeAsset).
    public static partial class Resources
    {
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, TextAsset> s_files = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);

        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) EngineLoop.MakeAsset(go);
            s_assets[path] = asset;
        }
        internal static void Clear()
        {
            foreach (var a in s_assets.Values) if (a is GameObject go && !go.m_destroyed) EngineLoop.DestroyNow(go);
            s_assets.Clear(); s_files.Clear();
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (s_assets.TryGetValue(path, out var a) && a && systemTypeInstance.IsInstanceOfType(a)) return a;
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            if (s_files.TryGetValue(path, out var cached)) return cached;
            var root = Environment.GetEnvironmentVariable("GAME_RESOURCES");
            if (string.IsNullOrEmpty(root)) root = Path.Combine(AppContext.BaseDirectory, "Resources");
            var full = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            // The first file with that base name, in ordinal order, is read as a TextAsset
            // whatever its extension, while Unity imports only text extensions such as .txt, .json
            // or .bytes as TextAsset.
            var files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var f in files)
                if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full))
                    return s_files[path] = new TextAsset(File.ReadAllBytes(f), Path.GetFileName(full));
            return null;
        }
    }

    public static partial class JsonUtility
    {
        static readonly JsonSerializerOptions s_options = MakeOptions(false), s_pretty = MakeOptions(true);

        static JsonSerializerOptions MakeOptions(bool indented) => new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = indented,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityFields } },
        };

        // Only fields, as Unity: public or [SerializeField], of a serializable type, no Object references.
        static void UnityFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            var type = info.Type;
            if (!type.IsValueType && !type.IsAbstract && info.CreateObject == null) info.CreateObject = () => Activator.CreateInstance(type, true);
            foreach (var f in Cloner.SerializedFields(type))
            {
                // Fields holding Object references are left out of the JSON here, while Unity's
                // JsonUtility writes them as instance IDs.
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                var field = f;
                p.Get = field.GetValue;
                p.Set = field.SetValue;
                info.Properties.Add(p);
            }
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? s_pretty : s_options);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            // Any type is created here, MonoBehaviour and ScriptableObject included, while Unity's
            // FromJson throws an ArgumentException for those.
            try { return JsonSerializer.Deserialize(json, type, s_options); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            try
            {
                using var doc = JsonDocument.Parse(json);
                foreach (var f in Cloner.SerializedFields(objectToOverwrite.GetType()))
                    if (!typeof(Object).IsAssignableFrom(f.FieldType) && doc.RootElement.TryGetProperty(f.Name, out var el))
                        f.SetValue(objectToOverwrite, el.Deserialize(f.FieldType, s_options));
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
    }
}
