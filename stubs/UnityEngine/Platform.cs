// Stand-in for Unity's platform services: Screen, Input, Time, Application, Debug, PlayerPrefs
// (kept in a file), SystemInfo, WWW (HTTP in the background) and the Android Java bridge, which does
// nothing here. The host sets screen size, mouse and touches.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        /// <summary>
        /// The fullscreen argument is ignored and the new size holds at once in this stub, whereas
        /// Unity also switches the fullscreen mode.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static bool down, wasDown;
        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        internal static bool releasedThisFrame => wasDown && !down;

        /// <summary>Only the left button is simulated. Positions are in screen space, origin bottom-left.</summary>
        public static bool GetMouseButton(int button) => button == 0 && down;

        public static void SetMouse(Vector2 position, bool buttonDown)
        {
            mousePosition = position;
            down = buttonDown;
        }

        internal static void EndFrame() { wasDown = down; }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Always 1/60 s in this stub, unlike Unity, where it is the time the last frame actually
        /// took.
        /// </summary>
        public static float deltaTime => PlayerLoop.Step;
        internal static float frameTime;
        internal static readonly System.Diagnostics.Stopwatch sinceFrameStart = new System.Diagnostics.Stopwatch();
        /// <summary>The frame's simulated time plus the real time since the frame began, so it moves within a frame.</summary>
        public static float realtimeSinceStartup => frameTime + (float)sinceFrameStart.Elapsed.TotalSeconds;
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, LinuxPlayer, IPhonePlayer, Android }

    public static class Application
    {
        /// <summary>
        /// Fixed to LinuxPlayer in this stub whatever machine runs it; Unity reports the platform
        /// the player really runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Nothing in this stub reads it, so frames are not paced by it, whereas Unity tries to
        /// hold the player to this rate.
        /// </summary>
        public static int targetFrameRate;
        /// <summary>
        /// Only printed in this stub; Unity hands the URL to the system, which opens it in the
        /// browser or its handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class SystemInfo
    {
        public static string deviceModel => Environment.MachineName;
    }

    /// <summary>
    /// Kept in memory, loaded from a file at first use and written by Save. The file is named by
    /// the PLAYERPREFS_FILE environment variable, or PlayerPrefs.txt in the working folder.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string FilePath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt";
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        var key = Uri.UnescapeDataString(p[1]);
                        var v = Uri.UnescapeDataString(p[2]);
                        values[key] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
                            : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : v;
                    }
                return values;
            }
        }

        public static void Save()
        {
            var text = new StringBuilder();
            foreach (var kv in Values)
            {
                var type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                var v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                text.Append(type + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(v) + "\n");
            }
            File.WriteAllText(FilePath, text.ToString());
        }

        /// <summary>Forgets the values in memory, so the next use reads FilePath again.</summary>
        public static void Reload() { values = null; }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    }

    /// <summary>Fetches its url over HTTP in the background; error is null on success.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task request;
        byte[] data;
        string failure;

        public WWW(string url)
        {
            this.url = url;
            request = Task.Run(async () =>
            {
                try
                {
                    var response = await client.GetAsync(url);
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { failure = e.Message; }
            });
        }

        public string url { get; }
        public bool isDone => request.IsCompleted;
        public string error => isDone ? failure : null;
        public byte[] bytes => isDone ? data : null;
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(1, 1);
                return bytes != null && t.LoadImage(bytes) ? t : null;
            }
        }

        public void Dispose() => data = null;
    }

    /// <summary>The Java bridge exists only on Android; here it holds nothing and calls nothing.</summary>
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string method, params object[] args) { }
        public T Call<T>(string method, params object[] args) => default;
        public T GetStatic<T>(string field) => default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
