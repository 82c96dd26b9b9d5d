// Stand-in for the Unity engine's core and audio (not served here, not rebuilt): a plain object model that
// keeps the engine rules the plug-in relies on, and Engine.Frame, the engine's frame loop for the example
// and the tests. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }
        /// <summary>A destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
        internal Object Copy() => (Object)MemberwiseClone();

        /// <summary>Destroys a component, or a GameObject with its components and children.</summary>
        public static void Destroy(Object target)
        {
            // Destruction here happens at once and no OnDestroy is sent; Unity's Destroy waits
            // until the end of the current frame and calls OnDestroy.
            if (target == null || target is Transform) return;
            if (target is Component c)
            {
                if (c is MonoBehaviour m && m.isActiveAndEnabled) m.Send("OnDisable");
                c.gameObject.components.Remove(c); c.destroyed = true; return;
            }
            GameObject root = (GameObject)target;
            GameObject[] tree = root.Tree(true).ToArray();
            foreach (GameObject g in tree) foreach (MonoBehaviour m in g.GetComponents<MonoBehaviour>()) if (m.isActiveAndEnabled) m.Send("OnDisable");
            root.transform.parent?.children.Remove(root.transform);
            foreach (GameObject g in tree) { g.destroyed = true; GameObject.all.Remove(g); foreach (Component c2 in g.components) c2.destroyed = true; }
        }
        public static void DestroyImmediate(Object target) => Destroy(target);
        /// <summary>
        /// Empty in this stub, where no scene is ever loaded; Unity moves the object into its own
        /// DontDestroyOnLoad scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>Copies the original's GameObject, its components' field values and its children under parent.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            GameObject copy = source.Clone(parent);
            // The copies keep the original names, while Unity's Instantiate appends (Clone) to the
            // copied root's name.
            foreach (GameObject g in copy.Tree(true)) foreach (MonoBehaviour m in g.GetComponents<MonoBehaviour>()) m.Wake();
            return original is GameObject ? (T)(object)copy : (T)(object)copy.components[source.components.IndexOf((Component)(object)original)];
        }

        /// <summary>
        /// The sort argument is ignored and results always follow GameObject creation order; Unity
        /// sorts by instance ID when asked for InstanceID.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sort) where T : Object =>
            GameObject.all.Where(g => inactive == FindObjectsInactive.Include || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new();
        internal readonly List<Component> components = new();
        public GameObject(string name, params Type[] types)
        {
            this.name = name; all.Add(this);
            Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type type in types) if (type != typeof(RectTransform)) AddComponent(type);
        }
        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public SceneManagement.Scene scene => new(!destroyed);
        public void SetActive(bool value) => Activate(this, () => activeSelf = value);

        /// <summary>Runs a change, then OnEnable or OnDisable on the behaviours whose active state it changed.</summary>
        internal static void Activate(GameObject root, Action change)
        {
            var before = root.Tree(true).Select(g => (g, g.activeInHierarchy)).ToArray();
            change();
            foreach (var (g, was) in before)
                if (g.activeInHierarchy != was) foreach (MonoBehaviour m in g.GetComponents<MonoBehaviour>()) if (m.enabled) m.Send(was ? "OnDisable" : "OnEnable");
        }
        /// <summary>This object, then its children depth first; inactive ones only with includeInactive.</summary>
        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                if (includeInactive || child.gameObject.activeInHierarchy) foreach (GameObject g in child.gameObject.Tree(includeInactive)) yield return g;
        }
        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new(name) { activeSelf = activeSelf };
            copy.components.Clear();
            foreach (Component c in components) { Component clone = (Component)c.Copy(); clone.gameObject = copy; copy.components.Add(clone); }
            copy.transform.children = new(); copy.transform.parent = parent; parent?.children.Add(copy.transform);
            foreach (Transform child in transform.children) child.gameObject.Clone(copy.transform);
            return copy;
        }
        void Attach(Component c)
        {
            c.gameObject = this; components.Add(c);
            // Awake is sent even when the GameObject is inactive, and Activate never sends it
            // later; Unity holds Awake back until the object first becomes active.
            if (c is MonoBehaviour m) m.Wake();
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) { Component c = (Component)Activator.CreateInstance(type); Attach(c); return c; }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        /// <summary>This object is always searched; its parents only while active in the hierarchy, unless includeInactive.</summary>
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t == transform || includeInactive || t.gameObject.activeInHierarchy) { T found = t.gameObject.GetComponent<T>(); if (found != null) return found; }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set { if (on == value) return; on = value; if (this is MonoBehaviour m && gameObject.activeInHierarchy) m.Send(value ? "OnEnable" : "OnDisable"); }
        }
        public bool isActiveAndEnabled => on && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Awake, then OnEnable if active and enabled, as when the behaviour comes into the scene.</summary>
        internal void Wake() { Send("Awake"); if (isActiveAndEnabled) Send("OnEnable"); }
        /// <summary>Calls the named message method if the behaviour has one; an exception is written to the console.</summary>
        internal void Send(string message)
        {
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                try { method.Invoke(this, null); } catch (TargetInvocationException error) { Console.WriteLine(error.InnerException); }
                return;
            }
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new();
        public Transform parent { get; internal set; }
        public Vector3 localScale = Vector3.one, localEulerAngles;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetParent(Transform p, bool worldPositionStays = true) =>
            GameObject.Activate(gameObject, () => { parent?.children.Remove(this); parent = p; p?.children.Add(this); });
        public void SetAsLastSibling() { if (parent != null && parent.children.Remove(this)) parent.children.Add(this); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parent) if (t == p) return true; return false; }
    }

    /// <summary>offsetMin and offsetMax follow anchoredPosition, sizeDelta and pivot as in Unity.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, anchoredPosition, sizeDelta, pivot = new(.5f, .5f);
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { Vector2 change = value - offsetMin; sizeDelta -= change; anchoredPosition += Vector2.Scale(change, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { Vector2 change = value - offsetMax; sizeDelta += change; anchoredPosition += Vector2.Scale(change, pivot); }
        }
        /// <summary>sizeDelta plus the anchors' share of the parent's rect; a root's parent is the screen.</summary>
        public Rect rect
        {
            get
            {
                Rect outer = parent is RectTransform p ? p.rect : new Rect { width = Screen.width, height = Screen.height };
                return new Rect { width = sizeDelta.x + (anchorMax.x - anchorMin.x) * outer.width, height = sizeDelta.y + (anchorMax.y - anchorMin.y) * outer.height };
            }
        }
    }

    public struct Rect { public float width, height; }
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new(0, 0);
        public static Vector2 one => new(1, 1);
        public static Vector2 Scale(Vector2 a, Vector2 b) => new(a.x * b.x, a.y * b.y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    }
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new(1, 1, 1);
    }
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
        public static int RoundToInt(float value) => (int)Math.Round(value);
    }
    /// <summary>
    /// Fixed at 1280 by 720 in this stub; Unity reports the actual screen size.
    /// </summary>
    public static class Screen { public static int width => 1280; public static int height => 720; }
    public static class Time { public static int frameCount { get; internal set; } public static float unscaledTime { get; internal set; } }
    public static class Application
    {
        public static event Action quitting;
        /// <summary>
        /// Only raises quitting and returns, so the process keeps running; a Unity player shuts
        /// down after it.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    /// <summary>The engine's frame loop, for the example and the tests.</summary>
    public static class Engine
    {
        /// <summary>Runs one frame: Update, then LateUpdate, on every enabled behaviour of an active GameObject.</summary>
        public static void Frame(float seconds)
        {
            Time.frameCount++; Time.unscaledTime += seconds;
            // Start is never sent in this stub, while Unity calls Start once before a behaviour's
            // first Update.
            foreach (string message in new[] { "Update", "LateUpdate" })
                foreach (MonoBehaviour m in Object.FindObjectsByType<MonoBehaviour>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
                    if (m.isActiveAndEnabled) m.Send(message);
        }
    }

    public class AudioClip : Object { }
    public sealed class AudioSource : Behaviour
    {
        float level = 1f;
        public float volume { get => level; set => level = Mathf.Clamp(value, 0f, 1f); }
        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool bypassListenerEffects;
    }
    public static class AudioListener { public static float volume = 1f; }
    public sealed class AudioLowPassFilter : Behaviour { }
    public sealed class AudioHighPassFilter : Behaviour { }
    public sealed class AudioReverbFilter : Behaviour { }
    public sealed class AudioEchoFilter : Behaviour { }
}

namespace UnityEngine.Audio { public class AudioMixerGroup : Object { } }

namespace UnityEngine.SceneManagement
{
    public readonly struct Scene
    {
        readonly bool valid;
        internal Scene(bool valid) => this.valid = valid;
        public bool IsValid() => valid;
    }
}
