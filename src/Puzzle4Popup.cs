/*
 * Runs a shard puzzle popup. The player picks a style, its sprites load, the broken parts fly to
 * scattered bottom positions, and each part dropped on its target snaps into place until all are
 * placed. SelectStyle starts the loads, LoadCallback counts them down and starts InitGame,
 * OnPartHover places and counts parts, and Complete closes the popup. OnClose reports success with
 * the chosen style index if every part was placed, and failure otherwise.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System;
namespace JALTARIO
{
	public class Puzzle4Popup : BasePopUp {
		[Space]
		public Image m_Bg;
		public ImageInfo[] m_ImageList;

		Transform m_Unbroken;
		Transform m_TopFlash;
		Transform m_TopParts;
		Transform m_Parts;
		Transform m_BottomPoints;

		Action<int> m_OnSuccess;
		Action m_OnFail;
		int m_Count;
		int m_LoadCount;
		bool m_Finish;

		public RectTransform handTip;
		public Text m_Progress;
		public Transform m_StyleRoot;
		Transform m_SelectedStyleRoot;

		int m_StyleIndex=-1;

		protected override void OnStart(){
			base.OnStart();
			GamePageManager.gamePageInstance.ResetSoundRandCount("default");
			Init();
		}

		protected override void OnShow(){
			base.OnShow();
		}

		protected override void OnClose(){
			base.OnClose();
			if (m_Finish) {
				if (m_OnSuccess != null) {
					m_OnSuccess (m_StyleIndex);
				}
			}else{
				if (m_OnFail != null) {
					m_OnFail ();
				}
			}
		}

		protected override void OnUnlockContents ()
		{
			if (m_StyleRoot) {
				foreach (var tool in m_StyleRoot.GetComponentsInChildren<ToolIconButton>(true)) {
					tool.Unlock (false);
				}
			}
		}

		public void SetCallBack(Action<int> success ,Action fail){
			m_OnSuccess = success;
			m_OnFail = fail;
		}

		IEnumerator InitGame(){
			yield return new WaitForSeconds (0.5f);
			m_Parts.parent.gameObject.SetActive(true);
			yield return new WaitForSeconds (0.5f);
			AudioManager.Instance.PlaySoundEffect ("Common/GlassCrackCrunch1", 1f, 0f, true);
			// Each part flies to the BottomPart child of the same name, so every Parts child needs
			// one. Dragging is off for the 2-second flight and turned back on after it.
			for (int i = 0; i < m_Parts.childCount; i++) {
				Transform child = m_Parts.GetChild (i);
				Transform point = m_BottomPoints.Find (child.name);
				child.DOLocalMove (point.localPosition, 2).SetEase (Ease.InOutQuart);
				child.DOScale (point.localScale, 2);
				child.DOLocalRotate (point.localEulerAngles, 2, RotateMode.FastBeyond360);
				child.GetComponent<UGUIDrag> ().enabled = false;
			}
			yield return new WaitForSeconds (2f);
			for (int i = 0; i < m_Parts.childCount; i++) {
				Transform child = m_Parts.GetChild (i);
				child.GetComponent<UGUIDrag> ().enabled = true;
			}
			if (handTip != null) {
				handTip.gameObject.SetActive (true);
				handTip.DOAnchorPos (new Vector2 (40, 137), 2).SetLoops (-1);
			}
		}

		public void Init(){
			for (int i = 0; i < m_ImageList.Length; i++) {
				// Each Image gets the sprite that loadedSprite holds under its ImageInfo name.
				m_ImageList [i].m_Image.sprite = loadedSprite [m_ImageList [i].m_ImageName];
			}
		}

		public void SelectStyle(int index){
			BlockLayer.Show ("BlockLayer2");
			GamePageManager.gamePageInstance.SetSounds("Common/nice","Level_Party/perfect",
				"Common/sparkling","Common/stunning");
			GamePageManager.gamePageInstance.PlayRandomSound("default");
			this.m_StyleIndex = index;
			container.Find("SelectedRoot").gameObject.SetActive(true);
			Transform root = container.Find ("SelectedRoot/Select" + index);

			m_SelectedStyleRoot = root;
			m_Parts = root.Find ("Parts");
			m_BottomPoints = root.Find ("BottomPart");
			m_TopParts = root.Find ("TopPartPoints");
			m_Unbroken = root.Find ("Top");
			m_TopFlash = root.Find ("Top_Flash");

			int partCount=4;
			// Five loads report to LoadCallback: the cup and the four parts. The four _s top-part
			// loads pass a null callback and are not counted, so the game can start before they
			// finish.
			m_LoadCount=partCount+1;

			// Progress counts up to the number of BottomPart children, the same total OnPartHover
			// must reach to finish.
			m_Progress.text = "0/" + m_BottomPoints.childCount;

			string path="Level_Bakery/Puzzle4Popup/";
			StartCoroutine(LoadSpriteAndReplace(path + "cup" + index + ".png" ,m_Unbroken.GetComponent<Image>() ,LoadCallback));

			for (int i = 1; i <=partCount; i++) {
				StartCoroutine(LoadSpriteAndReplace(path + "P" +index+"_"+ i + ".png" ,m_Parts.Find("Part"+i).GetComponent<Image>() ,LoadCallback));
				StartCoroutine(LoadSpriteAndReplace(path + "P" +index+"_"+ i + "_s.png" ,m_TopParts.Find("Part"+i).GetComponent<Image>() ,null));
			}
		}

		void LoadCallback(Sprite t){
			m_LoadCount--;
			if (m_LoadCount == 0) {
				BlockLayer.Remove ();
				m_SelectedStyleRoot.gameObject.SetActive (true);
				container.Find ("SelectStyle").gameObject.SetActive (false);
				StartCoroutine (InitGame ());
			}
		}

		public void OnPartHover(CollisionTriggerTool tool){

			Transform part=tool.transform;
			Transform dest=tool.currentCollider.transform;
			// The part moves onto its target in 0.5s and grows to 1.2 from 0.5s. From 1s it
			// shrinks back to 1 over 1.5s while turning to the target rotation plus two full
			// spins.
			part.DOMove (dest.position, 0.5f);
			part.DOScale (Vector3.one * 1.2f, 0.5f).SetDelay(0.5f);
			HideFlashTips ();
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/Click",1,0,true);
			part.DOScale (Vector3.one , 1.5f).SetEase(Ease.InBack).SetDelay(1f);
			part.DOLocalRotate (dest.localEulerAngles + new Vector3 (0, 0, 720), 1.5f, RotateMode.FastBeyond360).SetDelay(1f).SetEase(Ease.InOutQuart).OnComplete(() => {
				tool.drager.dragTarget.SetParent(tool.drager.prevParent);
				GamePageManager.gamePageInstance.togetherParticle.transform.position=dest.position;
				GamePageManager.gamePageInstance.togetherParticle.Play();
				AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny",1,0,true);

				// Part names have four characters before their number, so Part3 becomes sibling
				// index 2 under its original parent.
				int index= int.Parse( tool.drager.dragTarget.name.Substring(4))-1;
				tool.drager.dragTarget.SetSiblingIndex(index);
				m_Count++;
				m_Progress.text=m_Count+"/"+m_BottomPoints.childCount;
				if(m_Count==m_BottomPoints.childCount){
					m_TopFlash.gameObject.SetActive(true);
					BlockLayer.Show ("BlockLayer2");
					StartCoroutine(Complete());
					m_Finish=true;

				}
			});
			// Removing the target collider, the drag component and this tool keeps the part from
			// being dragged or matched again.
			Destroy (tool.currentCollider);
			Destroy (tool.drager);
			Destroy (tool);
		}

		IEnumerator Complete(){

			// The 1s and 1.5s waits let the flash and particle play before Close. The listener
			// added to onCloseEvent plays a voice line.
			yield return new WaitForSeconds (1f);
			GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position=Vector3.up*0.5f;
			GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
			AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash",1,0,true);
			yield return new WaitForSeconds (1.5f);
			BlockLayer.Remove ();
			onCloseEvent.AddListener (() => {
				AudioManager.Instance.PlaySoundEffect("Level_Party/iamtalent",1,0,true);
			});
			this.Close ();
		}

		protected override void OnDestroy(){
			base.OnDestroy ();
			GamePageManager.gamePageInstance.ResetSoundRandCount("default");
			// Frees the sprites and their textures on the Images under Parts, but only when the
			// parts were shown, which InitGame does after the loads finish.
			if (m_Parts && m_Parts.parent.gameObject.activeSelf) {
				Image[] images = m_Parts.GetComponentsInChildren<Image> ();
				foreach (var image in images) {
					if (image.sprite) {
						DestroyImmediate (image.sprite.texture);
						DestroyImmediate (image.sprite);
					}
				}
			}
		}

        public void ShowFlashTips()
        {
            var img = m_SelectedStyleRoot.Find("FlashTips").GetComponent<Image>();
            // DOKill stops any fade still running, so the new fade starts from the current alpha.
            // Hiding waits 0.4s before it fades out.
            img.DOKill();
            img.DOFade(1, 0.2f);
        }

        public void HideFlashTips()
        {
            var img = m_SelectedStyleRoot.Find("FlashTips").GetComponent<Image>();
            img.DOKill();
            img.DOFade(0, 0.2f).SetDelay(0.4f);
        }

        public void ClosePopup()
        {
            // DOTween.KillAll stops every active tween, not only this popup's, before the
            // coroutines stop and the popup closes. m_Finish is still false here unless the last
            // part was placed, so OnClose reports failure.
            DG.Tweening.DOTween.KillAll();
            this.StopAllCoroutines();
            Close();
        }

    }
}
