/*
 * Plays m_Frames once after Play. Each Update adds the frame delta to m_Time and shows frame
 * m_Time / m_FrameTime, capped at the last frame, until IsOver reports that every frame has had
 * its time.
 */
using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// Plays its frames once on the sprite renderer, m_FrameTime seconds each.
    /// </summary>
    public class SpriteFrameAnim : MonoBehaviour
    {
        public Sprite[] m_Frames = new Sprite[0];
        public float m_FrameTime = 0.1f;

        SpriteRenderer m_Renderer;
        /// <summary>
        /// Below zero until Play runs, so Update skips.
        /// </summary>
        float m_Time = -1;

        public void Play()
        {
            m_Renderer = GetComponent<SpriteRenderer>();
            m_Time = 0;
            Show(0);
        }

        public bool IsOver()
        {
            return m_Time >= m_Frames.Length * m_FrameTime;
        }

        void Update()
        {
            if (m_Time < 0 || IsOver())
            {
                return;
            }
            m_Time += Time.deltaTime;
            // With m_FrameTime 0.1, an m_Time of 0.25 shows frame 2.
            Show(System.Math.Min(m_Frames.Length - 1, (int)(m_Time / m_FrameTime)));
        }

        void Show(int frame)
        {
            if (m_Renderer != null && frame < m_Frames.Length)
            {
                m_Renderer.sprite = m_Frames[frame];
            }
        }
    }
}
