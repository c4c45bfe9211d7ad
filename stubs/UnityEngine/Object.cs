// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal string m_Name = "";
        // Set when the object is really gone (end of frame for Destroy); its C# fields stay readable.
        internal bool m_Destroyed;

        /// <summary>On a component this is its GameObject's name.</summary>
        public string name
        {
            get => this is Component c && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name;
            set { if (this is Component c && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Engine.QueueDestroy(obj, 0);
        public static void Destroy(Object obj, float t) => Engine.QueueDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// The allowDestroyingAssets flag is ignored in this stub; Unity refuses to destroy an
        /// asset unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.Root.gameObject.m_DontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original);

        public override string ToString() => $"{name} ({GetType().Name})";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_DontDestroy;
        internal string m_Tag = "Untagged";
        internal int m_Layer;
        // Roots with a higher order lie above the others for the pointer.
        internal int m_SortOrder;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            m_IsAsset = Engine.s_BuildingAsset;
            bool rect = Array.Exists(components, t => t == typeof(RectTransform) || typeof(UI.Graphic).IsAssignableFrom(t));
            Transform tr = rect ? new RectTransform() : new Transform();
            tr.m_GameObject = this;
            m_Components.Add(tr);
            if (!m_IsAsset) Engine.AddRoot(this);
            foreach (Type t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Any value is accepted here, unlike Unity, which logs an error for a layer outside 0 to
        /// 31.
        /// </summary>
        public int layer { get => m_Layer; set => m_Layer = value; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) Engine.ActivityChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(UI.Graphic).IsAssignableFrom(type) && !(transform is RectTransform)) transform.ToRect();
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is BoxCollider2D box) box.FitToSprite();
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t && !c.m_Destroyed) return t;
            return default;
        }

        public void SendMessage(string methodName, object value = null) => Engine.SendMessage(this, methodName, value, true);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.SendMessage(this, methodName, value, options == SendMessageOptions.RequireReceiver);

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.AllLive())
                if (go.m_Tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        /// <summary>Depth first from this object; without includeInactive only active objects count.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.m_Components)
                if (c is T x && !c.m_Destroyed) found.Add(x);
            foreach (Transform child in t.m_Children) Collect(child, includeInactive, found);
        }

        public void SendMessage(string methodName, object value = null) => m_GameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_GameObject.SendMessage(methodName, value, options);
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awoken;
        // True while OnEnable has been sent and OnDisable not yet: enabled and active in the hierarchy.
        internal bool m_EnableSent;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => m_EnableSent && !m_Destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;

        /// <summary>Runs the routine at once to its first yield; it belongs to this behaviour.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        /// <summary>Calls the method by name after the delay, private ones too.</summary>
        public void Invoke(string methodName, float time) => Engine.s_Invokes.Add(new Engine.PendingInvoke(this, methodName, Time.time + time));
    }

    public class YieldInstruction
    {
        internal virtual bool KeepWaiting => false;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done;
        internal object m_Wait;
        internal int m_ResumeFrame;
        internal double m_ResumeTime;
        internal bool m_EndOfFrame;
        internal override bool KeepWaiting => !m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute { }
}
