// Stand-in for the Unity engine's runtime services: time, input, logging, application, PlayerPrefs, Resources, rendering, audio, camera and 2D physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Both deltas come straight from the host, with no Time.timeScale. realtimeSinceStartup is
        /// game time, not the real clock as in Unity.
        /// </summary>
        public static float deltaTime => Host.DeltaTime;
        public static float unscaledDeltaTime => Host.DeltaTime;
        public static float realtimeSinceStartup => time;
    }

    public static class Input
    {
        public static Vector3 mousePosition => Host.MousePosition;
        public static bool GetMouseButton(int button) => Host.mouseNow[button];
        public static bool GetMouseButtonDown(int button) => Host.mouseNow[button] && !Host.mouseBefore[button];
        public static bool GetMouseButtonUp(int button) => !Host.mouseNow[button] && Host.mouseBefore[button];
    }

    public static class Debug
    {
        static void Write(string level, object message)
        {
            string line = level + message;
            Host.Logs.Add(line);
            Console.WriteLine(line);
        }

        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
    }

    public static class Application
    {
        /// <summary>
        /// These are fixed answers, always playing and never the editor. dataPath is a Data folder
        /// under the working directory rather than Unity's player data folder.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Data");
        public static string persistentDataPath => Path.GetDirectoryName(Host.PlayerPrefsFile);
        public static void Quit() => Host.Quit();
        /// <summary>
        /// Only records the address in Host.OpenedUrls. Nothing is opened, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) => Host.OpenedUrls.Add(url);
    }

    /// <summary>Kept in the JSON file Host.PlayerPrefsFile; each value is stored with its type.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(Host.PlayerPrefsFile)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Host.PlayerPrefsFile))
                        : new Dictionary<string, string>();
                return values;
            }
        }

        /// <summary>
        /// Every change is written to the JSON file at once, unlike Unity, which writes prefs on
        /// Save or when the application quits.
        /// </summary>
        static void Set(string key, string typed) { Values[key] = typed; Save(); }
        static string Get(string key, char type) => Values.TryGetValue(key, out var v) && v[0] == type ? v.Substring(2) : null;

        public static void SetInt(string key, int value) => Set(key, "i:" + value);
        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s:" + value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string v ? int.Parse(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, 'f') is string v ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllText(Host.PlayerPrefsFile, JsonSerializer.Serialize(Values));
    }

    public static class Resources
    {
        internal static readonly Dictionary<(Type, string), Object> cache = new Dictionary<(Type, string), Object>();
        static readonly Dictionary<Type, string[]> extensions = new Dictionary<Type, string[]>
        {
            { typeof(Sprite), new[] { ".png" } },
            { typeof(TextAsset), new[] { ".txt", ".json", ".csv", ".bytes", ".xml" } },
            { typeof(AudioClip), new[] { ".wav" } },
        };

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            if ((type == typeof(GameObject) || type == typeof(Object)) && Host.prefabs.TryGetValue(path, out var prefab)) return prefab;
            if (cache.TryGetValue((type, path), out var cached) && cached) return cached;
            foreach (var kind in extensions.Where(e => type.IsAssignableFrom(e.Key)))
                foreach (var folder in Host.ResourceFolders)
                    foreach (var ext in kind.Value)
                    {
                        string file = Path.Combine(folder, path + ext);
                        if (!File.Exists(file)) continue;
                        Object asset = kind.Key == typeof(Sprite) ? Sprite.FromPng(file)
                            : kind.Key == typeof(AudioClip) ? AudioClip.FromWav(file)
                            : new TextAsset(File.ReadAllBytes(file));
                        asset.name = Path.GetFileName(path);
                        return cache[(type, path)] = asset;
                    }
            return null;
        }

        public static void UnloadAsset(Object asset)
        {
            foreach (var key in cache.Where(p => p.Value == asset).Select(p => p.Key).ToList()) cache.Remove(key);
        }
    }

    public class Sprite : Object
    {
        public Rect rect;
        public float pixelsPerUnit = 100;
        public Vector2 pivot;

        internal static Sprite FromPng(string file)
        {
            var bytes = File.ReadAllBytes(file);
            // Only the image size is read, from the PNG header's width and height at bytes 16 and
            // 20. A file too short gives 1, and no pixels are loaded.
            int BigEndianInt(int offset) => bytes.Length < offset + 4 ? 1
                : (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
            return new Sprite { rect = new Rect(0, 0, BigEndianInt(16), BigEndianInt(20)) };
        }

        /// <summary>
        /// Unity's Sprite.Create takes a texture, a rect and a pivot, but this one takes only a
        /// rect.
        /// </summary>
        public static Sprite Create(Rect rect) => new Sprite { rect = rect };
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] bytes) { this.bytes = bytes; }
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }
        public float length => frequency == 0 ? 0 : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };

        /// <summary>Reads the length from the RIFF header: fmt gives channels, rate and bits, data gives the size.</summary>
        internal static AudioClip FromWav(string file)
        {
            var bytes = File.ReadAllBytes(file);
            int channels = 1, rate = 44100, bits = 16, size = 0;
            for (int chunk = 12; chunk + 8 <= bytes.Length; chunk += 8 + BitConverter.ToInt32(bytes, chunk + 4))
            {
                string id = System.Text.Encoding.ASCII.GetString(bytes, chunk, 4);
                if (id == "fmt ") { channels = BitConverter.ToInt16(bytes, chunk + 10); rate = BitConverter.ToInt32(bytes, chunk + 12); bits = BitConverter.ToInt16(bytes, chunk + 22); }
                if (id == "data") { size = Math.Min(BitConverter.ToInt32(bytes, chunk + 4), bytes.Length - chunk - 8); break; }
            }
            // Only the length is kept, with no audio data. Samples are data bytes / (channels ×
            // bits / 8), so 88200 bytes of 16-bit stereo give 22050 samples.
            return new AudioClip { samples = size / Math.Max(1, channels * bits / 8), channels = channels, frequency = rate };
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material(Material source) { color = source.color; }
        internal Material() { }
    }

    public class Renderer : Component
    {
        Material _material;
        public Material sharedMaterial = new Material();
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material material
        {
            get { return _material ?? (_material = new Material(sharedMaterial)); }
            set { _material = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float time;
        public bool loop, mute, playOnAwake = true;
        public bool isPlaying { get; private set; }

        public void Play() { if (clip) isPlaying = true; }
        public void Pause() => isPlaying = false;
        public void UnPause() => Play();
        public void Stop() { isPlaying = false; time = 0; }

        // No sound device: time runs with the frames while playing and the clip stops at its end.
        void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (time < clip.length) return;
            if (loop) time -= clip.length;
            else Stop();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed, unlike Unity, where these values follow the window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    /// <summary>A plain orthographic camera: the screen spans 2 * orthographicSize world units vertically.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        public Color backgroundColor = Color.black;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        /// <summary>
        /// Both conversions ignore the orthographic flag and any rotation. At size 5, one pixel is
        /// 10/1080, about 0.0093 units, and the screen centre (960, 540) maps to the camera's x and
        /// y.
        /// </summary>
        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel + c.x, (p.y - Screen.height / 2f) * UnitsPerPixel + c.y, p.z + c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3((w.x - c.x) / UnitsPerPixel + Screen.width / 2f, (w.y - c.y) / UnitsPerPixel + Screen.height / 2f, w.z - c.z);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public bool OverlapPoint(Vector2 point) => bounds.Contains(new Vector3(point.x, point.y, bounds.center.z));
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        /// <summary>
        /// The box is always axis-aligned and sized by lossyScale, so rotation is ignored, while
        /// Unity's box turns with the object.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var c = transform.position + Vector3.Scale(s, offset);
                return new Bounds(c, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public static class Physics2D
    {
        /// <summary>Every enabled collider of an active object under the point, nearest to the camera (lowest z) first.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point) =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && c.OverlapPoint(point)).OrderBy(c => c.transform.position.z).ToArray();

        public static Collider2D OverlapPoint(Vector2 point) => OverlapPointAll(point).FirstOrDefault();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        /// <summary>
        /// progress jumps from 0 to 1, whereas in Unity it rises during loading.
        /// </summary>
        public float progress => isDone ? 1 : 0;
        public bool allowSceneActivation = true;
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute(int minLines, int maxLines) { } }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        internal Scene(string name) { this.name = name; }
        public bool IsValid() => name != null;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static Scene active;
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => Host.Load(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Host.Load(sceneName);
        /// <summary>
        /// Always reports LoadSceneMode.Single, since this stub has no additive loading.
        /// </summary>
        internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() => listeners.Clear();
        protected IEnumerable<T> Each<T>() => listeners.ToList().Cast<T>();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() { foreach (var l in Each<UnityAction>()) l(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) { foreach (var l in Each<UnityAction<T0>>()) l(arg0); }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (var l in Each<UnityAction<T0, T1>>()) l(arg0, arg1); }
    }
}
