// Host side of the Unity engine stand-in: what Unity's player does around the scripts (scenes, prefabs, frames, pointer, messages).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        // ---- registrations ----

        /// <summary>Build indices follow the order of registration.</summary>
        public static void RegisterScene(string name, Action build)
        {
            Engine.s_SceneNames.Add(name);
            Engine.s_SceneBuilders.Add(build);
        }

        /// <summary>The prefab is built once, on its first Resources.Load, outside every scene; Instantiate copies it.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) => Engine.s_Prefabs[path] = build;

        public static IReadOnlyList<string> Scenes => Engine.s_SceneNames;

        // ---- running ----

        /// <summary>Loads at once; false when the scene is not registered.</summary>
        public static bool LoadScene(string name)
        {
            if (!Engine.s_SceneNames.Contains(name)) return false;
            Engine.LoadScene(name);
            return true;
        }

        public static string ActiveScene => Engine.s_SceneName;

        /// <summary>Raised when the game asks for a scene that is not registered.</summary>
        public static Action<string> MissingScene { set => Engine.s_MissingScene = value; }

        public static Action<string> Log { set => Engine.s_Log = value; }

        /// <summary>Exceptions the scripts threw; Unity logs them and plays on.</summary>
        public static IReadOnlyList<Exception> Errors => Engine.s_Errors;

        public static void Frame() => Engine.Frame();

        public static void Wait(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Engine.Frame();
        }

        /// <summary>The folder of PlayerPrefs and Application.persistentDataPath.</summary>
        public static string DataPath
        {
            get => Application.s_DataPath;
            set
            {
                Application.s_DataPath = value;
                PlayerPrefs.Forget();
            }
        }

        /// <summary>What quitting does: the preferences are written.</summary>
        public static void Quit() => PlayerPrefs.Save();

        /// <summary>Destroys everything and forgets all state but the registrations, as a fresh start of the program.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Input.Reset();
            InputModule.Reset();
            PlayerPrefs.Forget();
            AudioListener.volume = 1;
        }

        // ---- pointer ----

        public static void PointerMove(Vector2 screen) => Input.s_Position = screen;
        public static void PointerDown() => Input.Press();
        public static void PointerUp() => Input.Release();

        /// <summary>Where the object shows on screen: a UI rect's centre, else its position.</summary>
        public static Vector2 ScreenPoint(GameObject go)
        {
            Vector3 world = go.transform is RectTransform rt ? rt.WorldCenter : go.transform.position;
            Camera cam = Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : new Vector2(world.x * 100 + Screen.width / 2f, world.y * 100 + Screen.height / 2f);
        }

        /// <summary>A finger's tap on the object: press, a frame, release, a frame.</summary>
        public static void Click(GameObject go)
        {
            PointerMove(ScreenPoint(go));
            PointerDown();
            Frame();
            PointerUp();
            Frame();
        }

        /// <summary>
        /// Press on the object, move to the target over some frames, release there. The finger
        /// heads for where the target shows at each frame, as an eye would follow a scene that
        /// zooms while the drag starts.
        /// </summary>
        public static void Drag(GameObject go, GameObject target, int steps = 12)
        {
            Vector2 from = ScreenPoint(go);
            PointerMove(from);
            PointerDown();
            Frame();
            for (int i = 1; i <= steps; i++)
            {
                PointerMove(from + (ScreenPoint(target) - from) * ((float)i / steps));
                Frame();
            }
            PointerUp();
            Frame();
        }

        /// <summary>The object the UI pointer would hit at this screen point.</summary>
        public static GameObject Raycast(Vector2 screen) => InputModule.Raycast(screen);

        // ---- objects ----

        public static IEnumerable<GameObject> Roots => Engine.s_Roots.ToArray();

        /// <summary>
        /// An object by its scene path, "Root/Child/...", inactive ones included. Where several at
        /// a step share the name, those a tap can reach (active, on the screen, not scaled to zero)
        /// go first, then the others, each in order.
        /// </summary>
        public static GameObject Find(string path) => Find(Engine.s_Roots.Select(r => r.transform).ToArray(), path.Split('/'), 0)?.gameObject;

        static Transform Find(IEnumerable<Transform> level, string[] names, int step)
        {
            // OrderBy is stable: the reachable ones first, each group in its own order.
            foreach (Transform t in level.Where(t => t.gameObject.m_Name == names[step] && !t.gameObject.m_Destroyed).OrderBy(t => !Reachable(t)))
            {
                Transform found = step == names.Length - 1 ? t : Find(t.m_Children.ToArray(), names, step + 1);
                if (found != null) return found;
            }
            return null;
        }

        static bool Reachable(Transform t) => t.gameObject.activeInHierarchy && t.LossyScale.x != 0 && t.LossyScale.y != 0 && Screen.Contains(ScreenPoint(t.gameObject));

        public static string PathOf(GameObject go) => go.transform.m_Parent == null ? go.m_Name : PathOf(go.transform.m_Parent.gameObject) + "/" + go.m_Name;

        public static Component[] Components(GameObject go) => go.m_Components.Where(c => !c.m_Destroyed).ToArray();

        /// <summary>SendMessage; false when no script of the object has the method.</summary>
        public static bool Send(GameObject go, string method, object value = null) => Engine.SendMessage(go, method, value, true);

        // ---- building scenes and prefabs ----

        /// <summary>Sets a field or property by name, private serialized ones included.</summary>
        public static void Set(object target, string member, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(member, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
                var p = t.GetProperty(member, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(target, value);
                    return;
                }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        /// <summary>Wires a listener as the inspector does: a method by name, with a fixed argument or the event's own.</summary>
        public static void Wire(UnityEventBase ev, Object target, string method, object arg = null) => ev.m_Persistent.Add((target, method, arg));

        /// <summary>Anchors (fractions of the parent's rect) and pivot (a fraction of its own).</summary>
        public static void Layout(RectTransform rt, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot)
        {
            Vector2 pos = rt.anchoredPosition;
            rt.m_AnchorMin = anchorMin;
            rt.m_AnchorMax = anchorMax;
            rt.m_Pivot = pivot;
            rt.anchoredPosition = pos;
        }

        /// <summary>A new material, as an asset of the scene would be.</summary>
        public static Material NewMaterial(string name) => new Material { name = name };

        public static void Tag(GameObject go, string tag) => go.m_Tag = tag;
        public static void SortOrder(GameObject root, int order) => root.m_SortOrder = order;
        public static void ColliderSize(BoxCollider2D box, Vector2 size) => box.m_Size = size;

        public static void Group(Toggle toggle, ToggleGroup group, bool isOn = false)
        {
            toggle.m_Group = group;
            group.m_Toggles.Add(toggle);
            toggle.m_IsOn = isOn;
        }

        // ---- reading ----

        /// <summary>What a look at the object shows: activity, place, size, picture, colour, text, animation ...</summary>
        public static string Describe(GameObject go)
        {
            var s = new List<string> { go.activeInHierarchy ? "active" : go.m_ActiveSelf ? "inactive (parent)" : "inactive" };
            Transform t = go.transform;
            s.Add("pos " + t.position);
            if (t is RectTransform rt) s.Add($"anchored {rt.anchoredPosition} size {rt.Size}");
            s.Add("scale " + t.m_LocalScale);
            float z = t.localEulerAngles.z;
            if (z != 0) s.Add("rot " + z.ToString("0.#", CultureInfo.InvariantCulture));
            foreach (Component c in Components(go))
            {
                string off = c is Behaviour b && !b.m_Enabled || c is Renderer r && !r.m_Enabled ? " (disabled)" : "";
                switch (c)
                {
                    case Image i: s.Add($"Image{off} sprite={Art(i.sprite)} color={i.color}{(i.raycastTarget ? "" : " no-raycast")}{(i.fillAmount < 1 ? " fill=" + i.fillAmount : "")}"); break;
                    case Text x: s.Add($"Text{off} \"{x.text}\""); break;
                    case RawImage ri: s.Add($"RawImage texture={ri.texture?.name}"); break;
                    case Toggle tg: s.Add($"Toggle{off} isOn={tg.isOn}"); break;
                    case SpriteRenderer sr: s.Add($"SpriteRenderer{off} sprite={Art(sr.sprite)} color={sr.color}"); break;
                    case Animator a: s.Add($"Animator{off} state={a.m_State ?? "-"} speed={a.speed}"); break;
                    case ParticleSystem ps: s.Add($"ParticleSystem {(ps.m_Playing ? "playing" : "stopped")} plays={ps.m_PlayCount}"); break;
                    case LineRenderer lr: s.Add($"LineRenderer{off} {string.Join(" ", lr.m_Positions)}"); break;
                    case Transform _: break;
                    default: s.Add(c.GetType().Name + off); break;
                }
            }
            return string.Join(", ", s);
        }

        /// <summary>Every sound played so far, with its time.</summary>
        public static IReadOnlyList<string> AudioLog => AudioSource.s_Log;

        public static Vector3 LinePosition(LineRenderer line, int index) => line.m_Positions[index];

        static string Art(Sprite sp)
        {
            if (sp == null) return "none";
            string path = sp.texture?.m_Path;
            return path != null ? path : sp.name;
        }
    }
}
