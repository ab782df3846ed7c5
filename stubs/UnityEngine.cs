// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): not the
// engine, only the members that the scripts, the LeanTween stand-in and the example call, with a
// frame loop, 2D circle colliders and scene loading. Engine is the host's side of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float frameTime = 1 / 64f;
        public static readonly List<GameObject> scene = new List<GameObject>();
        public static string key;
        public static bool click, fire2;
        internal static string pending;
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<Repeat> invokes = new List<Repeat>();
        static readonly HashSet<(MonoBehaviour, Collider2D)> touching = new HashSet<(MonoBehaviour, Collider2D)>();

        internal sealed class Repeat
        {
            public MonoBehaviour b;
            public string method;
            public float rate, next;
        }

        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        // Takes an object and its children out of the scene, as a prefab that only Instantiate copies.
        public static GameObject Prefab(GameObject go)
        {
            Drop(go);
            return go;
        }

        // Calls a script's method; an exception it throws is logged and the frame goes on.
        public static void Invoke(object target, MethodInfo method, params object[] args)
        {
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }

        // Forgets every object, kept ones too, and every pending call: the state a fresh run has.
        public static void Reset()
        {
            foreach (var g in scene) g.inScene = false;
            scene.Clear();
            invokes.Clear();
            touching.Clear();
            pending = key = null;
            click = fire2 = false;
        }

        public static void Frame()
        {
            // Every frame lasts exactly 1/64 second here, unlike Unity, where deltaTime is the
            // measured length of the last frame.
            Time.deltaTime = frameTime;
            Time.time += frameTime;
            var live = Live();
            foreach (var b in live)
            {
                if (!b.started && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    b.Send("Start");
                }
            }
            foreach (var b in live) if (b.gameObject.activeInHierarchy) b.Send("Update");
            invokes.RemoveAll(r => !r.b.gameObject.inScene);
            foreach (var r in invokes.ToList())
            {
                if (Time.time >= r.next)
                {
                    r.next += r.rate;
                    r.b.Send(r.method);
                }
            }
            LeanTween.Update();
            Triggers();
            key = null;
            click = false;
            if (pending != null) Load();
        }

        static List<MonoBehaviour> Live() =>
            scene.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();

        internal static IEnumerable<Collider2D> Colliders() =>
            scene.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>());

        /// <summary>
        /// Unlike Unity, no Rigidbody2D is needed and only OnTriggerEnter2D is sent, once per
        /// contact, to behaviours with their own collider that meet another object's trigger; Unity
        /// sends enter, stay and exit to both objects.
        /// </summary>
        static void Triggers()
        {
            foreach (var b in Live().Where(b => b.Method("OnTriggerEnter2D") != null))
            {
                var own = b.GetComponent<Collider2D>();
                if (own == null) continue;
                foreach (var t in Colliders().Where(c => c.isTrigger && c.gameObject != b.gameObject).ToList())
                {
                    if (!Physics2D.Touches(t, own.transform.position, own.radius)) touching.Remove((b, t));
                    else if (touching.Add((b, t))) b.Send("OnTriggerEnter2D", t);
                }
            }
        }

        static void Load()
        {
            foreach (var g in scene) g.gone = !(g.inScene = Root(g).gameObject.kept);
            scene.RemoveAll(g => !g.inScene);
            SceneManager.active = new Scene { name = pending };
            var build = builders[pending];
            pending = null;
            build();
            Awake(scene);
        }

        internal static Transform Root(GameObject g)
        {
            var t = g.transform;
            while (t.parent != null) t = t.parent;
            return t;
        }

        /// <summary>
        /// Awake is sent here to components on inactive objects too, whereas Unity waits until the
        /// object is first active.
        /// </summary>
        internal static void Awake(IEnumerable<GameObject> objects)
        {
            foreach (var b in objects.SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList())
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    b.Send("Awake");
                }
            }
        }

        internal static void Drop(GameObject go)
        {
            foreach (var g in go.Tree()) g.inScene = false;
            scene.RemoveAll(g => !g.inScene);
        }
    }

    public class Object
    {
        public virtual string name { get; set; }
        public override string ToString() => name;
        internal virtual bool Gone => false;

        // As in the engine, an object that is destroyed, or unloaded with its scene, equals null.
        public static bool operator ==(Object a, Object b) => a is null || a.Gone ? b is null || b.Gone : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = original.Clone();
            clone.name += "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.Awake(clone.Tree());
            return clone;
        }

        /// <summary>
        /// Destruction is immediate here: the object leaves the scene and equals null at once,
        /// whereas Unity delays destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            foreach (var g in obj.Tree()) g.gone = true;
            Engine.Drop(obj);
            obj.transform.SetParent(null);
        }

        public static T FindObjectOfType<T>() where T : Component =>
            Engine.scene.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

        /// <summary>
        /// The target's root and its whole tree are kept here even when target is a child; Unity
        /// keeps only root objects.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) =>
            Engine.Root(target as GameObject ?? ((Component)target).gameObject).gameObject.kept = true;
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        internal bool inScene = true, kept, gone;
        internal override bool Gone => gone;
        bool active = true;
        public int layer;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public bool activeSelf => active;
        internal bool activeInHierarchy => active && inScene && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity sends Awake as soon as AddComponent adds a script; here Awake waits for a
            // scene load or Instantiate.
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() where T : class => components.OfType<T>().ToArray();

        /// <summary>
        /// Inactive children are searched too, where Unity's GetComponentInChildren without
        /// arguments only returns components on active objects.
        /// </summary>
        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        // Copies the object, its components with their field values, and its children.
        internal GameObject Clone()
        {
            var copy = new GameObject(name) { layer = layer, active = active };
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (var c in components.Skip(1))
            {
                // MemberwiseClone copies references as they are, so a copy's fields that point
                // into the original tree still point at the original; Unity's Instantiate
                // redirects them to the matching copies.
                var cc = c.Copy();
                cc.gameObject = copy;
                copy.components.Add(cc);
            }
            foreach (var child in transform.children)
            {
                var cc = child.gameObject.Clone().transform;
                cc.SetParent(copy.transform);
                cc.localPosition = child.localPosition;
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool Gone => gameObject.Gone;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;

        // World position: the parent's position plus localPosition.
        public Vector3 position
        {
            // Parent rotation and scale are not applied, unlike Unity, and rotation below is a
            // single value with no parent part.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform p)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            position = world;
        }

        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public Transform GetChild(int index) => children[index];
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Repeat { b = this, method = methodName, rate = repeatRate, next = Time.time + time });

        internal MethodInfo Method(string name) => GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        internal void Send(string method, params object[] args)
        {
            var m = Method(method);
            if (m != null) Engine.Invoke(this, m, args);
        }
    }

    public class Camera : Component
    {
        const float pixelsPerUnit = 50;
        /// <summary>
        /// Any camera on an active object, first in scene order, counts as main here; Unity takes
        /// the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        // Orthographic: the screen centre is the camera's position.
        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            transform.position + new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, 0) * (1 / pixelsPerUnit);

        public Ray ScreenPointToRay(Vector3 p) => new Ray { origin = ScreenToWorldPoint(p) };
    }

    public struct Ray
    {
        public Vector3 origin;
    }

    public class Collider2D : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics2D
    {
        internal static bool Touches(Collider2D c, Vector3 p, float radius)
        {
            var d = c.transform.position - p;
            return d.x * d.x + d.y * d.y <= (c.radius + radius) * (c.radius + radius);
        }

        public static Collider2D[] OverlapCircleAll(Vector3 point, float radius, LayerMask layerMask) =>
            Engine.Colliders().Where(c => (layerMask.value & 1 << c.gameObject.layer) != 0 && Touches(c, point, radius)).ToArray();

        // The collider under the ray that is nearest the camera (lowest z).
        public static RaycastHit2D GetRayIntersection(Ray ray) =>
            new RaycastHit2D { collider = Engine.Colliders().Where(c => Touches(c, ray.origin, 0)).OrderBy(c => c.transform.position.z).FirstOrDefault() };
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var d = target - current;
            float length = MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            return length <= maxDistanceDelta ? target : current + d * (maxDistanceDelta / length);
        }

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    // Only the turn about z, as a 2D game uses it, in degrees from 0 up to 360.
    public struct Quaternion
    {
        float z;
        public static Quaternion identity => default;
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { z = (z % 360 + 360) % 360 };
        public Vector3 eulerAngles => new Vector3(0, 0, z);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color magenta => new Color(1, 0, 1, 1);
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    // Blank named placeholders for art and sound.
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    // A device stand-in: Play records that the clip plays and says so.
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Debug.Log("Playing " + clip?.name);
        }
    }

    public class HideInInspector : Attribute { }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        public static int width = 800, height = 600;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool GetKeyDown(string name) => Engine.key == name;
        /// <summary>
        /// A name other than Fire2 gives false here, where Unity throws for a button not set up in
        /// the Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) => buttonName == "Fire2" && Engine.fire2;
        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.click;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        static string dataPath = Environment.GetEnvironmentVariable("GAME_DATA") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game");

        // A folder on this machine, created when missing; GAME_DATA or a test may point it elsewhere.
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(dataPath).FullName;
            // Unity's persistentDataPath is read-only; the tests use this setter to point it at a
            // temporary folder.
            set => dataPath = value;
        }

        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        internal static Scene active;
        public static void LoadScene(string sceneName) => Engine.pending = sceneName;
        public static Scene GetActiveScene() => active;
    }
}
