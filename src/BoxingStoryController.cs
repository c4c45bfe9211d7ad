/*
 * Plays the boxing page's opening and closing stories by pairing DragonBones armature animations
 * with timed dialog lines, white-screen flashes and a skip button. Init must run first so the
 * sprites and material textures are taken from BasePageManager's loaded caches. OnDestroy calls
 * ResetTex on each material entry. The opening story ends by calling StartGame and the closing
 * story ends by calling ShowLevelComplete. m_SkipAction tells OnClickSkip which of those two
 * endings to jump to.
 */
using UnityEngine;
using System.Collections;
using DragonBones;
using DG.Tweening;
using UnityEngine.UI;

namespace JALTARIO
{
	public class BoxingStoryController : BaseView {
		public SpriteRendererInfo[] m_SpriteRendererList;
		public UnityArmatureComponent m_StartStory;
		public UnityArmatureComponent m_EndStory;
		public Transform m_Bg;
		public AudioClip m_EndStoryMusicBg;
		public Transform m_BtnSkip;
		public Transform[] m_IceCreamList;
		public CustomMaterialInfo[] m_CustomMaterialInfoList;
		private int m_SkipAction = 0; //0 开场白，1 结尾动画

		public void Init()
		{
			for(int i=0;i<m_SpriteRendererList.Length;i++)
			{
				m_SpriteRendererList[i].m_SpriteRenderer.sprite = BasePageManager.loadedSprite[m_SpriteRendererList[i].ImageName];
			}
			for(int i=0;i<m_CustomMaterialInfoList.Length;i++)
			{
				// SetCatchedTex runs before SetTexture on each entry, and OnDestroy later calls
				// ResetTex on the same entries.
				m_CustomMaterialInfoList[i].SetCatchedTex();
				m_CustomMaterialInfoList[i].SetTexture(BasePageManager.loadedTexture2D[m_CustomMaterialInfoList[i].TextureName]);
			}
		}

		void OnDestroy()
		{
			for(int i=0;i<m_CustomMaterialInfoList.Length;i++)
			{
				m_CustomMaterialInfoList[i].ResetTex();
			}
		}

		public void PlayStartStory()
		{
			// With no opening armature assigned, nothing runs and StartGame is not reached from
			// here.
			if(m_StartStory != null)
			{
				StartCoroutine(AsyncPlayStartStory());
			}
		}

		IEnumerator AsyncPlayStartStory()
		{

			// The flash coroutine is started on the UI controller, so StopAllCoroutines on this
			// component does not stop it.
			BoxingPageManager.Instance.m_UiController.StartCoroutine(BoxingPageManager.Instance.m_UiController.FlashWhiteScreen(0f, 1f));
			yield return new WaitForSeconds(0.2f);
			// Scale one shows the armature and scale zero hides it again, so the armature stays in
			// the scene between plays.
			m_StartStory.transform.localScale = Vector3.one;
			m_StartStory.animationName = "newAnimation";
			m_StartStory.animation.Play();
			yield return new WaitForSeconds(0.2f);
			ShowSkip();
			DialogManager.Instance.SetActive(true);
			DialogManager.Instance.ShowDialog(0);
			yield return new WaitForSeconds(1);
			DialogManager.Instance.ShowDialog(1);
			yield return new  WaitForSeconds(3);
			DialogManager.Instance.ShowDialog(2);
			yield return new  WaitForSeconds(2); 
			DialogManager.Instance.ShowDialog(3);
			// The waits add up to 0.2 + 0.2 + 1 + 3 + 2 + 6 = 12.4 s before the armature is
			// hidden, and the game starts 0.8 s after that.
			yield return new  WaitForSeconds(6);

			m_StartStory.animation.Stop();
			m_StartStory.transform.localScale = Vector3.zero;
			BoxingPageManager.Instance.m_UiController.StartCoroutine(BoxingPageManager.Instance.m_UiController.FlashWhiteScreen(0.8f, 0.8f));
			yield return new WaitForSeconds(0.8f);
			HideSkip();
			DialogManager.Instance.SetActive(false);
			BoxingPageManager.Instance.StartGame();
		}

		public void PlayEndStory()
		{
			if(m_EndStory != null)
			{
				StartCoroutine(AsyncPlayEndStory());
			}
		}

		IEnumerator AsyncPlayEndStory()
		{
			// This switches OnClickSkip from the opening branch to the closing branch.
			m_SkipAction = 1;
			DialogManager.Instance.SetActive(true);
			AudioManager.Instance.PlayBgMusic(m_EndStoryMusicBg, true);
			BoxingPageManager.Instance.m_UiController.StartCoroutine(BoxingPageManager.Instance.m_UiController.FlashWhiteScreen(0f, 1f));
			yield return new WaitForSeconds(0.2f);
			m_EndStory.transform.localScale = Vector3.one;
			m_EndStory.animationName = "newAnimation";
			m_EndStory.animation.Play();
			yield return new WaitForSeconds(0.2f);

			ShowSkip();
			DialogManager.Instance.ShowDialog(4);			
			yield return new WaitForSeconds(3);
			DialogManager.Instance.ShowDialog(5);
			yield return new WaitForSeconds(2.2f);
			m_Bg.DOScale(Vector3.one, 0.3f);
			yield return new WaitForSeconds(0.3f);
			DialogManager.Instance.ShowDialog(6);
			yield return new WaitForSeconds(5);
			DialogManager.Instance.ChangeText(7);
			yield return new WaitForSeconds(3);
			DialogManager.Instance.ShowDialog(8);
			yield return new WaitForSeconds(1);
			DialogManager.Instance.ShowDialog(9);
			// The waits total 19.4 s up to this point, and ShowLevelComplete follows 0.8 s later.
			yield return new WaitForSeconds(4.5f);
			HideSkip();
			m_EndStory.animation.Stop();
			yield return new WaitForSeconds(0.8f);
			DialogManager.GetInstance().SetActive(false);
			DialogManager.GetInstance().HideAll();
			BoxingPageManager.Instance.ShowLevelComplete();
		}

		public void ShowSkip()
		{
			// Clicks stay disabled until the scale-in tween finishes, which stops a skip from
			// landing mid-animation.
			m_BtnSkip.GetComponent<Graphic>().raycastTarget = false;
			m_BtnSkip.DOScale(1, 0.7f).SetEase(Ease.InBack).OnComplete(()=>{m_BtnSkip.GetComponent<Graphic>().raycastTarget = true;});

		}

		public void HideSkip()
		{
			// Killing the tween without completing it keeps ShowSkip's OnComplete from turning
			// raycasts back on after a hide.
			m_BtnSkip.DOKill(false);
			m_BtnSkip.GetComponent<Graphic>().raycastTarget = false;
			m_BtnSkip.DOScale(0, 0.7f).SetEase(Ease.InBack);
		}

		public void OnClickSkip()
		{
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/button_common", 1f);
			HideSkip();
			// This stops the running story coroutine, so its remaining dialog steps and its own
			// ending never run twice.
			StopAllCoroutines();
			if(m_SkipAction == 0)
			{
				// This branch repeats the opening story's closing steps, but it also hides any
				// dialog still showing.
				BoxingPageManager.Instance.m_UiController.StartCoroutine(BoxingPageManager.Instance.m_UiController.FlashWhiteScreen(0f, 1f));
				DialogManager.Instance.HideAll();
				DialogManager.Instance.SetActive(false);
				m_StartStory.animation.Stop();
				m_StartStory.transform.localScale = Vector3.zero;
				BoxingPageManager.Instance.StartGame();
			}
			else
			{
				StopLevelEndAnim();
				DialogManager.GetInstance().SetActive(false);
				DialogManager.GetInstance().HideAll();
				BoxingPageManager.Instance.ShowLevelComplete();
			}
		}

		public void StopLevelEndAnim()
		{
			m_EndStory.animation.Stop();
		}

	}
}
