/*
 * Keeps a Texture2D canvas, shown by the object's SpriteRenderer, and paints round brush stamps
 * into it along each stroke. Init must run first: it sizes the canvas, sets the sprite and
 * collects the trace points. Each Draw call joins the new point to the last point of the same
 * stroke, and EndDraw breaks the stroke so the next point starts a new one. Stamps also record
 * which trace points the brush came near, and Draw raises onPaintComplete once all of them are
 * recorded.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace JALTARIO
{
    /// <summary>
    /// A canvas painted with the finger (Drawing with a screen point) or, when pen is set, by
    /// that pen's picture while it is dragged. Paint shows only where maskTexture is opaque.
    /// Tracing a sourceTexture mark, the canvas raises onPaintComplete once the stroke has passed
    /// every point Pos1, Pos2 ... laid along the mark.
    /// </summary>
    public class RenderTexturePainter : MonoBehaviour
    {
        public enum PaintType
        {
            DrawLine,
            DrawColorfulLine
        }

        public PaintType paintType;
        public Texture2D sourceTexture;
        public Texture2D maskTexture;
        public Color penColor = Color.white;
        public Material canvasMat;
        // The brush radius in canvas pixels.
        public int brushSize = 12;
        public UGUIDrag pen;
        public UnityEvent onPaintComplete = new UnityEvent();

        string m_SortingLayerName = "Default";
        int m_SortingOrder;
        Texture2D m_Canvas;
        /// <summary>
        /// m_Passed holds the trace points the brush has reached, each only once, so it never grows
        /// past m_TracePoints.
        /// </summary>
        List<Transform> m_TracePoints = new List<Transform>();
        List<Transform> m_Passed = new List<Transform>();
        /// <summary>
        /// m_Last is meaningful only while m_Stroke is true. m_Complete keeps onPaintComplete to
        /// one call per clearing of the canvas.
        /// </summary>
        Vector3 m_Last;
        bool m_Stroke;
        bool m_Complete;
        /// <summary>
        /// The current hue, from 0 up to 1, used only for the colourful line.
        /// </summary>
        float m_Hue;

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set
            {
                m_SortingLayerName = value;
                // The setter keeps the value and also pushes it to the object's Renderer, if there
                // is one.
                Renderer r = GetComponent<Renderer>();
                if (r != null)
                {
                    r.sortingLayerName = value;
                }
            }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set
            {
                m_SortingOrder = value;
                Renderer r = GetComponent<Renderer>();
                if (r != null)
                {
                    r.sortingOrder = value;
                }
            }
        }

        /// <summary>
        /// Makes an empty canvas the size of the source or mask texture; they are set before.
        /// </summary>
        public void Init()
        {
            // The source texture sets the size if present, else the mask, else 256 by 256. Stamp
            // reads the mask at canvas pixel coordinates.
            Texture2D size = sourceTexture != null ? sourceTexture : maskTexture;
            m_Canvas = new Texture2D(size != null ? size.width : 256, size != null ? size.height : 256);
            m_Canvas.name = name;
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                // This Sprite.Create overload uses 100 pixels per unit, the scale ToPixel assumes.
                // Its centred pivot matches ToPixel's half-size offset.
                sr.sprite = Sprite.Create(m_Canvas, new Rect(0, 0, m_Canvas.width, m_Canvas.height), Vector2.one * 0.5f);
            }
            m_TracePoints.Clear();
            // Collects the children Pos1, Pos2 and so on, stopping at the first missing number:
            // with Pos1, Pos2 and Pos4, only two are kept.
            for (Transform point = transform.Find("Pos1"); point != null; point = transform.Find("Pos" + (m_TracePoints.Count + 1)))
            {
                m_TracePoints.Add(point);
            }
            ClearCanvas();
        }

        void Update()
        {
            // With no pen, painting comes only from calls to Drawing.
            if (pen == null)
            {
                return;
            }
            if (pen.IsDragging)
            {
                Draw(pen.dragTarget.position);
            }
            else
            {
                // Called on every frame the pen is idle, so after a release the next drag does not
                // draw a line back to the old point.
                EndDraw();
            }
        }

        public void Drawing(Vector3 screenPos, Camera cam = null, bool flag = true)
        {
            // Camera.main converts the screen point when no camera is given.
            Draw((cam != null ? cam : Camera.main).ScreenToWorldPoint(screenPos));
        }

        public void EndDraw()
        {
            m_Stroke = false;
        }

        public void ClearCanvas()
        {
            // Pixels are cleared one by one and uploaded with a single Apply. Passed points and
            // completion are reset too, so a trace can complete again.
            for (int y = 0; y < m_Canvas.height; y++)
            {
                for (int x = 0; x < m_Canvas.width; x++)
                {
                    m_Canvas.SetPixel(x, y, Color.clear);
                }
            }
            m_Canvas.Apply();
            m_Passed.Clear();
            m_Complete = false;
        }

        /// <summary>
        /// Paints the stroke on from the last point, in steps of half a brush.
        /// </summary>
        void Draw(Vector3 world)
        {
            // A new stroke starts at the point itself, so its first call stamps a single dot.
            Vector3 from = m_Stroke ? m_Last : world;
            Vector2 d = ToPixel(world) - ToPixel(from);
            // Steps keep stamps at most half a brush apart. For a brush of 12 moved 30 pixels: 1 +
            // 60 / 12 = 6 steps, so 7 stamps 5 pixels apart. Max(1, …) keeps a zero brush from
            // dividing by zero.
            int steps = 1 + (int)(Mathf.Sqrt(d.x * d.x + d.y * d.y) * 2 / System.Math.Max(1, brushSize));
            for (int i = 0; i <= steps; i++)
            {
                Stamp(Vector3.Lerp(from, world, (float)i / steps));
            }
            m_Last = world;
            m_Stroke = true;
            m_Canvas.Apply();
            // Completion counts only when tracing a source mark that has trace points, and it
            // fires once.
            if (sourceTexture != null && !m_Complete && m_TracePoints.Count > 0 && m_Passed.Count == m_TracePoints.Count)
            {
                m_Complete = true;
                onPaintComplete.Invoke();
            }
        }

        void Stamp(Vector3 world)
        {
            Vector2 c = ToPixel(world);
            Color color = penColor;
            if (paintType == PaintType.DrawColorfulLine)
            {
                // The hue moves on with each stamp and wraps at 1, so 200 stamps make one full
                // rainbow.
                m_Hue = (m_Hue + 0.005f) % 1f;
                color = Rainbow(m_Hue);
            }
            for (int y = (int)c.y - brushSize; y <= (int)c.y + brushSize; y++)
            {
                for (int x = (int)c.x - brushSize; x <= (int)c.x + brushSize; x++)
                {
                    float dx = x - c.x, dy = y - c.y;
                    // Paints the pixels within brushSize of the centre and, when there is a mask,
                    // only where its alpha is above one half.
                    if (dx * dx + dy * dy <= brushSize * brushSize && (maskTexture == null || maskTexture.GetPixel(x, y).a > 0.5f))
                    {
                        m_Canvas.SetPixel(x, y, color);
                    }
                }
            }
            foreach (Transform point in m_TracePoints)
            {
                Vector2 p = ToPixel(point.position);
                // A point counts as passed within twice the brush radius: its squared distance is
                // compared with brushSize² × 4, so within 24 pixels for a brush of 12.
                if (!m_Passed.Contains(point) && (p - c).x * (p - c).x + (p - c).y * (p - c).y <= brushSize * brushSize * 4)
                {
                    m_Passed.Add(point);
                }
            }
        }

        /// <summary>
        /// Canvas pixels at 100 to a unit, from the lower left corner.
        /// </summary>
        Vector2 ToPixel(Vector3 world)
        {
            // Only the local x and y are used; depth is ignored.
            Vector3 local = transform.InverseTransformPoint(world);
            return new Vector2(local.x * 100 + m_Canvas.width / 2f, local.y * 100 + m_Canvas.height / 2f);
        }

        static Color Rainbow(float hue)
        {
            // Maps hue to a fully saturated colour: hue 0 gives red (1, 0, 0), 1/3 gives green (0,
            // 1, 0) and 2/3 gives blue (0, 0, 1).
            float r = Mathf.Clamp01(Mathf.Abs(hue * 6 - 3) - 1);
            float g = Mathf.Clamp01(2 - Mathf.Abs(hue * 6 - 2));
            float b = Mathf.Clamp01(2 - Mathf.Abs(hue * 6 - 4));
            return new Color(r, g, b, 1);
        }
    }
}
