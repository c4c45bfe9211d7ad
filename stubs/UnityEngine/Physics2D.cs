// Stand-in for the Unity engine's 2D physics queries: box colliders as rectangles, point overlap with layer masks.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component { }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        internal virtual bool Contains(Vector2 point) => false;

        public bool OverlapPoint(Vector2 point) => Contains(point);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        internal Vector2 m_Size = Vector2.one;

        /// <summary>Added after a sprite, the box takes the sprite's size; on a UI object, its rect's.</summary>
        internal void FitToSprite()
        {
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (sr != null && sr.sprite != null) m_Size = sr.sprite.Size / Sprite.PixelsPerUnit;
            else if (transform is RectTransform rt) m_Size = rt.Size;
        }

        internal override bool Contains(Vector2 point)
        {
            // A box shrunk to nothing on an axis holds no point.
            Vector3 scale = transform.LossyScale;
            if (scale.x == 0 || scale.y == 0) return false;
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return System.Math.Abs(local.x) <= m_Size.x / 2 && System.Math.Abs(local.y) <= m_Size.y / 2;
        }
    }

    public static class Physics2D
    {
        // Every layer but Ignore Raycast, as Unity's default.
        const int DefaultLayers = ~(1 << 2);

        public static Collider2D[] OverlapPointAll(Vector2 point) => OverlapPointAll(point, DefaultLayers);

        /// <summary>Enabled colliders on active objects in the mask that contain the point; triggers count.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
        {
            var hits = new List<Collider2D>();
            foreach (GameObject go in Engine.AllLive())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.m_Layer)) == 0) continue;
                foreach (Component c in go.m_Components)
                    if (c is Collider2D col && col.m_Enabled && !col.m_Destroyed && col.Contains(point)) hits.Add(col);
            }
            return hits.ToArray();
        }
    }
}
