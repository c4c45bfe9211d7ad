/*
 * Runs the dining-room HUD with DOTween. It slides a first toolbar and a second, scrolling bar in
 * and out, brings in the top buttons, opens named popups, flashes a white mask and drives a skip
 * button. Awake hides both bars and every icon bar. ShowUI is a coroutine that slides the first
 * bar in and staggers its children. ShowSecondBar moves one icon bar into the scroll content, and
 * HideSecondBar(bool) later checks which bar is still there. Most transitions raise a block layer
 * and remove it once the slide is done, and m_SkipAction, stored by ShowSkip, picks the branch
 * OnClickSkip takes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

namespace JALTARIO
{
	public class DiningRoomUIController : MonoBehaviour
	{
		public RectTransform btnHome;
		public RectTransform btnStore;
		public RectTransform btnMoregame;
		public RectTransform btnProgress;
		public RectTransform btnSkip;


		public RectTransform firstBar;
		public RectTransform secondBar;
		/// <summary>
		/// Scroll content found in Awake. ShowSecondBar moves its first child out before adding a
		/// new icon bar, so it normally holds the one bar on show.
		/// </summary>
		private RectTransform m_SecondContent;

		/// <summary>
		/// Icon bars kept hidden and shown one at a time inside the second bar. Entry 0 is the one
		/// HideSecondBar(bool) tests for.
		/// </summary>
		public RectTransform[] m_IconsList;
		public RectTransform m_Tips;
		public Image m_WhiteMask;

		void Awake()
		{
			firstBar.gameObject.SetActive(false);
			secondBar.gameObject.SetActive(false);
			// Path is relative to secondBar. If Find returns null, the cast gives null and
			// ShowSecondBar throws.
			m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
			for(int i = 0; i < m_IconsList.Length; i++)
				m_IconsList[i].gameObject.SetActive(false);
		}

		public void UnlockToolsAndDecoras()
		{
			for(int i = 0; i < m_IconsList.Length; i++)
				UnlockToolIcons(m_IconsList[i]);
		}

		/// <summary>
		/// The true argument includes inactive children, which matters because Awake hides every
		/// icon bar. A null or destroyed entry fails the Unity bool check and is skipped.
		/// </summary>
		private void UnlockToolIcons(Transform icons)
		{
			if (icons)
			{
				ToolIconButton[] iconButtons = icons.GetComponentsInChildren<ToolIconButton>(true);
				foreach (ToolIconButton button in iconButtons)
				{
					button.Unlock(false);
				}
			}
		}

		public void UnlockLevels()
		{
			// Only tools whose shop type is Full_Level are unlocked. Inactive ones are included.
			BaseTool[] list = firstBar.GetComponentsInChildren<BaseTool>(true);
			foreach (BaseTool temp in list)
			{
				if (temp.iapShopType == IapPopUp.IapShopType.Full_Level)
				{
					temp.Unlock();
				}
			}
		}

		public void Init()
		{

		}

		/// <summary>
		/// Children 1 to 6 (child 0 is skipped) are first pushed 200 units left, then tweened back
		/// one every 0.1 s after the bar lands. A child at x=40 goes to -160 and returns to 40. The
		/// block layer is removed before the top buttons come in.
		/// </summary>
		public IEnumerator ShowUI()
		{
			BlockLayer.Show("BlockLayer2");
			firstBar.gameObject.SetActive(true);
			for(int i = 1; i < firstBar.childCount && i < 7; i++)
			{
				RectTransform child = firstBar.GetChild(i) as RectTransform;
				Vector2 pos = child.anchoredPosition;
				pos.x -= 200;
				child.anchoredPosition = pos;
			}
			yield return new WaitForSeconds(0.1f);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
			// Waiting for completion keeps the children from moving before the bar has arrived at
			// x=85.
			yield return firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
			yield return new WaitForSeconds(0.05f);
			for(int i = 1; i < firstBar.childCount && i < 7; i++)
			{
				RectTransform child = firstBar.GetChild(i) as RectTransform;
				// The target is read from the already shifted position, so plus 200 restores the x
				// set before the shift.
				child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
				yield return new WaitForSeconds(0.1f);
				AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/button_common");
			}
			BlockLayer.Remove();
			yield return new WaitForSeconds(0.25f);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
			// Store, home and more-games drop in with 0, 0.1 and 0.2 s delays. The sound calls
			// pass 0.2 and 0.5, the same values as the delays of the tweens they accompany.
			btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
			btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
			btnMoregame.DOAnchorPosY(-170, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.2f);

			btnProgress.DOAnchorPosX(-88, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.5f);
		}

		/// <summary>
		/// Same drop-in as the end of ShowUI, without the progress button.
		/// </summary>
		public void ShowTopButton()
		{
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
			btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
			btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
			btnMoregame.DOAnchorPosY(-170, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.2f);
		}

		public void HideFirstBar()
		{
			// Killing first stops a running slide-in from fighting this slide-out to x=-90.
			firstBar.DOKill();
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
			firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
			{
			});
		}

		public void HideBtns()
		{
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");

			btnProgress.DOScale(Vector3.zero, 0.2f);
			btnStore.DOScale(Vector3.zero, 0.2f);
			btnMoregame.DOScale(Vector3.zero, 0.2f);
			btnHome.DOScale(Vector3.zero, 0.2f);
		}

		public void ShowChecklistPopup(Transform btn)
		{
			BasePopUp.Show<CheckListPopup>("BakeryCheckListPopup", btn, null);
		}

		public void ShowProgressChangeAnim()
		{
			// Kill and reset before spinning, so repeated calls each start from zero.
			// FastBeyond360 makes the 360 target a full turn, and the callback clears the leftover
			// rotation.
			btnProgress.DOKill();
			btnProgress.localRotation = Quaternion.identity;
			btnProgress.DOLocalRotate(new Vector3(0, 0, 360), 1f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).OnComplete(()=> {
				btnProgress.localRotation = Quaternion.identity;
			});
		}

		/// <summary>
		/// Only type 0 is handled. Any other value does nothing.
		/// </summary>
		public void ShowSecondBar(int type)
		{
			switch(type)
			{
			case 0:
				ShowSecondBar(m_IconsList[0]);
				break;
			}
		}

		/// <summary>
		/// Timing: the first bar leaves at 0.4 s and is gone by 0.8 s. The second bar lands from
		/// 1.0 to 1.4 s, which removes the block layer. The icon bar then scrolls for 0.75 s. A bar
		/// 600 high starts at y=300 and slides to 0. The content height is set to the bar height so
		/// the view fits exactly that bar.
		/// </summary>
		public void ShowSecondBar(RectTransform bar)
		{
			BlockLayer.Show("BlockLayer2");
			ClearSecondBarContent();
			firstBar.DOKill();
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.3f);
			firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).SetDelay(0.4f).OnComplete(()=>
				{
			});

			secondBar.gameObject.SetActive(true);
			bar.gameObject.SetActive(true);
			bar.SetParent(m_SecondContent);
			// The reparented bar keeps its world transform, so scale and position are reset here.
			bar.localScale = Vector3.one;
			bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
			m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
			m_SecondContent.anchoredPosition = Vector2.zero;

			secondBar.DOKill();
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.9f);
			secondBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).SetDelay(1f).OnComplete(()=>
				{
					BlockLayer.Remove();
			});
			bar.DOKill();
			bar.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
		}

		/// <summary>
		/// Leaves the icon bar inside the content. The next ShowSecondBar clears it.
		/// </summary>
		public void HideSecondBar()
		{
			BlockLayer.Show("BlockLayer2");
			secondBar.DOKill();
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.4f);
			secondBar.DOAnchorPosX(-120, 0.4f).SetEase(Ease.InBack).SetDelay(0.4f).OnComplete(() =>
			{
				secondBar.gameObject.SetActive(false);

				BlockLayer.Remove();
			});
		}

		/// <summary>
		/// The callback zooms out when the only bar left is m_IconsList[0]. The first time, guarded
		/// by STEP_4, it also plays the particle, checks level completion and plays a sound. With
		/// showFirstBar, the first bar slides back to x=85 after 0.9 s.
		/// </summary>
		public void HideSecondBar(bool showFirstBar)
		{
			BlockLayer.Show("BlockLayer2");
			secondBar.DOKill();
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.4f);
			secondBar.DOAnchorPosX(-120, 0.4f).SetEase(Ease.InBack).SetDelay(0.4f).OnComplete(() =>
			{
				secondBar.gameObject.SetActive(false);
				// When showFirstBar is true, the block layer was already removed below, right
				// after the first bar's tween was queued.
				if(!showFirstBar)
					BlockLayer.Remove();
				if (m_SecondContent.childCount == 1)
				{
					Transform child = m_SecondContent.GetChild(0);
					if (child == m_IconsList[0])
					{
						DiningRoomPageManager.Instance.viewController.ZoomOut();
						if (!DiningRoomPageManager.Instance.STEP_4)
						{
							DiningRoomPageManager.Instance.STEP_4 = true;
							DiningRoomPageManager.Instance.quanpingParticle.Play();
							DiningRoomPageManager.Instance.CheckLevelComplete(true);
							AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
						}
					}
				}
			});

			if(showFirstBar)
			{
				firstBar.gameObject.SetActive(true);
					firstBar.DOKill();
					AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.9f);
					firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).SetDelay(0.9f).OnComplete(() =>
						{
						});
					BlockLayer.Remove();
			}
		}

		/// <summary>
		/// Moves only child 0 back under this object, parks it far off-screen at (2000, 2000) and
		/// hides it.
		/// </summary>
		private void ClearSecondBarContent()
		{
			if(m_SecondContent.childCount > 0)
			{
				RectTransform bar = m_SecondContent.GetChild(0) as RectTransform;
				bar.SetParent(transform);
				bar.anchoredPosition = new Vector2(2000, 2000);
				bar.gameObject.SetActive(false);
			}
		}
			
		// show popup
		public Puzzle4Popup ShowCupCakePopup(Transform btn)
		{
			return BasePopUp.Show<Puzzle4Popup>("Puzzle4Popup_CupCake", btn, null);
		}

		public StarGamePopup ShowStarGamePopup(Transform btn)
		{
			return BasePopUp.Show<StarGamePopup>("StarGamePopup", btn, null);
		}

		public ActionGamePopup ShowActionGamePopup(Transform btn)
		{
			return BasePopUp.Show<ActionGamePopup>("ActionGamePopup", btn, null);
		}

		public MakeSandwichPopup ShowMakeSandwichPopup(Transform btn)
		{
			return BasePopUp.Show<MakeSandwichPopup>("MakeSandwichPopup", btn, null);
		}

		public NoteBookPopup ShowMakeNoteBookPopup(Transform btn)
		{
			return BasePopUp.Show<NoteBookPopup>("NoteBookPopup", btn, null);
		}

		public MakeSaladPopup ShowMakeSaladPopup(Transform btn)
		{
			return BasePopUp.Show<MakeSaladPopup>("MakeSaladPopup", btn, null);
		}

		public DecorateCupcakePopup ShowDecorateCupcakePopup(Transform btn)
		{
			return BasePopUp.Show<DecorateCupcakePopup>("DecorateCupcakePopup", btn, null);
		}

		/// <summary>
		/// Fire-and-forget wrapper that runs the flash on this component.
		/// </summary>
		public void FlashWhite(float fadeInTime = 0.8f, float fadeOutTime = 0.8f)
		{
			StartCoroutine(FlashWhiteScreen(fadeInTime, fadeOutTime));
		}

		public IEnumerator FlashWhiteScreen(float fadeInTime = 0.8f, float fadeOutTime = 0.8f)
		{
			m_WhiteMask.gameObject.SetActive(true);

			// A zero fade-in sets full white at once; OnClickSkip relies on this for an instant
			// flash. Any other value fades from the mask's current alpha.
			if (fadeInTime == 0)
			{
				m_WhiteMask.color = new Color(1f, 1f, 1f, 1f);
			}
			else
			{
				m_WhiteMask.DOFade(1, fadeInTime);
				yield return new WaitForSeconds(fadeInTime);
			}

			m_WhiteMask.DOFade(0, fadeOutTime);
			yield return new WaitForSeconds(fadeOutTime);

			m_WhiteMask.gameObject.SetActive(false);
		}

		/// <summary>
		/// Slides in "Tool"+showIndex from 200 units left and hides "Tool"+hideIndex. If both
		/// indexes are equal, the tool ends hidden. Either missing child makes Find return null and
		/// the call throw.
		/// </summary>
		public void ShowTool(int showIndex, int hideIndex)
		{
			Transform tool = firstBar.Find("Tool" + showIndex);
			tool.gameObject.SetActive(true);
			RectTransform child = tool as RectTransform;
			Vector2 pos = child.anchoredPosition;
			pos.x -= 200;
			child.anchoredPosition = pos;
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
			child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.5f).SetEase(Ease.OutBack);
			firstBar.Find("Tool" + hideIndex).gameObject.SetActive(false);
		}

		public void ShowTips(Vector3 startPos, Vector3 toPos, float tweenTime, int loopCount)
		{
			m_Tips.gameObject.SetActive(true);
			m_Tips.anchoredPosition = startPos;
			// Loops use DOTween's default restart, so the tip jumps back to startPos each pass.
			// With -1 (infinite) OnComplete never runs, and it stays until HideTips.
			m_Tips.DOAnchorPos(toPos, tweenTime).SetEase(Ease.OutCubic).SetLoops(loopCount).OnComplete(()=>
			{
				m_Tips.gameObject.SetActive(false);
			});
		}

		public void HideTips()
		{
			m_Tips.DOKill();
			m_Tips.gameObject.SetActive(false);
		}

		/// <summary>
		/// Toggles the object, the component, its drager, dragging and the drag target together. On
		/// enable, BackPosition returns the tool to its start.
		/// </summary>
		public void SetTool4SubToolToState(int index, bool enable)
		{
			CollisionTriggerTool tool = firstBar.Find("Tool4/Tool4_" + index).GetComponent<CollisionTriggerTool>();
			tool.gameObject.SetActive(enable);
			tool.enabled = enable;
			tool.drager.enabled = enable;
			tool.SetDragEnable(enable);
			tool.drager.dragTarget.gameObject.SetActive(enable);
			if(enable)
			{
				tool.drager.BackPosition();
			}
		}

		/// <summary>
		/// 0 takes the restart-game branch of OnClickSkip. Any other value ends the level.
		/// </summary>
		private int m_SkipAction;
		public void ShowSkip(int skipAction)
		{
			m_SkipAction = skipAction;
			// Clicks are off until the scale-up finishes, so the button can't be pressed
			// mid-animation.
			btnSkip.GetComponent<Graphic>().raycastTarget = false;
			btnSkip.DOScale(1.0f, 0.7f).SetEase(Ease.InBack).OnComplete(()=>btnSkip.GetComponent<Graphic>().raycastTarget = true);
		}

		public void HideSkip()
		{
			btnSkip.DOKill();
			btnSkip.GetComponent<Graphic>().raycastTarget = false;
			btnSkip.DOScale(0f, 0.7f).SetEase(Ease.InBack);
		}

		public void OnClickSkip()
		{
			AudioManager.Instance.PlaySoundEffect("UI/button_common");

			HideSkip();
			// Stops coroutines on this component, such as ShowUI or a running flash. The flash
			// below is started afterwards, so it isn't cut off if uiController is this component.
			StopAllCoroutines();

			if (m_SkipAction == 0)
			{
				DiningRoomPageManager.Instance.uiController.StartCoroutine(DiningRoomPageManager.Instance.uiController.FlashWhiteScreen(0, 0.8f));
				DialogManager.Instance.HideAll();
				DialogManager.Instance.SetActive(false);
				DiningRoomPageManager.Instance.viewController.StartGame(true);
			}
			else
			{
				DiningRoomPageManager.Instance.storyController.StopLevelEndAnim();
				DiningRoomPageManager.Instance.viewController.StopAllCoroutines();
				DialogManager.GetInstance().SetActive(false);
				DialogManager.GetInstance().HideAll();
				DiningRoomPageManager.Instance.StartCoroutine(DiningRoomPageManager.Instance.ShowLevelComplete());
			}
		}
	}
}
