// Stand-in for the Unity engine: the player loop, the lifecycle messages, coroutines, Invoke and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static partial class StubStatics
    {
        static partial void ClearServices();
        internal static void Clear() => ClearServices();
    }

    internal static class Engine
    {
        internal class Pending { public MonoBehaviour owner; public string method; public float due; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static bool building;
        internal static string sceneToLoad;

        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, Type[] args)
        {
            if (methodCache.TryGetValue((type, name + args.Length), out MethodInfo mi)) return mi;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && mi == null; t = t.BaseType)
                mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
            return methodCache[(type, name + args.Length)] = mi;
        }

        internal static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
        }

        internal static void Send(MonoBehaviour mb, string message)
        {
            Action a = mb.Message(message);
            if (a != null) Safe(a);
        }

        internal static void Send(MonoBehaviour mb, string message, object arg)
        {
            MethodInfo mi = FindMethod(mb.GetType(), message, new[] { arg.GetType() });   // the binder takes a Collider2D parameter for any collider
            if (mi != null) Safe(() => mi.Invoke(mb, new[] { arg }));
        }

        internal static IEnumerable<Component> ActiveComponents(Type type) =>
            objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components)
                .Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToList();

        // ---------------- lifecycle ----------------

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.enableCalled && mb.gameObject.activeInHierarchy) CallEnable(mb);
        }

        internal static void CallEnable(MonoBehaviour mb)
        {
            mb.enableCalled = true;
            Send(mb, "OnEnable");
        }

        internal static void CallDisable(MonoBehaviour mb)
        {
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            Send(mb, "OnDisable");
        }

        static IEnumerable<GameObject> Affected(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform.children.ToArray())
                if (c.gameObject.activeSelf)
                    foreach (GameObject g in Affected(c.gameObject)) yield return g;
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (building) return;
            foreach (GameObject g in Affected(go).ToList())
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is Rigidbody2D body && !nowActive) body.velocity = body.force = Vector2.zero;   // an inactive body leaves the physics world
                    if (!(c is MonoBehaviour mb)) continue;
                    if (nowActive)
                    {
                        if (g.activeInHierarchy) Wake(mb);
                    }
                    else
                    {
                        foreach (Coroutine co in coroutines) if (co.owner == mb) co.done = true;
                        CallDisable(mb);
                    }
                }
            }
        }

        /// <summary>Awake and OnEnable for every object that a scene build left active.</summary>
        static void WakeScene(List<GameObject> built)
        {
            foreach (GameObject g in built)
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray()) Wake(c);
        }

        /// <summary>
        /// Destroying sends OnDisable but never OnDestroy, unlike Unity, which also sends OnDestroy
        /// to each destroyed behaviour that had been awoken.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform t in go.transform.Descendants().Reverse().ToList())
                {
                    foreach (Component c in t.gameObject.components)
                    {
                        if (c is MonoBehaviour mb) { CallDisable(mb); behaviours.Remove(mb); }
                        c.destroyed = true;
                    }
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb) { CallDisable(mb); behaviours.Remove(mb); }
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
            coroutines.RemoveAll(co => co.owner.destroyed);
            invokes.RemoveAll(p => p.owner.destroyed);
        }

        // ---------------- Instantiate ----------------

        internal static GameObject Clone(GameObject src, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            bool wasBuilding = building;
            building = true;
            GameObject copy = CloneTree(src, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is MonoBehaviour from) CopyFields(from, (MonoBehaviour)pair.Value, map);
                else if (pair.Key is Component && !(pair.Key is Transform)) ((Component)pair.Value).OnCloned();
            }
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.transform.localPosition = src.transform.localPosition;
            building = wasBuilding;
            if (!building && copy.activeInHierarchy) WakeScene(copy.transform.Descendants().Select(t => t.gameObject).ToList());
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name, unlike Unity's Instantiate, which adds "(Clone)"
            // to the name of the root copy.
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeSelfField = src.activeSelfField };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component copy = c is MonoBehaviour ? (Component)Activator.CreateInstance(c.GetType()) : (Component)c.MemberwiseCloneComponent();
                copy.gameObject = go;
                if (copy is Behaviour b && c is Behaviour cb) b.enabled = cb.enabled;
                go.components.Add(copy);
                if (copy is MonoBehaviour mb) behaviours.Add(mb);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
                cc.transform.localPosition = child.localPosition;
            }
            return go;
        }

        /// <summary>The fields Unity serializes: public ones and [SerializeField] ones, references into the copied tree remapped.</summary>
        static void CopyFields(MonoBehaviour from, MonoBehaviour to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        /// <summary>
        /// Only Object references, arrays and generic lists are remapped or copied. Any other
        /// reference value, such as a serializable class instance or a Dictionary, ends up shared
        /// by source and copy. Unity instead deep-copies serializable classes and leaves fields of
        /// types it cannot serialize at their initial values.
        /// </summary>
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        // ---------------- coroutines ----------------

        /// <summary>Runs the coroutine up to its next yield and notes what it waits for.</summary>
        internal static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { co.done = true; return; }
            object y = co.routine.Current;
            co.waitingOn = y;
            if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
            else if (y is IEnumerator nested) co.waitingOn = co.owner.StartCoroutine(nested);
        }

        static bool Ready(Coroutine co, bool fixedPhase)
        {
            object y = co.waitingOn;
            if (y is WaitForFixedUpdate) return fixedPhase;
            if (fixedPhase) return false;
            switch (y)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= co.resumeAt - 1e-5f;
                case WaitUntil u: return u.predicate();
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void RunCoroutines(bool fixedPhase)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) continue;
                bool ready;
                try { ready = Ready(co, fixedPhase); }
                catch (Exception e) { Debug.LogException(e); co.done = true; continue; }
                if (ready) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---------------- frame ----------------

        static IEnumerable<MonoBehaviour> Live() =>
            behaviours.ToList().Where(b => !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy);

        static bool Doomed(MonoBehaviour mb)
        {
            for (Transform t = mb.transform; t != null; t = t.parent)
                if (destroyQueue.Contains(t.gameObject)) return true;
            return destroyQueue.Contains(mb);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Live().Where(b => !b.started).ToList())
            {
                if (Doomed(mb)) continue;   // destroyed before its first frame: no Start
                mb.started = true;
                Send(mb, "Start");
            }
        }

        static void Phase(string message)
        {
            foreach (MonoBehaviour mb in Live())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, message);
        }

        internal static void Frame()
        {
            float dt = 1f / EngineHost.FrameRate;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            RunStarts();
            // FixedUpdate and the physics step run exactly once per frame with the frame's
            // deltaTime, unlike Unity, which runs them zero or more times per frame on a fixed
            // timestep.
            Phase("FixedUpdate");
            Physics2D.Step(Time.deltaTime);
            RunCoroutines(true);
            RunStarts();
            Phase("Update");
            RunCoroutines(false);
            foreach (Pending p in invokes.Where(p => p.due <= Time.time + 1e-5f).ToList())
            {
                invokes.Remove(p);
                if (p.owner.destroyed) continue;
                MethodInfo mi = FindMethod(p.owner.GetType(), p.method, Type.EmptyTypes);
                if (mi != null) Safe(() => mi.Invoke(p.owner, null));
            }
            DG.Tweening.DOTween.Update(Time.deltaTime);
            Phase("LateUpdate");
            // OnGUI is sent once per frame, whereas Unity calls it once per GUI event, often
            // several times a frame.
            Phase("OnGUI");
            Input.EndFrame();
            GUI.EndFrame();
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;
            EngineHost.elapsed += dt;
            foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            foreach (AsyncOperation op in loads.ToList())
            {
                // A load advances by 0.05 each frame whatever the scene, so it needs about 18
                // frames to reach 0.9 before activation can finish it.
                op.progress = Math.Min(0.9f, op.progress + 0.05f);
                if (op.allowSceneActivation && op.progress >= 0.9f) { loads.Remove(op); sceneToLoad = op.scene; op.progress = 1; op.isDone = true; }
            }
            if (sceneToLoad != null) LoadNow();
        }

        static void LoadNow()
        {
            string name = sceneToLoad;
            sceneToLoad = null;
            loads.Clear();
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(g);
            // The old scene's root objects are already destroyed when the name is not registered,
            // unlike Unity, which keeps the current scene when a load fails.
            if (!scenes.TryGetValue(name, out Action build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
            int before = objects.Count;
            building = true;
            try { build(); }
            finally { building = false; }
            SceneManager.active = name;
            WakeScene(objects.Skip(before).ToList());
        }

        internal static void Reset()
        {
            foreach (GameObject g in objects.ToList()) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); loads.Clear();
            sceneToLoad = null; building = false;
            Time.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            Physics2D.Reset();
            Input.EndFrame();
            GUI.EndFrame();
            DG.Tweening.DOTween.Clear();
            StubStatics.Clear();
        }
    }

    internal static class CloneExtensions
    {
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        internal static object MemberwiseCloneComponent(this Component c) => memberwise.Invoke(c, null);
    }

    /// <summary>What the engine's host (the start, or a test) drives: scenes, frames, the clock and the device.</summary>
    public static class EngineHost
    {
        internal static double elapsed;
        static DateTime launchedAt = DateTime.Now;

        /// <summary>The machine's clock as the host sees it: real time at launch, then game time, including time in the background.</summary>
        public static DateTime Now => launchedAt + TimeSpan.FromSeconds(elapsed) + ClockShift;
        public static TimeSpan ClockShift { get; set; }
        public static string DataPath { get; set; } = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "save");
        public static float BatteryLevel { get; set; } = 1f;
        public static bool Paused { get; private set; }
        public static bool HasQuit { get; internal set; }
        public static Action<string> Log { get; set; } = Console.WriteLine;
        /// <summary>Every exception that the game's code threw and the engine logged, as Unity's console shows them.</summary>
        public static readonly List<string> Errors = new List<string>();
        public static int FrameRate => Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
        public static string ActiveScene => SceneManager.active;
        public static IEnumerable<GameObject> Objects => Engine.objects.Where(g => !g.destroyed);
        public static IEnumerable<MonoBehaviour> Behaviours => Engine.behaviours.Where(b => !b.destroyed);

        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
        public static void SetLayerName(int layer, string name) => Physics2D.layerNames[layer] = name;

        /// <summary>A fresh start of the app: everything of the last run gone, then the first scene loaded.</summary>
        public static void Launch(string firstScene, int seed = 0)
        {
            Engine.Reset();
            Errors.Clear();
            elapsed = 0;
            launchedAt = DateTime.Now;
            Paused = false;
            HasQuit = false;
            Random.InitState(seed);
            Engine.sceneToLoad = firstScene;
            Engine.Frame();
        }

        public static void Frame() { if (!Paused && !HasQuit) Engine.Frame(); }

        /// <summary>Lets seconds of time pass: frames run unless the app is in the background.</summary>
        public static void Run(float seconds)
        {
            if (Paused) { elapsed += seconds; return; }
            int frames = (int)Math.Round(seconds * FrameRate);
            for (int i = 0; i < frames && !HasQuit; i++) Engine.Frame();
        }

        public static void Pause(bool pause)
        {
            if (Paused == pause) return;
            Paused = pause;
            // Only OnApplicationPause is sent, unlike Unity, which also sends OnApplicationFocus
            // when the app goes to or comes back from the background.
            foreach (MonoBehaviour mb in Engine.behaviours.ToList())
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) Engine.Send(mb, "OnApplicationPause", pause);
        }

        public static void Quit()
        {
            if (HasQuit) return;
            foreach (MonoBehaviour mb in Engine.behaviours.ToList())
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) Engine.Send(mb, "OnApplicationQuit");
            // Quitting only sends OnApplicationQuit and stops frames; no behaviour then gets
            // OnDisable or OnDestroy as in Unity.
            HasQuit = true;
        }

        public static void KeyUp(KeyCode key) => Input.keysUp.Add(key);
        public static void ClickGui(string label) => GUI.clicks.Add(label);
    }
}
