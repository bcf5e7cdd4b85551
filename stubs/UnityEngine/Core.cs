// Stand-in for the Unity engine's object model and player loop (UnityEngine.Object, GameObject,
// Component, MonoBehaviour, Transform, Camera). Only the members the game calls, plus PlayerLoop,
// which plays the part of Unity's player: Start, Update and OnGUI each frame, on a simulated clock
// (realtimeSinceStartup also moves by the real time passed within a frame).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static void Destroy(Object o)
        {
            if (o == null) return;
            o.destroyed = true;
            if (o is GameObject go) PlayerLoop.objects.Remove(go);
            if (o is Component c && c.gameObject != null) c.gameObject.components.Remove(c);
        }

        public static void DontDestroyOnLoad(Object o) { }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this, name = name };
            PlayerLoop.objects.Add(this);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (c is MonoBehaviour b) PlayerLoop.behaviours.Add(b);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(string className) => AddComponent(FindType(className));

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        public Component GetComponent(string className) => components.FirstOrDefault(c => c.GetType().Name == className);

        // The sources add only engine components by name.
        static Type FindType(string className) => typeof(Component).Assembly.GetTypes().First(t => t.Name == className);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Renderer renderer => gameObject.GetComponent<Renderer>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout = true;
    }

    public class ExecuteInEditModeAttribute : Attribute { }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
    }

    public class Camera : Behaviour
    {
        public float fov = 60f;
        public float near = 0.3f;

        /// <summary>The first camera of a live object, as Unity's camera tagged MainCamera.</summary>
        public static Camera main => PlayerLoop.objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    /// <summary>
    /// Unity's player: every frame each MonoBehaviour of a live object gets Start once, then Update,
    /// then OnGUI, in the order the components were added. A component added during a frame starts on
    /// the next one. Time moves by a fixed step of 1/60 s a frame; realtimeSinceStartup adds the real
    /// time passed since the frame began, so timings within a frame measure real durations.
    /// </summary>
    public static class PlayerLoop
    {
        public const float Step = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        public static void RunFrame()
        {
            Time.frameCount++;
            Time.frameTime = Time.frameCount * Step;
            Time.sinceFrameStart.Restart();
            GUI.calls.Clear();
            var frame = behaviours.Where(Alive).ToList();
            foreach (var b in frame)
                if (Alive(b) && started.Add(b)) Invoke(b, "Start");
            foreach (var b in frame)
                if (Alive(b)) Invoke(b, "Update");
            foreach (var b in frame)
                if (Alive(b)) Invoke(b, "OnGUI");
            Input.EndFrame();
        }

        /// <summary>Sends a message such as OnApplicationFocus(bool) to every live behaviour.</summary>
        public static void SendMessage(string method, object arg)
        {
            foreach (var b in behaviours.Where(Alive).ToList()) Invoke(b, method, arg);
        }

        public static void Quit() => PlayerPrefs.Save();

        /// <summary>Empties the scene and the clock, for a new run in the same process.</summary>
        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            started.Clear();
            Time.frameCount = 0;
            Time.frameTime = 0;
            Time.sinceFrameStart.Reset();
            Input.SetMouse(Vector2.zero, false);
            Input.EndFrame();
            Screen.SetResolution(1024, 768, false);
        }

        static bool Alive(MonoBehaviour b) => !b.destroyed && b.gameObject;

        static void Invoke(MonoBehaviour b, string method, params object[] args)
        {
            var types = args.Select(a => a.GetType()).ToArray();
            for (var t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(method, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null);
                if (m == null) continue;
                try { m.Invoke(b, args); }
                catch (TargetInvocationException e) { Console.WriteLine("Exception: " + e.InnerException); }
                return;
            }
        }

        /// <summary>
        /// Prints what the screen shows in this frame: each UI mesh's texture with each quad's screen
        /// rectangle and alpha, each GUIText, and each GUI call made in this frame.
        /// </summary>
        public static void Show()
        {
            Console.WriteLine("== show at " + Time.frameTime.ToString("0.00") + " s, screen " + Screen.width + "x" + Screen.height);
            foreach (var o in objects)
            {
                var filter = o.GetComponent<MeshFilter>();
                var r = o.GetComponent<MeshRenderer>();
                if (filter != null && r != null && r.material != null)
                {
                    var v = filter.mesh.vertices;
                    Console.WriteLine("mesh " + o.name + " texture " + r.material.mainTexture?.name);
                    for (int i = 0; i + 3 < v.Length; i += 4)
                    {
                        Vector2 a = ToScreen(v[i]), d = ToScreen(v[i + 3]);
                        Console.WriteLine("  quad " + new Rect(a.x, a.y, d.x - a.x, d.y - a.y) + " alpha " + filter.mesh.colors[i].a.ToString("0.00"));
                    }
                }
                var text = o.GetComponent<GUIText>();
                if (text != null)
                    Console.WriteLine("text \"" + text.text + "\" at " + text.pixelOffset + " " + text.anchor + " alpha " + text.material.color.a.ToString("0.00"));
            }
            foreach (var call in GUI.calls) Console.WriteLine("gui " + call);
        }

        // Undoes the UI system's mapping: -0.5..0.5 across the view, pushed out by (near+z)/near.
        static Vector2 ToScreen(Vector3 v)
        {
            float near = Camera.main != null ? Camera.main.near : 0.3f;
            float f = v.z == 0 ? 1 : (near + v.z) / near;
            return new Vector2((v.x / f + 0.5f) * Screen.width, (0.5f - v.y / f) * Screen.height);
        }
    }
}
