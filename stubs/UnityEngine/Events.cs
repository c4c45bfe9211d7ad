// Stand-in for Unity's events (UnityEngine.Events), pointer events (UnityEngine.EventSystems) and SceneManager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners wired in a scene or prefab (persistent calls by method name) run before those added in code.</summary>
    public abstract class UnityEventBase
    {
        internal List<(Object target, string method, object arg)> m_Persistent = new List<(Object, string, object)>();

        /// <summary>A wired call passes its own argument if it has one, else the event's arguments.</summary>
        protected void InvokePersistent(object[] args)
        {
            foreach ((Object target, string method, object arg) in m_Persistent.ToArray())
            {
                if (target == null) continue;
                object[] a = arg != null ? new[] { arg } : args;
                MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == a.Length)
                    ?? target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == 0);
                if (m == null) Debug.LogError($"Missing method {method} on {target}");
                else Engine.Invoke(m, target, m.GetParameters().Length == 0 ? Array.Empty<object>() : a);
            }
        }

        internal UnityEventBase Copy(Dictionary<object, Object> map)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach ((Object target, string method, object arg) in m_Persistent)
                e.m_Persistent.Add(((Object)Engine.CopyValue(target, map, true), method, Engine.CopyValue(arg, map, true)));
            return e;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction call) => m_Calls.Remove(call);
        public void RemoveAllListeners() => m_Calls.Clear();

        public void Invoke()
        {
            InvokePersistent(Array.Empty<object>());
            foreach (UnityAction call in m_Calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Calls.Remove(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in m_Calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        public static EventSystem current
        {
            get
            {
                // When no event system exists, this stub creates one on a new GameObject named
                // EventSystem. In Unity, current stays null until an EventSystem component is
                // enabled in the scene.
                if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
        }

        /// <summary>Whether a UI graphic that takes the pointer lies under it.</summary>
        public bool IsPointerOverGameObject() => InputModule.Raycast(Input.mousePosition) != null;
    }

    /// <summary>
    /// The UI's pointer input, as Unity's event system delivers it: the topmost raycast-target graphic under
    /// the pointer, events bubbling up to the first object that handles them, a drag after 10 pixels.
    /// </summary>
    internal static class InputModule
    {
        static GameObject s_Press, s_Drag;
        static bool s_Dragging, s_Clickable;
        static Vector2 s_PressPos;
        const float DragThreshold = 10;

        internal static void Reset()
        {
            s_Press = s_Drag = null;
            s_Dragging = false;
        }

        internal static void Process()
        {
            var data = new PointerEventData { position = Input.mousePosition };
            if (Input.s_Down)
            {
                GameObject hit = Raycast(data.position);
                s_PressPos = data.position;
                s_Press = ExecuteUp<IPointerDownHandler>(hit, h => h.OnPointerDown(data)) ?? Handler<IPointerClickHandler>(hit);
                s_Drag = Handler<IDragHandler>(hit) ?? Handler<IBeginDragHandler>(hit);
                s_Dragging = false;
                s_Clickable = true;
            }
            if (Input.s_Held && s_Drag != null)
            {
                Vector2 d = data.position - s_PressPos;
                if (!s_Dragging && d.x * d.x + d.y * d.y >= DragThreshold * DragThreshold)
                {
                    s_Dragging = true;
                    Execute<IBeginDragHandler>(s_Drag, h => h.OnBeginDrag(data));
                    if (s_Press != s_Drag)
                    {
                        Execute<IPointerUpHandler>(s_Press, h => h.OnPointerUp(data));
                        s_Press = null;
                    }
                    s_Clickable = false;
                }
                if (s_Dragging) Execute<IDragHandler>(s_Drag, h => h.OnDrag(data));
            }
            if (Input.s_Up)
            {
                Execute<IPointerUpHandler>(s_Press, h => h.OnPointerUp(data));
                if (s_Press != null && s_Clickable && Handler<IPointerClickHandler>(Raycast(data.position)) == s_Press)
                    Execute<IPointerClickHandler>(s_Press, h => h.OnPointerClick(data));
                if (s_Dragging) Execute<IEndDragHandler>(s_Drag, h => h.OnEndDrag(data));
                s_Press = s_Drag = null;
                s_Dragging = false;
            }
        }

        /// <summary>The topmost graphic that takes the pointer at this screen point; none off the screen.</summary>
        internal static GameObject Raycast(Vector2 screen)
        {
            if (!Screen.Contains(screen)) return null;
            Camera cam = Camera.main;
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(screen) : new Vector3((screen.x - Screen.width / 2f) / 100, (screen.y - Screen.height / 2f) / 100, 0);
            GameObject best = null;
            foreach (GameObject root in Engine.s_Roots.OrderBy(r => r.m_SortOrder).ToArray())
            {
                foreach (GameObject go in Engine.Tree(root.transform))
                {
                    if (!go.activeInHierarchy || !(go.transform is RectTransform rt)) continue;
                    Graphic g = go.GetComponent<Graphic>();
                    if (g == null || !g.m_Enabled || !g.raycastTarget) continue;
                    // A graphic scaled to nothing on an axis has no area to take the pointer.
                    if (rt.LossyScale.x == 0 || rt.LossyScale.y == 0) continue;
                    Vector3 local = rt.InverseTransformPoint(new Vector3(world.x, world.y, rt.position.z));
                    if (rt.LocalRect.Contains(local)) best = go;
                }
            }
            return best;
        }

        static bool Handles<T>(GameObject go) => go.m_Components.Any(c => c is T && !c.m_Destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled));

        internal static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go?.transform; t != null; t = t.m_Parent)
                if (Handles<T>(t.gameObject)) return t.gameObject;
            return null;
        }

        static GameObject ExecuteUp<T>(GameObject go, Action<T> call)
        {
            GameObject h = Handler<T>(go);
            Execute(h, call);
            return h;
        }

        static void Execute<T>(GameObject go, Action<T> call)
        {
            if (go == null) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is T h) || c.m_Destroyed || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                try { call(h); }
                catch (Exception e) { Engine.Report(e); }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.s_SceneName, buildIndex = Engine.s_SceneIndex };

        /// <summary>The scene loads at the end of this frame; the objects of the old one go, but those kept on load.</summary>
        public static void LoadScene(string sceneName) => Engine.s_PendingScene = sceneName;
    }
}
