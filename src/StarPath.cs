using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// Drives the PathPoint chain of the "StarPath" resource: a press on the enabled point starts
    /// its line (the point follows the finger while held and goes back to enabled on release), and
    /// reaching the next point with the finger still down enables it, which finishes the one before
    /// and goes on dragging from there. When the last point is reached, the open StarGamePopup is
    /// told through OnGameFinish.
    /// </summary>
    public class StarPath : MonoBehaviour
    {
        public PathPoint[] m_Points;
        // How near, in world units, the finger must come to a point.
        public float m_Radius = 0.4f;

        private StarGamePopup m_Popup;
        private int m_Current;

        void Start()
        {
            m_Popup = GameObject.FindGameObjectWithTag("Canvas").transform.GetComponentInChildren<StarGamePopup>();
            m_Points[0].SetState(PathPoint.STATE_ENABLE);
        }

        void Update()
        {
            if (m_Current >= m_Points.Length - 1)
            {
                return;
            }
            PathPoint point = m_Points[m_Current];
            Vector3 finger = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            finger.z = 0;
            if (point.IsEnable() && Input.GetMouseButtonDown(0) && IsNear(point, finger))
            {
                point.SetState(PathPoint.STATE_DRAGING);
            }
            else if (point.IsDraging() && Input.GetMouseButton(0) && IsNear(m_Points[m_Current + 1], finger))
            {
                m_Current++;
                PathPoint next = m_Points[m_Current];
                next.SetState(PathPoint.STATE_ENABLE);
                if (m_Current < m_Points.Length - 1)
                {
                    next.SetState(PathPoint.STATE_DRAGING);
                }
                else
                {
                    next.SetState(PathPoint.STATE_FINISH);
                    m_Popup.OnGameFinish();
                }
            }
        }

        bool IsNear(PathPoint point, Vector3 finger)
        {
            Vector3 at = point.transform.position;
            at.z = 0;
            return Vector3.Distance(at, finger) <= m_Radius;
        }
    }
}
