// Stand-in for the Unity engine: objects, game objects, components and transforms, with Unity's null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = string.Empty;
        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Gives the bare name, whereas Unity's ToString adds the type in parentheses after it.
        /// </summary>
        public override string ToString() => name;

        /// <summary>Done at the end of the frame, as Unity does.</summary>
        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = Engine.Clone(src, parent);
            if (original is GameObject) return copy as T;
            return copy.GetComponent(original.GetType()) as T;
        }

        public static Object FindObjectOfType(Type type) => Engine.ActiveComponents(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.ActiveComponents(typeof(T)).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool keepOnLoad;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            if (!Engine.building && activeInHierarchy) Engine.Wake(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.Descendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components).OfType<T>().ToArray();

        /// <summary>An active object by name, or by path of names from a root ("a/b").</summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy
            && (name.Contains('/') ? g.transform.Path().EndsWith(name.TrimStart('/')) : g.name == name));

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public bool CompareTag(string t) => gameObject.tag == t;
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null && !(c is Object o && !o)) return c;
            }
            return default;
        }

        /// <summary>Called on the copy that Instantiate makes, to give it its own mutable state.</summary>
        internal virtual void OnCloned() { }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                {
                    if (value) Engine.CallEnable(mb); else Engine.CallDisable(mb);
                }
            }
        }
        public bool isActiveAndEnabled => enabledField && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableCalled, started;
        internal readonly Dictionary<string, Action> messages = new Dictionary<string, Action>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(co);
            Engine.Step(co);
            return co;
        }
        public void StopCoroutine(Coroutine co) { if (co != null) co.done = true; }

        /// <summary>Calls the method by name after time seconds of game time.</summary>
        public void Invoke(string methodName, float time) =>
            Engine.invokes.Add(new Engine.Pending { owner = this, method = methodName, due = Time.time + time });

        internal Action Message(string method)
        {
            if (!messages.TryGetValue(method, out Action a))
            {
                MethodInfo mi = Engine.FindMethod(GetType(), method, Type.EmptyTypes);
                if (mi == null) a = null;
                else if (mi.ReturnType == typeof(IEnumerator)) a = () => StartCoroutine((IEnumerator)mi.Invoke(this, null));
                else a = (Action)Delegate.CreateDelegate(typeof(Action), this, mi);
                messages[method] = a;
            }
            return a;
        }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionField;
        Quaternion localRotationField = Quaternion.identity;
        Vector3 localScaleField = Vector3.one;

        public Transform parent { get => parentField; set => SetParent(value, true); }
        public Transform root => parentField == null ? this : parentField.root;

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentField) return;
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            parentField?.children.Remove(this);
            parentField = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScaleField = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != gameObject.activeInHierarchy) Engine.ActivationChanged(gameObject, !wasActive);
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place, whereas Unity also orders root objects within their
            // scene.
            if (parentField == null) return;
            parentField.children.Remove(this);
            parentField.children.Insert(Math.Min(Math.Max(index, 0), parentField.children.Count), this);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        internal IEnumerable<Transform> Descendants()
        {
            yield return this;
            foreach (Transform c in children.ToArray())
                foreach (Transform d in c.Descendants()) yield return d;
        }
        internal string Path() => parentField == null ? name : parentField.Path() + "/" + name;

        internal Matrix LocalToWorld => parentField == null
            ? Matrix.TRS(localPositionField, localRotationField, localScaleField)
            : parentField.LocalToWorld * Matrix.TRS(localPositionField, localRotationField, localScaleField);

        public Vector3 localPosition { get => localPositionField; set => localPositionField = value; }
        public Vector3 position
        {
            get => parentField == null ? localPositionField : parentField.LocalToWorld.MultiplyPoint(localPositionField);
            set => localPositionField = parentField == null ? value : parentField.LocalToWorld.Inverse().MultiplyPoint(value);
        }
        public Quaternion localRotation { get => localRotationField; set => localRotationField = value; }
        public Quaternion rotation
        {
            get => parentField == null ? localRotationField : parentField.rotation * localRotationField;
            set => localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotationField.eulerAngles; set => localRotationField = Quaternion.Euler(value); }
        public Vector3 localScale { get => localScaleField; set => localScaleField = value; }
        public Vector3 lossyScale => parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField);
        public Vector3 right => rotation * Vector3.right;
        public Vector3 TransformPoint(Vector3 p) => LocalToWorld.MultiplyPoint(p);

        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.World ? translation : rotation * translation;
    }

    /// <summary>Every object here carries one, so UI code that asks for a RectTransform finds it.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingOn;
        internal float resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
