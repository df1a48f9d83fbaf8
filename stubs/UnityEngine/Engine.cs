// Stand-in for the Unity engine: time, screen, camera, input, log, resources, physics 2D, renderers,
// audio, GUI, PlayerPrefs, WWW and scene loading. Plain: no rendering and no sound output; what a
// frame draws with GUI is recorded for the host to read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public sealed class HideInInspector : Attribute { }
    public sealed class SerializeField : Attribute { }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int frame;
        internal float resumeAt;
    }

    /// <summary>A frame lasts 1/60 s; deltaTime and time are scaled by timeScale.</summary>
    public static class Time
    {
        public const float frame = 1 / 60f;
        public static float timeScale = 1;
        /// <summary>
        /// deltaTime is always a fixed 1/60 s scaled by timeScale, while Unity measures the real
        /// time each frame took.
        /// </summary>
        public static float deltaTime { get { return frame * timeScale; } }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        /// <summary>
        /// The fullscreen argument is ignored here, while Unity switches full-screen mode with it.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class Application
    {
        public static string loadedLevelName { get { return Host.LoadedLevel; } }
        /// <summary>At the end of the frame, unloads the scene and builds the named one where the host has it.</summary>
        public static void LoadLevel(string name) { Host.levelToLoad = name; }
    }

    public static class Debug
    {
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("WARNING ", message); }
        public static void LogError(object message) { Host.Errors++; Write("ERROR ", message); }
        public static void LogException(Exception e) { LogError(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim()); }

        static void Write(string level, object message)
        {
            var line = level + message;
            Host.Log.Add(line);
            Console.WriteLine(line);
        }
    }

    /// <summary>Orthographic; the view is 2 x orthographicSize high and as wide as the screen's aspect.</summary>
    public sealed class Camera : Behaviour
    {
        static Camera cached;
        public float orthographicSize = 5;
        public Color backgroundColor = Color.black;

        public static Camera main
        {
            get
            {
                // Any enabled camera serves here, while Unity's Camera.main takes the first
                // enabled camera tagged MainCamera.
                if (cached == null || !cached.gameObject.activeInHierarchy) cached = FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);
                return cached;
            }
        }

        Vector2 ViewSize { get { return new Vector2(2 * orthographicSize * Screen.width / Screen.height, 2 * orthographicSize); } }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * ViewSize.x, p.y + (v.y - 0.5f) * ViewSize.y, p.z + v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var p = transform.position;
            return new Vector3((w.x - p.x) / ViewSize.x + 0.5f, (w.y - p.y) / ViewSize.y + 0.5f, w.z - p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
        public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
    }

    public enum KeyCode
    {
        None, Backspace, A, B, UpArrow, DownArrow, LeftArrow, RightArrow,
        Joystick1Button6, Joystick1Button10, Joystick2Button6, Joystick2Button10,
        Joystick3Button6, Joystick3Button10, Joystick4Button6, Joystick4Button10
    }

    public enum TouchPhase { Began, Stationary }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Set by the host each frame: a button or key is held while named, down on its first frame.</summary>
    public static class Input
    {
        static HashSet<string> held = new HashSet<string>(), before = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly List<Touch> touches = new List<Touch>();

        /// <summary>What is held this frame: button and key names, "Axis=value", "touch=x,y".</summary>
        public static void Hold(params string[] items)
        {
            held = new HashSet<string>();
            axes.Clear();
            var touchedBefore = touches.Count;
            touches.Clear();
            foreach (var item in items)
            {
                var parts = item.Split('=');
                if (parts.Length == 1) held.Add(item);
                else if (parts[0] == "touch")
                {
                    var xy = parts[1].Split(',');
                    // Only Began and Stationary phases exist here: a touch counts as Stationary
                    // once as many touches were held the frame before, even if it moved. Unity
                    // also reports Moved and Ended.
                    touches.Add(new Touch { position = new Vector2(float.Parse(xy[0]), float.Parse(xy[1])),
                        phase = touches.Count < touchedBefore ? TouchPhase.Stationary : TouchPhase.Began });
                }
                else axes[parts[0]] = float.Parse(parts[1]);
            }
        }

        internal static void EndFrame() { before = new HashSet<string>(held); }

        /// <summary>
        /// The value set by Hold is returned as it is, with none of the smoothing Unity applies to
        /// keyboard axes.
        /// </summary>
        public static float GetAxis(string name) { return axes.TryGetValue(name, out var v) ? v : 0; }
        public static bool GetButton(string name) { return held.Contains(name); }
        public static bool GetButtonDown(string name) { return held.Contains(name) && !before.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return GetButtonDown(key.ToString()); }
        public static bool anyKeyDown { get { return held.Any(h => !before.Contains(h)); } }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Sprite : Object
    {
        public Bounds bounds;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public static readonly Texture2D whiteTexture = new Texture2D(1, 1) { name = "white" };
        public Texture2D(int width, int height) { }
    }

    public class GUISkin : Object { }

    /// <summary>Files of the Resources folder beside the build: .png as Sprite, .xml/.txt as TextAsset, .wav as AudioClip.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(Load).OfType<T>().ToArray();
        }

        static Object Load(string file)
        {
            if (loaded.TryGetValue(file, out var asset)) return asset;
            var name = Path.GetFileNameWithoutExtension(file);
            var bytes = File.ReadAllBytes(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png":
                    var size = new Vector3(BigEndian(bytes, 16) / 100f, BigEndian(bytes, 20) / 100f, 0);
                    asset = new Sprite { name = name, bounds = new Bounds(Vector3.zero, size) };
                    break;
                case ".xml":
                case ".txt":
                    asset = new TextAsset { name = name, text = File.ReadAllText(file) };
                    break;
                case ".wav":
                    asset = new AudioClip { name = name, length = WavLength(bytes) };
                    break;
            }
            return loaded[file] = asset;
        }

        static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

        /// <summary>The data chunk's size over the format chunk's bytes per second.</summary>
        static float WavLength(byte[] b)
        {
            int byteRate = 1, dataSize = 0;
            for (int at = 12; at + 8 <= b.Length; at += 8 + BitConverter.ToInt32(b, at + 4))
            {
                var id = System.Text.Encoding.ASCII.GetString(b, at, 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(b, at + 16);
                if (id == "data") dataSize = BitConverter.ToInt32(b, at + 4);
            }
            return dataSize / (float)byteRate;
        }
    }

    /// <summary>Strings kept in a JSON file; the host sets its path.</summary>
    public static class PlayerPrefs
    {
        public static string Path = System.IO.Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static Dictionary<string, string> values;
        static string loadedFrom;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != Path)
                {
                    loadedFrom = Path;
                    values = File.Exists(Path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
        /// <summary>
        /// Each set or delete writes the file at once, while Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void Save() { File.WriteAllText(Path, JsonSerializer.Serialize(Values)); }
    }

    /// <summary>A real HTTP GET; this stand-in runs it to its end in the constructor (10 s at most).</summary>
    public sealed class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public readonly string text, error;
        public bool isDone { get { return true; } }

        public WWW(string url)
        {
            try
            {
                // The request blocks the constructor until it finishes, so isDone is always true,
                // while Unity's WWW runs asynchronously.
                using (var response = client.Send(new HttpRequestMessage(HttpMethod.Get, url)))
                {
                    text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
    }

    public static class GUI
    {
        public static GUISkin skin;
        public static Color color = Color.white;
        /// <summary>
        /// Nothing is drawn: only the text is recorded, and the position is ignored.
        /// </summary>
        public static void Label(Rect position, string text) { Host.Labels.Add(text); }
        public static void DrawTexture(Rect position, Texture image) { Host.Textures.Add((position, image)); }
    }

    public class Renderer : Behaviour
    {
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public override Bounds bounds
        {
            get
            {
                var size = sprite == null ? Vector3.zero : sprite.bounds.size;
                // The local scale is used, and rotation and parent transforms are ignored, where
                // Unity uses the world transform.
                return new Bounds(transform.position, new Vector3(size.x * transform.localScale.x, size.y * transform.localScale.y, 0));
            }
        }
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class GUIText : Behaviour
    {
        public string text;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetTrigger(string name) { parameters[name] = true; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// No clip ever ends here, so isPlaying stays true until Pause or Stop. In Unity it turns
        /// false when the clip finishes.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
        /// <summary>No sound output here: nothing is heard.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    /// <summary>A box of the given size around the object's position.</summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 size = Vector2.one;
        /// <summary>
        /// The box ignores the object's scale, rotation and any offset, all of which Unity's
        /// BoxCollider2D applies.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, size); } }
        public bool OverlapPoint(Vector2 point) { return bounds.Contains(point); }
    }

    public class BoxCollider2D : Collider2D { }

    public class Collision2D
    {
        public GameObject gameObject;
        public Collider2D collider;
    }
}
