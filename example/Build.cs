using JALTARIO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Lays out scene and prefab objects in code, as Unity's editor would have: UI in design pixels
    /// (768 x 1136, 100 to a world unit), world objects in units.
    /// </summary>
    public static class Build
    {
        /// <summary>The scene's UI canvas, covering the screen; popups open under it.</summary>
        public static RectTransform Canvas(string name = "UI")
        {
            RectTransform rt = Overlay(name, 0);
            EngineHost.Tag(rt.gameObject, "Canvas");
            return rt;
        }

        /// <summary>A canvas of its own over the scene's; a higher sort order lies above the others.</summary>
        public static RectTransform Overlay(string name, int sortOrder)
        {
            var go = new GameObject(name, typeof(RectTransform));
            var rt = (RectTransform)go.transform;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.localScale = Vector3.one * 0.01f;
            EngineHost.SortOrder(go, sortOrder);
            return rt;
        }

        /// <summary>
        /// A popup prefab: a full-screen root with the popup, a dark "Bg" that takes the taps
        /// meant for the page below, and the "Container" that scales in and out.
        /// </summary>
        public static T Popup<T>(string name, float w = 640, float h = 900) where T : BasePopUp
        {
            RectTransform root = Stretch(Ui(null, name));
            Stretch(Image(root, "Bg")).color = new Color(0, 0, 0, 0.6f);
            T popup = root.Add<T>();
            popup.container = Ui(root, "Container", 0, 0, w, h);
            return popup;
        }

        /// <summary>An image with a button whose click calls the method on the target, with arg if given.</summary>
        public static Button Button(Transform parent, string name, float x, float y, Object target, string method, object arg = null, string art = null)
        {
            Button button = Image(parent, name, x, y, 120, 120, art).Add<Button>();
            Wire(button.onClick, target, method, arg);
            return button;
        }

        public static RectTransform Ui(Transform parent, string name, float x = 0, float y = 0, float w = 100, float h = 100)
        {
            var go = new GameObject(name, typeof(RectTransform));
            var rt = (RectTransform)go.transform;
            Place(rt, parent);
            rt.anchoredPosition = new Vector2(x, y);
            rt.sizeDelta = new Vector2(w, h);
            return rt;
        }

        public static Image Image(Transform parent, string name, float x = 0, float y = 0, float w = 100, float h = 100, string art = null)
        {
            Image image = Ui(parent, name, x, y, w, h).Add<Image>();
            if (art != null) image.sprite = Art(art);
            return image;
        }

        /// <summary>Fills the parent's rect.</summary>
        public static T Stretch<T>(T c) where T : Component
        {
            var rt = (RectTransform)c.transform;
            EngineHost.Layout(rt, Vector2.zero, Vector2.one, Vector2.one * 0.5f);
            rt.sizeDelta = Vector2.zero;
            rt.anchoredPosition = Vector2.zero;
            return c;
        }

        /// <summary>Anchors a UI object at a point of its parent, (0, 0) the bottom left.</summary>
        public static RectTransform Anchor(Component c, float x, float y)
        {
            var rt = (RectTransform)c.transform;
            EngineHost.Layout(rt, new Vector2(x, y), new Vector2(x, y), new Vector2(0.5f, 0.5f));
            return rt;
        }

        /// <summary>A world object at a local position in units.</summary>
        public static Transform Go(Transform parent, string name, float x = 0, float y = 0)
        {
            Transform t = new GameObject(name).transform;
            Place(t, parent);
            t.localPosition = new Vector3(x, y, 0);
            return t;
        }

        public static SpriteRenderer Sprite(Transform parent, string name, float x = 0, float y = 0, string art = null)
        {
            SpriteRenderer sr = Go(parent, name, x, y).Add<SpriteRenderer>();
            if (art != null) sr.sprite = Art(art);
            return sr;
        }

        /// <summary>
        /// A tool dragged onto target colliders: "name" with a UGUIDrag and a CollisionTriggerTool,
        /// its picture "DragTarget" the part that moves.
        /// </summary>
        public static CollisionTriggerTool DragTool(Transform parent, string name, float x, float y, params Collider2D[] targets)
        {
            RectTransform tool = Ui(parent, name, x, y);
            UGUIDrag drag = tool.Add<UGUIDrag>();
            drag.dragTarget = Image(tool, "DragTarget").transform;
            CollisionTriggerTool trigger = tool.Add<CollisionTriggerTool>();
            trigger.drager = drag;
            trigger.colliders = targets;
            return trigger;
        }

        /// <summary>A world object with a box collider of w x h units, something tools are dropped on.</summary>
        public static BoxCollider2D Target(Transform parent, string name, float x, float y, float w = 1, float h = 1)
        {
            BoxCollider2D box = Go(parent, name, x, y).Add<BoxCollider2D>();
            EngineHost.ColliderSize(box, new Vector2(w, h));
            return box;
        }

        /// <summary>A UI object with a collider the size of its rect.</summary>
        public static BoxCollider2D UiTarget(Transform parent, string name, float x, float y, float w = 100, float h = 100) =>
            Ui(parent, name, x, y, w, h).Add<BoxCollider2D>();

        /// <summary>The main camera, orthographic, at z -10.</summary>
        public static Camera Camera()
        {
            Transform t = Go(null, "Main Camera");
            t.localPosition = new Vector3(0, 0, -10);
            EngineHost.Tag(t.gameObject, "MainCamera");
            return t.Add<Camera>();
        }

        public static Sprite Art(string path) => Resources.Load<Sprite>(path);

        static void Place(Transform t, Transform parent)
        {
            if (parent == null) return;
            t.SetParent(parent);
            t.localScale = Vector3.one;
            t.localPosition = Vector3.zero;
        }

        public static T Add<T>(this Component c) where T : Component => c.gameObject.AddComponent<T>();

        /// <summary>Sets a serialized field, private ones too.</summary>
        public static T With<T>(this T target, string field, object value)
        {
            EngineHost.Set(target, field, value);
            return target;
        }

        public static T Hide<T>(this T c) where T : Component
        {
            c.gameObject.SetActive(false);
            return c;
        }

        public static void Wire(UnityEventBase ev, Object target, string method, object arg = null) => EngineHost.Wire(ev, target, method, arg);
    }
}
