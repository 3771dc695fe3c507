// Stand-in for the Unity engine's platform services: PlayerPrefs (a JSON file under
// Application.persistentDataPath), JsonUtility, Input (axes and keys the host sets), Screen,
// QualitySettings, WWW (file:// only), Social (no signed-in user) and the Android bridge (calls answer empty values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    // Each key holds one typed value, kept as [type, text] in <persistentDataPath>/PlayerPrefs.json.
    // Changes are written to the file at once, so nothing is lost when the game quits.
    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> prefs;
        static string loadedFrom;
        static PlayerPrefs() { EngineHost.ResetEvent += () => prefs = null; }
        public static string filePath { get { return Path.Combine(Application.persistentDataPath ?? "", "PlayerPrefs.json"); } }

        static Dictionary<string, string[]> Prefs()
        {
            string path = filePath;
            if (prefs == null || loadedFrom != path)
            {
                loadedFrom = path;
                prefs = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path)) : null;
                prefs = prefs ?? new Dictionary<string, string[]>();
            }
            return prefs;
        }
        static string Get(string key, string type) { string[] v; return Prefs().TryGetValue(key, out v) && v[0] == type ? v[1] : null; }
        static void Set(string key, string type, string value) { Prefs()[key] = new[] { type, value }; Save(); }

        public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, "int"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key, float defaultValue = 0f) { string v = Get(key, "float"); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, "string") ?? defaultValue; }
        public static bool HasKey(string key) { return Prefs().ContainsKey(key); }
        public static void DeleteKey(string key) { if (Prefs().Remove(key)) Save(); }
        public static void Save()
        {
            string path = filePath, dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, JsonSerializer.Serialize(Prefs()));
        }
    }

    // Writes public and [SerializeField] fields of serializable types (primitives, strings, enums, arrays and
    // lists, [Serializable] classes, the engine's value structs); engine object references are left out.
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (string.IsNullOrWhiteSpace(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            object obj = New(type);
            Overwrite(json, obj);
            return obj;
        }

        static void Overwrite(string json, object obj)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                ReadInto(doc.RootElement, obj, 0);
            }
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (; t != null && t != typeof(object) && !(typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly); t = t.BaseType)
                chain.Insert(0, t);
            return chain.SelectMany(c => c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Supported(f.FieldType, true));
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static bool Supported(Type t, bool allowList)
        {
            if (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr) || t == typeof(string) || t.IsEnum) return true;
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsPointer) return false;
            Type e = ElementType(t);
            if (e != null) return allowList && Supported(e, false);
            if (t.IsArray || t.IsGenericType) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || t.IsValueType && t.Namespace == "UnityEngine";
        }

        static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth <= MaxDepth)
                foreach (var f in Fields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth);
                }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(v);
                if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                else if (t == typeof(float)) w.WriteNumberValue((float)v); else w.WriteNumberValue(d);
            }
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (ElementType(t) != null)
            {
                w.WriteStartArray();
                if (v != null) foreach (object item in (IEnumerable)v) WriteValue(w, item, ElementType(t), depth + 1);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? New(t), depth + 1);
        }

        static void ReadInto(JsonElement e, object obj, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (var f in Fields(obj.GetType()))
            {
                JsonElement v;
                if (e.TryGetProperty(f.Name, out v)) f.SetValue(obj, ReadValue(v, f.FieldType, f.GetValue(obj), depth));
            }
        }

        static object ReadValue(JsonElement e, Type t, object current, int depth)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.True: case JsonValueKind.False:
                    return t == typeof(bool) ? e.GetBoolean() : current;
                case JsonValueKind.String:
                    if (t == typeof(string)) return e.GetString();
                    double parsed;
                    if ((t == typeof(float) || t == typeof(double)) && double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
                        return Convert.ChangeType(parsed, t);
                    return t.IsEnum && Enum.IsDefined(t, e.GetString()) ? Enum.Parse(t, e.GetString()) : current;
                case JsonValueKind.Number:
                    long l;
                    if (t.IsEnum) return Enum.ToObject(t, e.TryGetInt64(out l) ? l : (long)e.GetDouble());
                    if (t == typeof(float)) return (float)e.GetDouble();
                    if (t == typeof(double)) return e.GetDouble();
                    if (t == typeof(ulong)) return e.GetUInt64();
                    if (t.IsPrimitive && t != typeof(bool)) return Convert.ChangeType(e.TryGetInt64(out l) ? l : (long)e.GetDouble(), t, CultureInfo.InvariantCulture);
                    return current;
                case JsonValueKind.Array:
                    Type et = ElementType(t);
                    if (et == null) return current;
                    var items = e.EnumerateArray().Select(x => ReadValue(x, et, Supported(et, false) && !et.IsPrimitive && et != typeof(string) && !et.IsEnum ? New(et) : Default(et), depth + 1)).ToList();
                    if (t.IsArray) { Array a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (object item in items) list.Add(item);
                    return list;
                case JsonValueKind.Object:
                    if (t.IsPrimitive || t == typeof(string) || t.IsEnum || ElementType(t) != null) return current;
                    object obj = current ?? New(t);
                    ReadInto(e, obj, depth + 1);
                    return obj;
                default:
                    return current;
            }
        }
        static object Default(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : (t == typeof(string) ? "" : null); }
    }

    /// <summary>
    /// Only None and Escape are declared, with the same numbers Unity gives them; Unity's KeyCode
    /// has many more keys.
    /// </summary>
    public enum KeyCode { None = 0, Escape = 27 }

    // Axes, keys and buttons are set by the host. A key or button pressed or released between frames is
    // "down"/"up" during the next frame only.
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly Dictionary<string, int> downAt = new Dictionary<string, int>(), upAt = new Dictionary<string, int>();

        static Input() { EngineHost.ResetEvent += ResetInputAxes; }
        static int NextFrame { get { return Time.frameCount + 1; } }
        static bool At(Dictionary<string, int> d, string k) { int f; return d.TryGetValue(k, out f) && f == Time.frameCount; }
        static string Key(KeyCode k) { return "key:" + k; }

        public static void SetAxis(string name, float value) { axes[name] = value; }
        /// <summary>
        /// An axis the host never set reads 0, whereas Unity throws an ArgumentException for an
        /// axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }

        public static void SetButtonDown(string name) { if (held.Add(name)) downAt[name] = NextFrame; }
        /// <summary>
        /// Press and release in one call: both stamps name the next frame, so during that frame
        /// GetButtonDown, GetButton and GetButtonUp are all true, and on later frames all are
        /// false.
        /// </summary>
        public static void PressButton(string name) { SetButtonDown(name); held.Remove(name); upAt[name] = NextFrame; }
        public static bool GetButton(string name) { return held.Contains(name) || At(downAt, name); }
        public static bool GetButtonDown(string name) { return At(downAt, name); }
        public static bool GetButtonUp(string name) { return At(upAt, name); }

        public static void PressKey(KeyCode key) { PressButton(Key(key)); }
        public static bool GetKeyUp(KeyCode key) { return GetButtonUp(Key(key)); }

        public static void ResetInputAxes() { axes.Clear(); held.Clear(); downAt.Clear(); upAt.Clear(); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are fixed at 1280x720 rather than read from a display as in Unity, and
        /// a reset restores only sleepTimeout.
        /// </summary>
        public static int sleepTimeout = SleepTimeout.SystemSetting, width = 1280, height = 720;
        static Screen() { EngineHost.ResetEvent += () => sleepTimeout = SleepTimeout.SystemSetting; }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Two fixed levels, where Unity takes the list from the project's quality settings.
        /// </summary>
        public static string[] names = { "Low", "High" };
        static int level = 1;
        static QualitySettings() { EngineHost.ResetEvent += () => level = 1; }
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Mathf.Clamp(index, 0, names.Length - 1); }
    }

    // A fetch finished at once: file:// URLs are read from disk; any other address fails with error set.
    public class WWW : IDisposable
    {
        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !uri.IsFile) error = "Cannot connect to destination host";
            else if (!File.Exists(uri.LocalPath)) error = "Cannot open file " + uri.LocalPath;
            else bytes = File.ReadAllBytes(uri.LocalPath);
        }

        // A PNG's size comes from its header; other data gives the engine's 8x8 "bad image" texture.
        public Texture2D texture
        {
            get
            {
                byte[] b = bytes ?? new byte[0];
                bool png = b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G';
                var tex = png ? new Texture2D(BigEndian(b, 16), BigEndian(b, 20)) : new Texture2D(8, 8);
                tex.name = Path.GetFileNameWithoutExtension(url ?? "");
                return tex;
            }
        }
        static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
        public void Dispose() { bytes = null; }
    }

    // No social platform: nobody is signed in and every request answers false.
    public static class Social
    {
        class NoUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
        }
        public static readonly ILocalUser localUser = new NoUser();
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
        public static void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
    }

    // The Android bridge: every call runs and answers an empty value (an empty object, "", an empty array,
    // or the type's default). Calls on named classes are listed in AndroidJavaObject.calls for the host.
    public class AndroidJavaObject : IDisposable
    {
        public static readonly List<string> calls = new List<string>();
        static AndroidJavaObject() { EngineHost.ResetEvent += calls.Clear; }
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; Record("<init>", args); }

        protected void Record(string member, object[] args) { if (className != "") calls.Add(className + "." + member + "(" + string.Join(", ", args ?? new object[0]) + ")"); }
        protected static T Empty<T>()
        {
            Type t = typeof(T);
            if (t == typeof(string)) return (T)(object)"";
            if (t.IsArray) return (T)(object)Array.CreateInstance(t.GetElementType(), 0);
            if (typeof(AndroidJavaObject).IsAssignableFrom(t)) return (T)(object)new AndroidJavaObject("");
            return default(T);
        }

        public void Call(string method, params object[] args) { Record(method, args); }
        public T Call<T>(string method, params object[] args) { Record(method, args); return Empty<T>(); }
        public T Get<T>(string field) { Record(field, null); return Empty<T>(); }
        public T GetStatic<T>(string field) { Record(field, null); return Empty<T>(); }
        /// <summary>
        /// Releases nothing; Unity's AndroidJavaObject.Dispose frees the Java object reference, but
        /// no Java object exists here.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Declares only authenticated, while Unity's ILocalUser also has Authenticate, friends and
    /// underage, among other members.
    /// </summary>
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}
