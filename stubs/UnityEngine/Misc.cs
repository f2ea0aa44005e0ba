// Stand-in for the Unity engine: time, application, device, input, logging, storage, assets and the plain components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Follows unscaledTime, so it moves only when the host advances the frame, whereas Unity's
        /// realtimeSinceStartup reads the real clock at each call.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1f;
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; timeScale = 1; }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed, whereas Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version => "1.0.0";
        public static string persistentDataPath => EngineHost.DataPath;
        /// <summary>
        /// Only logs the address, whereas Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("[open url] " + url);
        public static void Quit() => EngineHost.Quit();
        internal static void Reset() { targetFrameRate = -1; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size, whereas Unity reports the actual screen or window.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo { public static float batteryLevel => EngineHost.BatteryLevel; }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Log("[log] " + message);
        public static void LogError(object message) => EngineHost.Log("[error] " + message);
        public static void LogException(Exception e)
        {
            EngineHost.Errors.Add(e.ToString());
            EngineHost.Log("[exception] " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        internal static void EndFrame() => keysUp.Clear();
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyle() { }
        public GUIStyle(string styleName) { }
    }

    public static class GUI
    {
        internal static readonly HashSet<string> clicks = new HashSet<string>();
        /// <summary>True in the OnGUI pass after the host clicked the button with this label.</summary>
        public static bool Button(Rect position, string text, GUIStyle style) => clicks.Remove(text);
        public static bool Button(Rect position, string text) => clicks.Remove(text);
        internal static void EndFrame() => clicks.Clear();
    }

    /// <summary>Kept in a file under Application.persistentDataPath, so a save outlives a restart.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Data => data ??= System.IO.File.Exists(File)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out string v) ? v : defaultValue;
        /// <summary>
        /// Writes the file on every SetString and DeleteAll, whereas Unity keeps changes in memory
        /// until Save or a normal quit.
        /// </summary>
        public static void SetString(string key, string value) { Data[key] = value; Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }
        internal static void Reset() { data = null; }
    }

    /// <summary>Unity's rules on Newtonsoft.Json: public and [SerializeField] fields, no properties.</summary>
    public static class JsonUtility
    {
        class UnityFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type) =>
                type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)))
                    .Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFields(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
    }

    /// <summary>Assets under a Resources folder beside the program, by path without extension.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, path + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            // Only TextAsset loads; any other type gives null even when the file exists, whereas
            // Unity loads the asset.
            if (typeof(T) == typeof(TextAsset)) return new TextAsset(System.IO.File.ReadAllText(file)) { name = path } as T;
            return null;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class Camera : Behaviour { }
    public class Sprite : Object { }
    public class Material : Object { }
    public class Texture2D : Object { public Texture2D(int width, int height) { } }
    public class AudioClip : Object { }



    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
    }

    /// <summary>Keeps the parameters the scripts set; the host's assets read them.</summary>
    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public float speed = 1f;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        internal override void OnCloned() => bools = new Dictionary<string, bool>(bools);
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Play, Stop and both PlayOneShot overloads do nothing here, whereas Unity plays or stops
        /// the clip.
        /// </summary>
        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Stores any name and returns true, whereas Unity returns false for a name that is not an
        /// exposed parameter of the mixer; GetFloat likewise fails here only for names never set.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static string active;
        /// <summary>Loads at the end of this frame; every object that DontDestroyOnLoad did not keep goes.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { scene = sceneName };
            Engine.loads.Add(op);
            return op;
        }
    }
}

namespace UnityEngine
{
    /// <summary>Progress stops at 0.9 while allowSceneActivation is false.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }
}
