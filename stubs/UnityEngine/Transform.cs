// Stand-in for the Unity engine's Transform and RectTransform: a real hierarchy with local and world values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal virtual Vector3 LocalPos { get => m_LocalPosition; set => m_LocalPosition = value; }

        public Vector3 localPosition { get => LocalPos; set => LocalPos = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        internal Quaternion WorldRotation => m_Parent == null ? m_LocalRotation : m_Parent.WorldRotation * m_LocalRotation;
        internal Vector3 LossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.LossyScale, m_LocalScale);

        public Vector3 position
        {
            get => m_Parent == null ? LocalPos : m_Parent.TransformPoint(LocalPos);
            set => LocalPos = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + WorldRotation * Vector3.Scale(LossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 d = Quaternion.Inverse(WorldRotation) * (w - position);
            Vector3 s = LossyScale;
            return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        internal Transform Root => m_Parent == null ? this : m_Parent.Root;

        public Transform parent { get => m_Parent; set => SetParent(value); }

        /// <summary>Keeps the world position, rotation and scale, as Unity's one-argument form does.</summary>
        public void SetParent(Transform p)
        {
            if (p == m_Parent) return;
            Vector3 pos = position, scale = LossyScale;
            Quaternion rot = WorldRotation;
            bool was = gameObject.activeInHierarchy;
            Attach(p);
            m_LocalRotation = p == null ? rot : Quaternion.Inverse(p.WorldRotation) * rot;
            Vector3 ps = p == null ? Vector3.one : p.LossyScale;
            m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            position = pos;
            if (was != gameObject.activeInHierarchy) Engine.ActivityChanged(gameObject, !was);
        }

        /// <summary>Moves this transform under p (null: a scene root) as its last child, keeping local values.</summary>
        internal void Attach(Transform p)
        {
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else Engine.s_Roots.Remove(gameObject);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            else if (!gameObject.m_IsAsset) Engine.s_Roots.Add(gameObject);
        }

        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        /// <summary>Finds a descendant by a relative '/' path; inactive children are found too.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.m_Children.Find(c => c.gameObject.m_Name == part);
                if (t == null) return null;
            }
            return t;
        }

        IList<Transform> Siblings => m_Parent != null ? m_Parent.m_Children : null;

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetSiblingIndex(int index)
        {
            IList<Transform> s = Siblings;
            // With no parent the call does nothing in this stub, unlike Unity, which reorders the
            // scene's root objects.
            if (s == null) return;
            s.Remove(this);
            s.Insert(System.Math.Clamp(index, 0, s.Count), this);
        }

        /// <summary>Rotates in local space.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) => m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        /// <summary>Replaces this transform by a RectTransform in place, as adding a UI component does.</summary>
        internal RectTransform ToRect()
        {
            var rt = new RectTransform { m_GameObject = m_GameObject, m_Parent = m_Parent, m_LocalRotation = m_LocalRotation, m_LocalScale = m_LocalScale };
            rt.m_Children.AddRange(m_Children);
            foreach (Transform c in m_Children) c.m_Parent = rt;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = rt;
            rt.LocalPos = m_LocalPosition;
            m_GameObject.m_Components[0] = rt;
            return rt;
        }
    }

    public sealed class RectTransform : Transform
    {
        // Anchors and pivot as fractions of the parent's and own rect; the host sets them.
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition;
        internal float m_Z;
        internal Vector2 m_SizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

        Vector2 ParentSize => m_Parent is RectTransform pr ? pr.Size : Vector2.zero;

        internal Vector2 Size
        {
            get
            {
                Vector2 ps = ParentSize;
                return new Vector2(ps.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, ps.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
            }
        }

        /// <summary>Where the anchors put the pivot, relative to the parent's pivot.</summary>
        Vector2 AnchorOffset()
        {
            if (!(m_Parent is RectTransform pr)) return Vector2.zero;
            Vector2 ps = pr.Size;
            return new Vector2(ps.x * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x - pr.m_Pivot.x),
                ps.y * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y - pr.m_Pivot.y));
        }

        internal override Vector3 LocalPos
        {
            get { Vector2 o = AnchorOffset(); return new Vector3(o.x + m_AnchoredPosition.x, o.y + m_AnchoredPosition.y, m_Z); }
            set { Vector2 o = AnchorOffset(); m_AnchoredPosition = new Vector2(value.x - o.x, value.y - o.y); m_Z = value.z; }
        }

        internal Rect LocalRect
        {
            get { Vector2 s = Size; return new Rect(-s.x * m_Pivot.x, -s.y * m_Pivot.y, s.x, s.y); }
        }

        internal Vector3 WorldCenter
        {
            get { Rect r = LocalRect; return TransformPoint(new Vector3(r.x + r.width / 2, r.y + r.height / 2, 0)); }
        }
    }
}
