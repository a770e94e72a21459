// Stand-in for the Unity engine's object model: UnityEngine.Object (with Unity's "fake null"),
// GameObject, Component, Behaviour and the inspector attributes the game's fields carry.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = string.Empty;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// A destroyed object equals null, as in Unity; two live objects are equal only when they
        /// are the same object.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent);

        /// <summary>The object goes at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.QueueDestroy(obj);
            }
        }

        /// <summary>Keeps a root object when another scene is loaded.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf_ = true;
        internal bool isAsset;
        internal bool keepOnLoad;

        /// <summary>
        /// Any int is stored here, while Unity reports an error for layers outside 0 to 31.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag that is not defined is
        /// assigned.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name, params Type[] componentTypes) : this(name, false)
        {
            Engine.AddRoot(this);
            foreach (Type type in componentTypes)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            // Every object made here gets a RectTransform as its first component. In Unity a plain
            // GameObject gets a Transform, and only UI objects get a RectTransform.
            var rect = new RectTransform();
            rect.gameObject = this;
            components.Add(rect);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset || !activeSelf_)
                {
                    return false;
                }
                Transform parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value)
            {
                return;
            }
            activeSelf_ = value;
            Engine.Refresh(this);
        }

        public bool CompareTag(string value) => tag == value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>A second component of a DisallowMultipleComponent type is not added: null.</summary>
        public Component AddComponent(Type type)
        {
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null)
            {
                return null;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            Engine.Refresh(this);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>This object and its children, depth first; inactive ones only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.isAsset)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToArray())
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>An active object by name.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.AllLiveObjects())
            {
                if (go.activeInHierarchy && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObject_;

        public GameObject gameObject
        {
            get { return gameObject_; }
            internal set { gameObject_ = value; }
        }

        public Transform transform => gameObject_.transform;

        public override string name
        {
            get { return gameObject_.name; }
            set { gameObject_.name = value; }
        }

        public T GetComponent<T>() => gameObject_.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject_.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject_.GetComponentInParent<T>();
    }

    /// <summary>A component that can be switched on and off.</summary>
    public class Behaviour : Component
    {
        internal bool enabled_ = true;

        public bool enabled
        {
            get { return enabled_; }
            set
            {
                if (enabled_ == value)
                {
                    return;
                }
                enabled_ = value;
                Engine.RefreshBehaviour(this);
            }
        }

        public bool isActiveAndEnabled => enabled_ && gameObject.activeInHierarchy;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute { }

    public class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        public SpaceAttribute(float height = 8f) { this.height = height; }
    }

    public static class Time
    {
        internal static double now;
        public static float time => (float)now;
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>
        /// Log and LogError write to standard output and standard error with a prefix, not to
        /// Unity's console or player log.
        /// </summary>
        public static void Log(object message) => Console.Out.WriteLine("log: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 unless set internally, while Unity reports the real window size.
        /// </summary>
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    /// <summary>
    /// Only five values here, while Unity's SystemLanguage lists many more languages.
    /// </summary>
    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, Unknown }

    public static class Application
    {
        /// <summary>From the process's locale settings (LC_ALL, LC_MESSAGES, LANG).</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string locale = Environment.GetEnvironmentVariable("LC_ALL");
                if (string.IsNullOrEmpty(locale)) locale = Environment.GetEnvironmentVariable("LC_MESSAGES");
                if (string.IsNullOrEmpty(locale)) locale = Environment.GetEnvironmentVariable("LANG");
                if (string.IsNullOrEmpty(locale)) return SystemLanguage.Unknown;
                if (locale.StartsWith("zh_TW") || locale.StartsWith("zh_HK")) return SystemLanguage.ChineseTraditional;
                if (locale.StartsWith("zh")) return SystemLanguage.ChineseSimplified;
                return locale.StartsWith("en") || locale == "C" || locale.StartsWith("C.") ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }
    }
}
