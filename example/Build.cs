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
        /// <summary>A root canvas covering the screen; a higher sort order lies above the others.</summary>
        public static RectTransform Canvas(string name, int sortOrder = 0)
        {
            var go = new GameObject(name, typeof(RectTransform));
            var rt = (RectTransform)go.transform;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.localScale = Vector3.one * 0.01f;
            EngineHost.Tag(go, "Canvas");
            EngineHost.SortOrder(go, sortOrder);
            return rt;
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
