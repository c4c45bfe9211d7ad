/*
 * Sets up a star-drawing popup. OnStart assigns its three sprites and calls Init, which finds
 * GameRoot and starts InitGame to reveal the star lines and hand tip after one second. When
 * OnGameFinish is called, Complete fades in the title and star image, plays a particle and a
 * sound, and closes after 2.5 seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
namespace JALTARIO
{
	/// <summary>
	/// Star game. The stars are drawn by PathPoint objects, and OnGameFinish is called from outside
	/// when the chain is done. Closing zooms the notebook view out when the notebook level is open.
	/// </summary>
	public class StarGamePopup : BasePopUp {
		[Space]
		public Transform m_Title;
		public Transform m_StarImage;
		public Transform m_StarLineRoot;
		int m_Count;
		int m_LoadCount;
		bool m_Finish;

		public RectTransform handTip;

        public Image m_Bg;
        public Image m_Star;
        public Image m_StarBright;


        Transform m_SelectedStyleRoot;

		protected override void OnStart(){
			base.OnStart();
			GamePageManager.gamePageInstance.ResetSoundRandCount("default");
            // Each sprite is looked up in loadedSprite by its asset path.
            m_Bg.sprite = loadedSprite["Level_Party/StarGamePopup/bg.png"];
            m_Star.sprite = loadedSprite["Level_Party/StarGamePopup/Stars.png"];
            m_StarBright.sprite = loadedSprite["Level_Party/StarGamePopup/StarsBright.png"];
            Init ();
		}

		protected override void OnClose(){
			base.OnClose();
            if (DecoNotebookPageManager.Instance)
            {
                DecoNotebookPageManager.Instance.viewController.ZoomOut();
            }
        }

		IEnumerator InitGame(){
			yield return new WaitForSeconds (1f);
			m_StarLineRoot.gameObject.SetActive(true);
			AudioManager.Instance.PlaySoundEffect ("Common/GlassCrackCrunch1", 1f, 0f, true);
			handTip.gameObject.SetActive (true);
		}

		public void Init(){
            BlockLayer.Show("BlockLayer2");
            m_SelectedStyleRoot = container.Find("GameRoot");
            StartCoroutine (InitGame ());
            BlockLayer.Remove();
        }

		void LoadCallback(Texture2D t){
			m_LoadCount--;
			if (m_LoadCount == 0) {
				BlockLayer.Remove ();
				StartCoroutine (InitGame ());
			}
		}

		public void HideTips(){
			handTip.gameObject.SetActive (false);
		}

        public void OnGameFinish(){
			// The block layer stays up through Complete and is removed just before the popup
			// closes.
			BlockLayer.Show ("BlockLayer2");
			StartCoroutine(Complete());
		}

		IEnumerator Complete(){
			m_Title.gameObject.SetActive (true);
			m_StarImage.gameObject.SetActive (true);
			m_Title.GetComponent<Image>().DOFade (1, 0.5f);
			m_StarImage.GetComponent<Image>().DOFade (1,0.5f);

			GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position=Vector3.up*0.5f;
			GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
			AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash",1,0,true);
			// The 0.5s fades and the particle start well inside this 2.5s wait.
			yield return new WaitForSeconds (2.5f);
			BlockLayer.Remove ();
			this.Close ();
		}
			
		protected override void OnDestroy(){
			base.OnDestroy ();
			// Resets the default random-sound counter, as OnStart does.
			GamePageManager.gamePageInstance.ResetSoundRandCount("default");
		}

        public void ShowFlashTips()
        {
            var img = m_SelectedStyleRoot.Find("FlashTips").GetComponent<Image>();
            // DOKill stops any fade still running. Hiding waits 0.4s before it fades out.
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
            // DOTween.KillAll stops every active tween in the app, not only this popup's, before
            // the coroutines stop and the popup closes.
            DG.Tweening.DOTween.KillAll();
            this.StopAllCoroutines();
            Close();
        }

    }
}
