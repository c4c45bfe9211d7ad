// Stand-in for the Unity engine's player loop: object lifecycle, messages by name, coroutines, destroy, instantiate, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        static readonly List<(Object obj, double time)> s_DestroyQueue = new List<(Object, double)>();
        static readonly List<Component> s_Pending = new List<Component>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static int s_Suspend;
        internal static bool s_BuildingAsset;
        internal static int s_Frame;
        // 0 between frames, 1 during the update part of a frame, 2 at its end.
        internal static int s_Phase;
        // Libraries that update once a frame after the coroutines (DOTween).
        internal static readonly List<Action> s_FrameHooks = new List<Action>();
        internal static readonly List<Action> s_ResetHooks = new List<Action>();
        internal static readonly List<Exception> s_Errors = new List<Exception>();
        internal static Action<string> s_Log;

        internal static readonly List<string> s_SceneNames = new List<string>();
        internal static readonly List<Action> s_SceneBuilders = new List<Action>();
        internal static readonly Dictionary<string, Func<GameObject>> s_Prefabs = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, GameObject> s_PrefabAssets = new Dictionary<string, GameObject>();
        internal static string s_SceneName = "";
        internal static int s_SceneIndex = -1;
        internal static string s_PendingScene;
        internal static Action<string> s_MissingScene;

        internal sealed class PendingInvoke
        {
            internal readonly MonoBehaviour m_Owner;
            internal readonly string m_Method;
            internal readonly double m_Time;
            internal PendingInvoke(MonoBehaviour owner, string method, double time) { m_Owner = owner; m_Method = method; m_Time = time; }
        }

        internal static void Log(string s) => s_Log?.Invoke(s);

        internal static void Report(Exception e)
        {
            s_Errors.Add(e);
            Log("Exception: " + e);
        }

        internal static void AddRoot(GameObject go) => s_Roots.Add(go);

        internal static IEnumerable<GameObject> AllLive()
        {
            foreach (GameObject root in s_Roots.ToArray())
                foreach (GameObject go in Tree(root.transform))
                    yield return go;
        }

        internal static IEnumerable<GameObject> Tree(Transform t)
        {
            if (t.gameObject.m_Destroyed) yield break;
            yield return t.gameObject;
            foreach (Transform c in t.m_Children.ToArray())
                foreach (GameObject go in Tree(c))
                    yield return go;
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            if (c.m_GameObject.m_IsAsset) return;
            if (s_Suspend > 0) s_Pending.Add(c);
            else Wake(c);
        }

        internal static void FlushPending()
        {
            if (s_Suspend > 0) return;
            Component[] list = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (Component c in list) Wake(c);
        }

        /// <summary>Awake once, then OnEnable, for a behaviour on an object that is active in the hierarchy.</summary>
        static void Wake(Component c)
        {
            if (!(c is Behaviour b) || b.m_Destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                if (b is MonoBehaviour mb)
                {
                    s_Behaviours.Add(mb);
                    Call(mb, "Awake");
                }
            }
            if (b.m_Enabled && !b.m_EnableSent && !b.m_Destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_EnableSent = true;
                Call(b, "OnEnable");
            }
        }

        static void Sleep(Behaviour b)
        {
            if (!b.m_EnableSent) return;
            b.m_EnableSent = false;
            Call(b, "OnDisable");
        }

        internal static void ActivityChanged(GameObject go, bool active)
        {
            if (go.m_IsAsset || s_Suspend > 0) return;
            foreach (GameObject g in Tree(go.transform))
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (active) Wake(c);
                    else if (c is Behaviour b && !g.activeInHierarchy)
                    {
                        Sleep(b);
                        if (b is MonoBehaviour mb) StopCoroutines(mb);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || !b.m_Awoken || !b.gameObject.activeInHierarchy) return;
            if (!b.m_Enabled) Sleep(b);
            else if (!b.m_EnableSent)
            {
                b.m_EnableSent = true;
                Call(b, "OnEnable");
            }
        }

        // ---- messages ----

        /// <summary>The method on the most derived class that declares it, private ones included.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (s_Methods.TryGetValue((type, name, argc), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argc && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            s_Methods[(type, name, argc)] = found;
            return found;
        }

        internal static object Call(Component c, string name, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), name, args.Length);
            return m == null ? null : Invoke(m, c, args);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        /// <summary>Calls the method on every MonoBehaviour of the object; false when none has it.</summary>
        internal static bool SendMessage(GameObject go, string name, object value, bool require)
        {
            bool any = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.m_Destroyed) continue;
                MethodInfo m = FindMethod(c.GetType(), name, 1);
                if (m != null)
                {
                    ParameterInfo p = m.GetParameters()[0];
                    Invoke(m, c, new[] { value == null || p.ParameterType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, p.ParameterType) });
                    any = true;
                }
                else if ((m = FindMethod(c.GetType(), name, 0)) != null)
                {
                    Invoke(m, c, Array.Empty<object>());
                    any = true;
                }
            }
            if (!any && require) Debug.LogError($"SendMessage {name} has no receiver!");
            return any;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (co.m_Done) return;
            if (!more)
            {
                co.m_Done = true;
                s_Coroutines.Remove(co);
                return;
            }
            object y = co.m_Routine.Current;
            co.m_Wait = y;
            co.m_EndOfFrame = y is WaitForEndOfFrame;
            co.m_ResumeFrame = co.m_EndOfFrame && s_Phase == 1 ? s_Frame : s_Frame + 1;
            if (y is WaitForSeconds w) co.m_ResumeTime = Time.timeAsDouble + w.m_Seconds;
            else if (y is IEnumerator nested && !(y is YieldInstruction)) co.m_Wait = StartCoroutine(co.m_Owner, nested);
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Owner != (object)mb) continue;
                co.m_Done = true;
                s_Coroutines.Remove(co);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_EndOfFrame != endOfFrame || s_Frame < co.m_ResumeFrame) continue;
                if (co.m_Wait is WaitForSeconds && Time.timeAsDouble < co.m_ResumeTime - 1e-6) continue;
                if (co.m_Wait is YieldInstruction yi && yi.KeepWaiting) continue;
                Step(co);
            }
        }

        // ---- the frame ----

        internal static void Frame()
        {
            s_Frame++;
            s_Phase = 1;
            Input.BeginFrame();
            EventSystems.InputModule.Process();
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started || !mb.m_EnableSent || mb.m_Destroyed) continue;
                mb.m_Started = true;
                if (Call(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
            }
            // This frame loop runs only Start, Update and LateUpdate, unlike Unity, which also
            // calls FixedUpdate and physics messages.
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Started && mb.m_EnableSent && !mb.m_Destroyed) Call(mb, "Update");
            foreach (PendingInvoke inv in s_Invokes.ToArray())
            {
                if (inv.m_Time > Time.timeAsDouble + 1e-6) continue;
                s_Invokes.Remove(inv);
                if (!inv.m_Owner.m_Destroyed) Call(inv.m_Owner, inv.m_Method);
            }
            RunCoroutines(false);
            foreach (Action hook in s_FrameHooks.ToArray())
            {
                try { hook(); }
                catch (Exception e) { Report(e); }
            }
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Started && mb.m_EnableSent && !mb.m_Destroyed) Call(mb, "LateUpdate");
            ProcessDestroys();
            s_Phase = 2;
            RunCoroutines(true);
            ProcessDestroys();
            s_Phase = 0;
            Input.EndFrame();
            if (s_PendingScene != null)
            {
                string name = s_PendingScene;
                s_PendingScene = null;
                LoadScene(name);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object o, float t)
        {
            if (ReferenceEquals(o, null) || o.m_Destroyed) return;
            s_DestroyQueue.Add((o, Time.timeAsDouble + t));
        }

        static void ProcessDestroys()
        {
            for (int i = 0; i < s_DestroyQueue.Count;)
            {
                (Object o, double t) = s_DestroyQueue[i];
                if (t > Time.timeAsDouble + 1e-6)
                {
                    i++;
                    continue;
                }
                s_DestroyQueue.RemoveAt(i);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.m_Destroyed) return;
            if (o is GameObject go)
            {
                var all = new List<GameObject>(Tree(go.transform));
                foreach (GameObject g in all)
                    foreach (Component c in g.m_Components.ToArray()) EndComponent(c);
                foreach (GameObject g in all) g.m_Destroyed = true;
                Transform t = go.transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
                else s_Roots.Remove(go);
            }
            else if (o is Component c)
            {
                // In this stub, destroying a Transform does nothing and logs nothing, unlike
                // Unity, which logs an error saying the Transform cannot be destroyed.
                if (c is Transform) return;
                EndComponent(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else o.m_Destroyed = true;
        }

        static void EndComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is Behaviour b)
            {
                Sleep(b);
                if (b is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (b.m_Awoken) Call(mb, "OnDestroy");
                    s_Behaviours.Remove(mb);
                }
            }
            c.m_Destroyed = true;
        }

        // ---- instantiate ----

        internal static T Clone<T>(T original) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // This stub can clone only GameObjects and components, unlike Unity, whose Instantiate
            // also copies other objects such as ScriptableObjects.
            if (src == null) throw new NotSupportedException("Instantiate of " + original?.GetType().Name);
            var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            bool asset = s_BuildingAsset;
            s_BuildingAsset = false;
            s_Suspend++;
            try
            {
                GameObject copy = CloneTree(src.transform, null, map);
                copy.m_Name = src.m_Name + "(Clone)";
                foreach (KeyValuePair<object, Object> pair in new List<KeyValuePair<object, Object>>(map))
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
            }
            finally
            {
                s_BuildingAsset = asset;
                s_Suspend--;
            }
            FlushPending();
            return (T)map[original];
        }

        static GameObject CloneTree(Transform st, Transform parent, Dictionary<object, Object> map)
        {
            GameObject sg = st.gameObject;
            var go = new GameObject(sg.m_Name) { m_ActiveSelf = sg.m_ActiveSelf, m_Tag = sg.m_Tag, m_Layer = sg.m_Layer, m_SortOrder = sg.m_SortOrder };
            Transform t = go.transform;
            if (parent != null) t.Attach(parent);
            if (st is RectTransform srt)
            {
                RectTransform rt = t.ToRect();
                rt.m_AnchorMin = srt.m_AnchorMin;
                rt.m_AnchorMax = srt.m_AnchorMax;
                rt.m_Pivot = srt.m_Pivot;
                rt.m_SizeDelta = srt.m_SizeDelta;
                t = rt;
            }
            t.LocalPos = st.LocalPos;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            map[sg] = go;
            map[st] = t;
            foreach (Component c in sg.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                go.m_Components.Add(nc);
                map[c] = nc;
                ComponentAdded(nc);
            }
            foreach (Transform child in st.m_Children) CloneTree(child, t, map);
            return go;
        }

        /// <summary>Copies what Unity serializes (everything, for the engine's own components), remapping references inside the copy.</summary>
        static void CopyFields(object src, object dst, Dictionary<object, Object> map)
        {
            bool engine = src.GetType().Assembly == typeof(Engine).Assembly;
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && !Serialized(f)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, engine));
                }
            }
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && SerializableType(f.FieldType);

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
        }

        internal static object CopyValue(object v, Dictionary<object, Object> map, bool engine)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case ValueType _: return v;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, engine), i);
                    return na;
                case UnityEventBase e: return e.Copy(map);
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object item in list) nl.Add(CopyValue(item, map, engine));
                    return nl;
            }
            if (engine || !SerializableType(v.GetType())) return v;
            object copy = RuntimeHelpers.GetUninitializedObject(v.GetType());
            CopyFields(v, copy, map);
            return copy;
        }

        // ---- scenes ----

        internal static void LoadScene(string name)
        {
            int index = s_SceneNames.IndexOf(name);
            if (index < 0)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                s_MissingScene?.Invoke(name);
                return;
            }
            foreach (GameObject go in s_Roots.ToArray())
                if (!go.m_DontDestroy) DestroyNow(go);
            s_SceneName = name;
            s_SceneIndex = index;
            s_Suspend++;
            try
            {
                s_SceneBuilders[index]();
            }
            finally
            {
                s_Suspend--;
            }
            FlushPending();
        }

        internal static GameObject LoadPrefab(string path)
        {
            if (s_PrefabAssets.TryGetValue(path, out GameObject asset)) return asset;
            if (!s_Prefabs.TryGetValue(path, out Func<GameObject> build)) return null;
            bool was = s_BuildingAsset;
            s_BuildingAsset = true;
            try
            {
                asset = build();
            }
            finally
            {
                s_BuildingAsset = was;
            }
            s_PrefabAssets[path] = asset;
            return asset;
        }

        /// <summary>Destroys every object and forgets all state but the registrations.</summary>
        internal static void Reset()
        {
            foreach (GameObject go in s_Roots.ToArray()) DestroyNow(go);
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_Pending.Clear();
            s_PrefabAssets.Clear();
            s_Errors.Clear();
            s_Suspend = 0;
            s_Frame = 0;
            s_Phase = 0;
            s_SceneName = "";
            s_SceneIndex = -1;
            s_PendingScene = null;
            AudioSource.s_Log.Clear();
            foreach (Action hook in s_ResetHooks) hook();
        }
    }
}
