// Stand-in for the Unity engine's runtime services and plain components: Time, Application,
// SceneManager, PlayerPrefs (a real key-value store, saved to a file when a path is set), Debug,
// Input, SystemInfo, Screen, yield instructions, WWW (a real HTTP GET), and components that only
// hold values (Camera, Renderer, Material, AudioSource, Animator, Canvas, CanvasGroup, ...).
// Nothing is rendered or played. Written from the game scripts' calls; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float fixedDeltaTime { get; internal set; } = 0.02f;
        /// <summary>
        /// Gives deltaTime unchanged in this stub, while Unity smooths deltaTime over recent
        /// frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        /// <summary>
        /// Advance never reads timeScale, so deltaTime is not scaled here, unlike Unity, where a
        /// timeScale of 0.5 halves deltaTime.
        /// </summary>
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }
        internal static void Advance(float dt) { time += dt; deltaTime = dt; frameCount++; }
        internal static void Reset() { time = 0; frameCount = 0; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string version = "1.0";
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string loadedLevelName => Host.ActiveScene;
        public static void LoadLevel(string name) => Host.LoadScene(name);
        public static void Quit() => Host.QuitRequested = true;
        /// <summary>
        /// Only logs the address in this stub; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values = new Dictionary<string, object>();
        static string s_path;

        /// <summary>File the values are saved to and loaded from; null keeps them in memory only.</summary>
        public static string FilePath
        {
            get => s_path;
            set
            {
                s_path = value;
                s_values = new Dictionary<string, object>();
                if (value == null || !File.Exists(value)) return;
                foreach (var line in File.ReadAllLines(value))
                {
                    var p = line.Split('\t');
                    if (p.Length < 3) continue;
                    var v = Uri.UnescapeDataString(p[2]);
                    s_values[Uri.UnescapeDataString(p[0])] = p[1] == "i" ? int.Parse(v) : p[1] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                }
            }
        }
        public static void DeleteAll() => s_values.Clear();
        public static bool HasKey(string key) => s_values.ContainsKey(key);
        public static int GetInt(string key, int def = 0) => s_values.TryGetValue(key, out var v) && v is int i ? i : def;
        public static string GetString(string key, string def = "") => s_values.TryGetValue(key, out var v) && v is string s ? s : def;
        public static void SetInt(string key, int v) => s_values[key] = v;
        public static void SetString(string key, string v) => s_values[key] = v;
        public static void Save()
        {
            if (s_path == null) return;
            File.WriteAllLines(s_path, s_values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" +
                Uri.EscapeDataString(Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture))));
        }
    }

    public static class Debug
    {
        /// <summary>Everything logged, in order; printed as well when Echo is set.</summary>
        public static readonly List<string> Lines = new List<string>();
        public static bool Echo;
        static void Add(string s) { lock (Lines) Lines.Add(s); if (Echo) Console.WriteLine(s); }
        public static void Log(object message) => Add(Convert.ToString(message));
        public static void LogError(object message) => Add("Error: " + message);
        public static void LogException(Exception e) => Add("Exception: " + e);
    }

    public enum KeyCode { None, Escape, Tab, Space, Return }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>(), s_next = new HashSet<KeyCode>();
        static readonly HashSet<int> s_buttons = new HashSet<int>();
        internal static void NextFrame() { s_down.Clear(); s_down.UnionWith(s_next); s_next.Clear(); }
        /// <summary>
        /// Nothing in this stub adds to the key sets, so this is always false, unlike Unity, which
        /// reports a key pressed this frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode k) => s_down.Contains(k);
        /// <summary>
        /// s_buttons is never filled in this stub, so this is always false, unlike Unity, which
        /// reports a held mouse button.
        /// </summary>
        public static bool GetMouseButton(int b) => s_buttons.Contains(b);
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = Environment.MachineName + "-device";
        /// <summary>
        /// Fixed text here; Unity reports the real device model.
        /// </summary>
        public static string deviceModel => "Linux host";
        /// <summary>
        /// Fixed at 1024 in this stub; Unity reports the machine's memory in megabytes.
        /// </summary>
        public static int systemMemorySize => 1024;
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, settable fields in this stub; Unity's Screen.width and height report the actual
        /// window size.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
    }

    public static class Resources
    {
        /// <summary>
        /// Done at once in this stub; Unity unloads in the background, so isDone starts false.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
        /// <summary>Components of the type on every scene object, active or not.</summary>
        public static T[] FindObjectsOfTypeAll<T>() => Host.Objects.SelectMany(g => g.GetComponents<T>()).ToArray();
    }

    /// <summary>Stand-in for name resolution: the program's start points the hosts that the scripts name
    /// ("host" or "host:port") at an address of this machine ("127.0.0.1" or "127.0.0.1:port").</summary>
    public static class HostMap
    {
        public static readonly Dictionary<string, string> Map = new Dictionary<string, string>();

        public static string Resolve(string hostPort)
        {
            if (Map.TryGetValue(hostPort, out var full)) return full;
            int colon = hostPort.LastIndexOf(':');
            string host = colon < 0 ? hostPort : hostPort.Substring(0, colon);
            return Map.TryGetValue(host, out var h) ? h + hostPort.Substring(host.Length) : hostPort;
        }
    }

    /// <summary>A GET request to the address, answered in the background; isDone turns true when it ends.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task m_task;
        public string text { get; private set; } = "";
        public string error { get; private set; }
        public bool isDone => m_task.IsCompleted;
        public override bool keepWaiting => !isDone;
        /// <summary>Requests not answered yet, for a host that waits for the network to settle.</summary>
        public static int Pending;

        public WWW(string url)
        {
            System.Threading.Interlocked.Increment(ref Pending);
            m_task = Task.Run(async () =>
            {
                try
                {
                    var uri = new UriBuilder(url);
                    var target = HostMap.Resolve(uri.Uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port);
                    int colon = target.LastIndexOf(':');
                    uri.Host = colon < 0 ? target : target.Substring(0, colon);
                    if (colon >= 0) uri.Port = int.Parse(target.Substring(colon + 1));
                    var resp = await s_http.GetAsync(uri.Uri);
                    text = await resp.Content.ReadAsStringAsync();
                    if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
                finally { System.Threading.Interlocked.Decrement(ref Pending); }
            });
        }
        /// <summary>
        /// Empty in this stub, so disposing neither stops the request nor frees it; in Unity,
        /// Dispose ends the request.
        /// </summary>
        public void Dispose() { }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public static class QualitySettings
    {
        public static int Level { get; private set; } = 2;
        public static void SetQualityLevel(int index) => Level = index;
    }

    public static class RenderSettings
    {
        public static Color ambientGroundColor = new Color(0.2f, 0.2f, 0.2f);
    }

    public enum DepthTextureMode { None, Depth, DepthNormals }

    public class Camera : Behaviour
    {
        public DepthTextureMode depthTextureMode;
        public float fieldOfView = 60f;
        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main => Host.AllActive(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
        float Focal => Screen.height / 2f / (float)Math.Tan(fieldOfView * Math.PI / 360);
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            if (Math.Abs(l.z) < 1e-5f) return new Vector3(Screen.width / 2f, Screen.height / 2f, l.z);
            return new Vector3(Screen.width / 2f + l.x / l.z * Focal, Screen.height / 2f + l.y / l.z * Focal, l.z);
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            var d = new Vector3((s.x - Screen.width / 2f) / Focal, (s.y - Screen.height / 2f) / Focal, 1);
            return new Ray(transform.position, transform.rotation * d);
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        public Material() { }
        /// <summary>
        /// Copies only colours, not texture offsets, unlike Unity, whose copy takes every property
        /// of the source material.
        /// </summary>
        public Material(Material m) { foreach (var kv in m.m_colors) m_colors[kv.Key] = kv.Value; }
        public void SetColor(string n, Color c) => m_colors[n] = c;
        public Vector2 GetTextureOffset(string n) => m_offsets.TryGetValue(n, out var v) ? v : Vector2.zero;
        public void SetTextureOffset(string n, Vector2 v) => m_offsets[n] = v;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] m_materials = { new Material() };
        /// <summary>No picture is drawn: a renderer counts as seen while it is enabled and its object is active.</summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material material { get => m_materials[0]; set => m_materials[0] = value; }
        public Material[] materials { get => m_materials; set => m_materials = value; }
        internal override void CopyFieldsFrom(Component src, Dictionary<Object, Object> map)
        {
            enabled = ((Renderer)src).enabled;
            m_materials = ((Renderer)src).m_materials.Select(m => new Material(m)).ToArray();
        }
    }
    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component { }
    public class AudioClip : Object { }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop in this stub; in Unity it turns false once a non-looping
        /// clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        readonly HashSet<string> m_triggers = new HashSet<string>();
        readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();
        public void SetTrigger(string n) => m_triggers.Add(n);
        public void ResetTrigger(string n) => m_triggers.Remove(n);
        public void SetInteger(string n, int v) => m_ints[n] = v;
    }

    public class Canvas : Behaviour { }
    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class Texture : Object { public int width, height; }
    public enum TextureFormat { RGB24, RGBA32 }
    public class Texture2D : Texture
    {
        public Texture2D(int w, int h, TextureFormat f, bool mip) { width = w; height = h; }
        /// <summary>
        /// Empty in this stub, so no pixels are read; Unity copies them from the screen into the
        /// texture.
        /// </summary>
        public void ReadPixels(Rect r, int x, int y) { }
        public void Apply() { }
    }
    /// <summary>Art is a blank placeholder: a sprite is only its name.</summary>
    public class Sprite : Object
    {
        public static Sprite Create(string name) => new Sprite { name = name };
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Host.ActiveScene };
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>The game-services platform; none is signed in here.</summary>
    public interface ISocialPlatform { }
}
