// Stand-in for the Unity engine: the host side. It runs a frame in the order of Unity's player loop
// (Start, FixedUpdate and the physics step, Update, coroutines, OnGUI, end of frame), sends script
// messages, and lets the program that plays Unity's part build, reset and read the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float time)> pendingDestroys = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        internal static string levelToLoad;

        /// <summary>The scenes the host can build, by name, for Application.LoadLevel.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        /// <summary>Every line logged through Debug since the last Reset.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>What the last frame's OnGUI drew.</summary>
        public static readonly List<string> Labels = new List<string>();
        public static readonly List<(Rect rect, Texture texture)> Textures = new List<(Rect, Texture)>();
        public static int Errors { get; internal set; }
        public static string LoadedLevel { get; private set; }

        /// <summary>Unloads everything at once, without OnDestroy, and sets time and input back.</summary>
        public static void Reset()
        {
            foreach (var g in objects) Mark(g);
            objects.Clear();
            pendingDestroys.Clear();
            coroutines.Clear();
            contacts.Clear();
            Log.Clear();
            Labels.Clear();
            Textures.Clear();
            levelToLoad = LoadedLevel = null;
            Errors = 0;
            Time.timeScale = 1;
            Time.time = Time.realtimeSinceStartup = 0;
            Time.frameCount = 0;
            Input.Hold();
            Input.EndFrame();
        }

        /// <summary>Makes the scene's root objects active together, then runs their Awake, as a scene load does.</summary>
        public static void Activate(params GameObject[] roots)
        {
            foreach (var r in roots) r.activeSelf = true;
            foreach (var r in roots) r.Awaken();
        }

        public static void Frame()
        {
            // Time advances by a fixed 1/60 s here, and FixedUpdate and the physics step run once
            // per frame. Unity measures the real time of each frame and runs FixedUpdate on its
            // own fixed timestep, zero or more times per frame.
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += Time.frame;

            var live = Behaviours();
            foreach (var b in live) StartIfNeeded(b);
            if (Time.timeScale > 0)
            {
                foreach (var b in live) if (Alive(b)) Call(b, "FixedUpdate");
                Physics();
            }
            foreach (var b in Behaviours())
            {
                StartIfNeeded(b);
                if (Alive(b)) Call(b, "Update");
            }
            foreach (var co in coroutines.ToList())
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (co.frame < Time.frameCount && Time.time >= co.resumeAt) Step(co);
                if (co.done) coroutines.Remove(co);
            }
            Labels.Clear();
            Textures.Clear();
            foreach (var b in Behaviours()) if (Alive(b)) Call(b, "OnGUI");
            EndOfFrame();
            Input.EndFrame();
        }

        /// <summary>The scene's objects that are alive and active, in creation order.</summary>
        internal static List<GameObject> Active()
        {
            return objects.Where(g => !g.destroyed && g.activeInHierarchy).ToList();
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Active().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        static bool Alive(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        static void StartIfNeeded(MonoBehaviour b)
        {
            if (b.started || !Alive(b)) return;
            b.started = true;
            Call(b, "Start");
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken && !b.destroyed)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        /// <summary>Calls a script's message (private ones too); an exception is logged and the frame goes on.</summary>
        internal static void Call(Component c, string name, params object[] args)
        {
            var key = (c.GetType(), name, args.Length);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = c.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                methods[key] = method;
            }
            if (method == null) return;
            try { method.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Step(Coroutine co)
        {
            co.frame = Time.frameCount;
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.done = true;
                return;
            }
            co.resumeAt = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        /// <summary>Moves each body by its velocity, then sends the enter messages of new overlaps.</summary>
        static void Physics()
        {
            var active = Active();
            // Bodies move by their velocity alone, with no gravity, drag or collision response,
            // unlike Unity's Rigidbody2D.
            foreach (var body in active.SelectMany(g => g.components.OfType<Rigidbody2D>()))
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);

            var colliders = active.SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    if (contacts.Contains((a, b))) continue;
                    // Trigger messages are sent here even when neither object has a Rigidbody2D,
                    // while Unity needs one on at least one of the pair.
                    if (a.isTrigger || b.isTrigger)
                    {
                        Send(a.gameObject, "OnTriggerEnter2D", b);
                        Send(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    else if (a.rigidbody2D != null || b.rigidbody2D != null)
                    {
                        Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject, collider = b });
                        Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject, collider = a });
                    }
                }
            // Only enter messages exist here. A pair that stops overlapping just drops out of the
            // set, with none of the Stay or Exit messages Unity sends.
            contacts = now;
        }

        static void Send(GameObject target, string message, object argument)
        {
            foreach (var b in target.components.OfType<MonoBehaviour>().ToList()) Call(b, message, argument);
        }

        static void EndOfFrame()
        {
            var due = pendingDestroys.Where(p => p.time <= Time.time).ToList();
            pendingDestroys.RemoveAll(p => p.time <= Time.time);
            foreach (var p in due) DestroyNow(p.obj);

            if (levelToLoad != null)
            {
                LoadedLevel = levelToLoad;
                levelToLoad = null;
                foreach (var g in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(g);
                Debug.Log("SCENE - Loaded " + LoadedLevel);
                if (Scenes.TryGetValue(LoadedLevel, out var build)) build();
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = go.Tree().ToList();
                foreach (var b in tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.awoken).ToList())
                    Call(b, "OnDestroy");
                go.transform.SetParentLocal(null);
                foreach (var g in tree)
                {
                    Mark(g);
                    objects.Remove(g);
                }
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        static void Mark(GameObject g)
        {
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
        }
    }
}
