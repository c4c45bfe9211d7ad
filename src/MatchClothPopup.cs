using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace JALTARIO
{
	/// <summary>
	/// The match-cloth game of day 2: five tops (ids 0 to 4) and five bottoms (5 to 9), each Cloth
	/// naming its partner. A piece dragged onto its partner makes the pair, and the top's id sets
	/// the page's step for it (0 gives STEP_1); a drop on any other piece or on nothing sends it
	/// back. The popup closes itself once the fifth pair is made.
	/// </summary>
	public class MatchClothPopup : BasePopUp {
		const int PairCount = 5;
		int m_Count;

		protected override void OnStart(){
			base.OnStart();
			GamePageManager.gamePageInstance.SetSounds("Common/nice","Common/great","Common/lovely","Common/amazing");
		}

		/// <summary>
		/// Raised while a piece is over another one; only its partner takes it.
		/// </summary>
		public void OnClothHover(CollisionTriggerTool tool){
			Cloth cloth = tool.GetComponent<Cloth> ();
			Cloth pair = tool.currentCollider.GetComponent<Cloth> ();
			if (pair.m_ClothId != cloth.m_PairClothid) {
				return;
			}
			Transform part = tool.drager.dragTarget;
			part.SetParent (tool.drager.prevParent);
			part.DOMove (pair.transform.position, 0.3f);
			// Both pieces of the pair take no more drags, and no piece can be dropped on them.
			Destroy (tool.currentCollider);
			Destroy (tool.GetComponent<Collider2D> ());
			foreach (Cloth piece in new Cloth[] { cloth, pair }) {
				Destroy (piece.GetComponent<CollisionTriggerTool> ());
				Destroy (piece.GetComponent<UGUIDrag> ());
			}
			GamePageManager.gamePageInstance.PlayRandomSound ("default");

			MatchClothPageManager page = MatchClothPageManager.Instance;
			switch (cloth.IsUpCloth () ? cloth.m_ClothId : pair.m_ClothId) {
			case 0: page.STEP_1 = true; break;
			case 1: page.STEP_2 = true; break;
			case 2: page.STEP_3 = true; break;
			case 3: page.STEP_4 = true; break;
			case 4: page.STEP_5 = true; break;
			}
			page.CheckLevelComplete ();

			m_Count++;
			if (m_Count == PairCount) {
				StartCoroutine (Complete ());
			}
		}

		IEnumerator Complete(){
			// The last pair settles before the popup goes.
			yield return new WaitForSeconds (1f);
			Close ();
		}
	}
}
