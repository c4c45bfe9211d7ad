/*
 * Each point links to its neighbours and owns a line drawn from itself. Becoming enabled anchors
 * the line start and hides the line, and it marks the previous point finished, which draws that
 * point's line to this one.
 */
using UnityEngine;
using DG.Tweening;

namespace JALTARIO
{
	public class PathPoint : MonoBehaviour {
		
		public LineTextureMode textureMode;
		public PathPoint m_LastPathPoint;
		public PathPoint m_NextPathPoint;
		public int m_Index;
		public LineRenderer m_LineRenderer;
		
		public const int STATE_DISABLE = 0;
		public const int STATE_ENABLE = 1;
		public const int STATE_DRAGING = 2;
		public const int STATE_FINISH = 3;
		
		int m_State;
		Collider m_Collider;

		void Start(){
			m_LineRenderer.sortingLayerName = "UI";
			m_LineRenderer.sortingOrder = 0;
		}
		
		public void SetState(int state){
			switch (state) {
			case STATE_FINISH:
				if(m_NextPathPoint != null){
					ShowLineRenderer(m_NextPathPoint.transform.position);
				}
				break;
			case STATE_DISABLE:
			
				break;
			case STATE_ENABLE:
				// Position 0 is set only here, so a finished point's line starts where the point
				// stood when it was last enabled.
				m_LineRenderer.SetPosition(0,transform.position);
				HideLineRenderer();
				if(m_LastPathPoint != null){
					m_LastPathPoint.SetState(STATE_FINISH);
				}
				break;
			}
			
			m_State = state;
		}
		
		
		void Update () {
			// While dragging, the line end follows the mouse in world space at z 0. On release the
			// point returns to enabled, which hides the line.
			if (m_State == STATE_DRAGING) {
				if (Input.GetMouseButton (0)) {
					Vector3 pos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
					pos.z = 0;
					ShowLineRenderer (pos);
				} else if (Input.GetMouseButtonUp (0)) {
					SetState (STATE_ENABLE);
				}
			}
		}

		public bool IsEnable(){
			return m_State == STATE_ENABLE;
		}

		public bool IsDraging(){
			return m_State == STATE_DRAGING;
		}

		public bool IsFinish(){
			// The point with index 0 counts as finished whatever its state.
			return m_State == STATE_FINISH ||m_Index==0;
		}

		public void ShowLineRenderer(Vector3 endPos){
			m_LineRenderer.gameObject.SetActive (true);
			m_LineRenderer.SetPosition(1,endPos);
		}
		
		public void HideLineRenderer(){
			m_LineRenderer.gameObject.SetActive (false);
		}
	}
}
