/*
 * Drives the dress-up screen's UI through DOTween tweens on RectTransforms. It slides the first
 * tool bar in and out and swaps a single icon container into the scrolling second bar. It also
 * animates the corner buttons, hand and tip pointers, photo, skip and try-again buttons, a
 * five-light progress strip with flying stars, and a white flash. Bar transitions show BlockLayer
 * and remove it when the last tween lands. Awake caches the second bar's content, which
 * ShowSecondBar, HideSecondBar and ClearSecondBarContent share. Init needs
 * BasePageManager.loadedSprite filled before it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALTARIO
{
	/// <summary>
	/// 工具箱栏位，收折栏位的按鈕, 设置进度条
	/// </summary>
	public class DressupUIController : MonoBehaviour
	{
		//左下HOMEBTN
		public RectTransform btnHome;
		public RectTransform btnStore;
		public RectTransform btnMoregame;

		//進度表按鈕
		public RectTransform btnProgress;
		//跳過與重試按鈕
		public RectTransform m_SkipBtn;
		public RectTransform m_TryAgainBtn;
		//第一排工具
		public RectTransform firstBar;
		//第二排額外的工具
		public RectTransform secondBar;
		//第二排的容器
		RectTransform m_SecondContent;
		//吸砂容器
		public RectTransform m_SuckerIcons;

		//手指tip
		public RectTransform handTip;
		/// <summary>
		/// Holds the current looping hand-tip sequence; it is killed before a new one is built and
		/// by HideHandTip, so only one loop drives handTip at a time.
		/// </summary>
		Sequence m_HandTipQue;

		//需要載入圖片的Image列表
		public ImageInfo[] m_ImageList;

		//截圖按鈕與背景
		public RectTransform m_TakePhotoBtn;
		public RectTransform m_TakePhotoBg;
		//教學手指
		public RectTransform m_Tips;
		//當完成一個工具工作時作點亮效果
		public RectTransform m_TakePhptpGameProgressBarRoot;
		//白色遮罩,用於下妝
		public Image m_WhiteMask;

		private void Awake()
		{
			// Cached once here; the three second-bar methods rely on this path existing under
			// secondBar.
			m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
			// Both bars start hidden; ShowUI or ShowFristBar turn the first bar back on.
			firstBar.gameObject.SetActive(false);
			secondBar.gameObject.SetActive(false);

			// Tools 2 to 5 start greyed and undraggable until SetToolEnable; Tool1 keeps its scene
			// state.
			SetToolDisable(2);
			SetToolDisable(3);
			SetToolDisable(4);
			SetToolDisable(5);
			// The sucker icons stay hidden until ShowSecondBar moves them into the second bar's
			// content.
			m_SuckerIcons.gameObject.SetActive(false);
		}

		public void Init()
		{
			for (int i = 0; i < m_ImageList.Length; i++)
			{
				// Each entry's ImageName is the key into loadedSprite for the sprite it receives.
				m_ImageList[i].m_Image.sprite = BasePageManager.loadedSprite[m_ImageList[i].ImageName];
			}
		}

		public void SetToolEnable(int toolIndex)
		{
			// Children are found by name; for toolIndex 3 the lookups are "Tool3", "Tool3/Image"
			// and "Circle/Image3", which must all exist, while "Tool3/Icon" is optional.
			firstBar.Find("Tool" + toolIndex).GetComponent<UGUIDrag>().enabled = true;
			firstBar.Find("Tool" + toolIndex + "/Image").GetComponent<Image>().color = new Color(1, 1, 1, 1);
			firstBar.Find("Circle/Image" + toolIndex).GetComponent<Image>().color = new Color(1, 1, 1, 1);
			var icon = firstBar.Find("Tool" + toolIndex + "/Icon");
			if (icon != null)
			{
				icon.GetComponent<Image>().color = new Color(1, 1, 1, 1);
			}
		}

		public void SetToolDisable(int toolIndex)
		{
			firstBar.Find("Tool" + toolIndex).GetComponent<UGUIDrag>().enabled = false;
			// Half-grey tint at full alpha, plus a disabled UGUIDrag, marks the tool as unusable.
			firstBar.Find("Tool" + toolIndex + "/Image").GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
			firstBar.Find("Circle/Image" + toolIndex).GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
			var icon = firstBar.Find("Tool" + toolIndex + "/Icon");
			if (icon != null)
			{
				icon.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
			}
		}

		//解鎖工具圖示
		public void UnlockToolsAndDecoras()
		{
			UnlockToolIcons(m_SuckerIcons);
		}

		void UnlockToolIcons(Transform icons)
		{
			if (icons)
			{
				// Passing true includes inactive icons, which matters because the container is
				// usually hidden.
				ToolIconButton[] toolIcons = icons.GetComponentsInChildren<ToolIconButton>(true);
				foreach (ToolIconButton toolIcon in toolIcons)
				{
					toolIcon.Unlock(false);
				}
			}
		}

		//解鎖全部關卡
		public void UnlockLevels()
		{
			// Inactive tools are included; only those whose iapShopType is Full_Level are
			// unlocked.
			BaseTool[] toolAry = firstBar.GetComponentsInChildren<BaseTool>(true);
			foreach (BaseTool tool in toolAry)
			{
				if (tool.iapShopType == IapPopUp.IapShopType.Full_Level)
				{
					tool.Unlock();
				}
			}
		}

		public void HideHandTip()
		{
			// Kill(false) stops the loop where it is rather than jumping to its end, then the
			// finger is hidden.
			m_HandTipQue.Kill(false);
			handTip.gameObject.SetActive(false);
		}

		/// <summary>
		/// 手指tip從startPos移動到endPos並不斷循環
		/// </summary>
		public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
		{
			m_HandTipQue.Kill(false);
			handTip.gameObject.SetActive(true);
			// Resets alpha to opaque, because a killed loop may have left the image faded out.
			handTip.GetComponentInChildren<Image>().color = Color.white;
			handTip.position = startPos;
			// Moving it to the last sibling draws it above the other children of its parent.
			handTip.transform.SetAsLastSibling();
			m_HandTipQue = DOTween.Sequence();
			m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1f, 0.2f));
			// One cycle is a 0.2 s fade in, the move over `during`, a 0.2 s fade out and a 0.2 s
			// pause; with during = 1 a cycle lasts 1.6 s and repeats until hidden or replaced.
			m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
			m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0f, 0.2f));
			m_HandTipQue.AppendInterval(0.2f);
			m_HandTipQue.SetLoops(-1, LoopType.Restart);
			m_HandTipQue.Play();
		}

		//展開第一排工具
		public IEnumerator ShowUI(float delay = 0f)
		{
			// Input is blocked while the bar animates in; it is released only after every child's
			// slide has started.
			BlockLayer.Show("BlockLayer2");

			firstBar.gameObject.SetActive(true);
			// Child 0 is skipped and the cap of index 6 limits this to six children, each pushed
			// 200 units left before the bar appears.
			for (var ii = 1; ii < firstBar.childCount && ii < 7; ii += 1)
			{
				var child = firstBar.GetChild(ii) as RectTransform;
				var v2 = child.anchoredPosition;
				v2.x -= 200f;
				child.anchoredPosition = v2;
			}

			yield return new WaitForSeconds(0.4f);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
			// WaitForCompletion holds the coroutine until the bar reaches x = 85.
			yield return firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();

			yield return new WaitForSeconds(0.05f);
			for (var ii = 1; ii < firstBar.childCount && ii < 7; ii += 1)
			{
				var child = firstBar.GetChild(ii) as RectTransform;
				// The same children are brought back +200 one by one, 0.1 s apart, undoing the
				// earlier offset.
				child.DOAnchorPosX(child.anchoredPosition.x + 200f, 0.25f).SetEase(Ease.OutBack);
				AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/button_common");
				yield return new WaitForSeconds(0.1f);
			}

			BlockLayer.Remove(0f);

			yield return new WaitForSeconds(0.25f);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
			// The corner buttons drop in staggered by 0.1 s; each sound call's last argument
			// matches its tween's delay.
			btnStore.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack);
			btnHome.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
			btnMoregame.DOAnchorPosY(-170f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.2f);
			btnProgress.DOAnchorPosX(-88f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.5f);
		}

		//展開進度表按鈕
		public void ShowProgressBtn()
		{
			btnProgress.DOAnchorPosX(-88f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.5f);
		}

		//隱藏進度表按鈕
		public void HideProgressBtn()
		{
			// Moves to x = 78, the counterpart of the -88 used by ShowProgressBtn, with the same
			// delay and sound timing.
			btnProgress.DOAnchorPosX(78f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.5f);
		}

		public void HideFirstBar()
		{
			// Killing first stops any slide in progress so two position tweens do not fight;
			// unlike ShowSecondBar, the bar stays active.
			firstBar.DOKill(false);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
			firstBar.DOAnchorPosX(-90f, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
			{
			});
		}

		public void ShowSuckerSecondBar()
		{
			ShowSecondBar(m_SuckerIcons);
		}

		public void ShowFristBar()
		{
			firstBar.gameObject.SetActive(true);
			firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack);
		}

		/// <summary>
		/// Timeline: input blocks at once, the first bar slides out from 0.4 s to 0.8 s and
		/// deactivates, the second bar slides in from 1.0 s to 1.4 s and unblocks input, then `bar`
		/// rises into place over 0.75 s.
		/// </summary>
		public void ShowSecondBar(RectTransform bar)
		{
			BlockLayer.Show("BlockLayer2");

			ClearSecondBarContent();

			firstBar.DOKill(false);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.4f);
			firstBar.DOAnchorPosX(-90f, 0.4f).SetEase(Ease.InBack).SetDelay(0.4f).OnComplete(() =>
			{
				firstBar.gameObject.SetActive(false);
			});
			secondBar.gameObject.SetActive(true);
			bar.gameObject.SetActive(true);
			// Scale and position are set explicitly after reparenting so the bar lands
			// consistently inside the content.
			bar.SetParent(m_SecondContent);
			bar.localScale = Vector3.one;
			// The bar starts offset by half its height and eases to y = 0; a 600-high bar starts
			// at y = 300.
			bar.anchoredPosition = new Vector2(0f, bar.sizeDelta.y * 0.5f);
			// Matching the content's height to the bar sets the scroll range, and resetting its
			// position scrolls back to the start.
			m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
			m_SecondContent.anchoredPosition = Vector2.zero;
			secondBar.DOKill(false);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 1f);
			secondBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).SetDelay(1f).OnComplete(() =>
			{
				BlockLayer.Remove(0f);
			});
			bar.DOKill(false);
			bar.DOAnchorPosY(0f, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
		}

		public void HideSecondBar()
		{
			// This mirrors ShowSecondBar: the second bar leaves from 0.4 s and deactivates, the
			// first bar returns from 0.9 s, and input unblocks when it lands at 1.3 s.
			BlockLayer.Show("BlockLayer2");

			secondBar.DOKill(false);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.4f);
			secondBar.DOAnchorPosX(-120f, 0.4f).SetEase(Ease.InBack).SetDelay(0.4f).OnComplete(() =>
			{
				secondBar.gameObject.SetActive(false);

			});
			firstBar.gameObject.SetActive(true);
			firstBar.DOKill(false);
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.9f);
			firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).SetDelay(0.9f).OnComplete(() =>
			{
				BlockLayer.Remove(0f);

				if (m_SecondContent.GetChild(0) == m_SuckerIcons)
				{
				}
			});
		}

		void ClearSecondBarContent()
		{
			// Only the first child is moved back under this object, parked at (2000, 2000) and
			// deactivated, so ShowSecondBar can reparent it again later.
			if (m_SecondContent.childCount > 0)
			{
				var child = m_SecondContent.GetChild(0) as RectTransform;
				child.SetParent(transform);
				child.anchoredPosition = new Vector2(2000f, 2000f);
				child.gameObject.SetActive(false);
			}
		}

		public void ShowProgressPopup(Transform btn)
		{
			BasePopUp.Show<CheckListPopup>("MakeupChecklistPopup", btn);
		}

		public void ShowProgressChangeAnim()
		{
			btnProgress.DOKill(false);
			// Rotation is reset first so repeated calls always spin from zero; FastBeyond360 makes
			// the 360° target an actual full turn, and completion resets it again.
			btnProgress.localRotation = Quaternion.identity;
			btnProgress.DOLocalRotate(new Vector3(0, 0, 360), 1, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).OnComplete(() =>
			{
				btnProgress.localRotation = Quaternion.identity;
			});
		}

		public void ShowMakeHairPopup(Transform btn)
		{
			BasePopUp.Show<MakeHairPopup>("MakeHairPopup", btn);
		}

		public void ShowMakeRingPopup(Transform btn)
		{
			BasePopUp.Show<MakeRingPopup>("MakeRingPopup", btn);
		}

		public void ShowDressupMakeupPopup(Transform btn)
		{
			BasePopUp.Show<DressupMakeupPopup>("DressupMakeupPopup", btn);
		}

		public void ShowChoosePhotoPopup()
		{
			BasePopUp.Show<ChoosePhotoPopup>("ChoosePhotoPopup");
		}

		public void ShowSilkStockingsPopup(Transform btn)
		{
			BasePopUp.Show<SilkStockingsPopup>("SilkStockingsPopup", btn);
		}

		//遊戲開始時顯示左下btn
		public void ShowBtns()
		{
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
			// No tweens are killed here, so a call overlapping HideBtns runs both scale tweens at
			// once.
			btnProgress.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutBack);
			btnStore.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutBack);
			btnMoregame.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutBack);
			btnHome.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutBack);
		}

		//遊戲開始時隱藏左下btn
		public void HideBtns()
		{
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
			btnProgress.DOScale(Vector3.zero, 0.2f);
			btnStore.DOScale(Vector3.zero, 0.2f);
			btnMoregame.DOScale(Vector3.zero, 0.2f);
			btnHome.DOScale(Vector3.zero, 0.2f);
		}

		public void ShowTool(int showIndex, int hideIndex)
		{
			// Tool showIndex is shown and slid in from 200 units left, while hideIndex is hidden
			// instantly; if both are equal the tool ends up inactive.
			var tool = firstBar.Find("Tool" + showIndex);
			tool.gameObject.SetActive(true);
			var showTool = tool as RectTransform;
			var v2 = showTool.anchoredPosition;
			v2.x -= 200f;
			showTool.anchoredPosition = v2;
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
			// The target is read after the shift, so a tool at x = 100 is set to -100 and tweens
			// back to 100.
			showTool.DOAnchorPosX(showTool.anchoredPosition.x + 200f, 0.5f).SetEase(Ease.OutBack);
			firstBar.Find("Tool" + hideIndex).gameObject.SetActive(false);
		}

		//顯示出來讓玩家手動截圖
		public void ShowTakePhotoBtn()
		{
			m_TakePhotoBtn.DOAnchorPos(new Vector2(0f, 210f), 0.4f).SetEase(Ease.OutBack);
			// Clicks are enabled together with the slide-in; the background fades from transparent
			// to opaque over 0.5 s and is hidden only by HideTakePhotoBg.
			m_TakePhotoBtn.GetComponent<Graphic>().raycastTarget = true;
			m_TakePhotoBg.gameObject.SetActive(true);
			m_TakePhotoBg.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
			m_TakePhotoBg.GetComponent<Image>().DOFade(1f, 0.5f);
		}

		public void HideTakePhotoBg()
		{
			m_TakePhotoBg.gameObject.SetActive(false);
		}

		public void HideTakePhotoBtn()
		{
			m_TakePhotoBtn.DOAnchorPos(new Vector2(0f, -100f), 0.4f).SetEase(Ease.OutBack);
			m_TakePhotoBtn.GetComponent<Graphic>().raycastTarget = false;
		}

		//白色閃光
		public void FlashScreen(float fadeInTime = 0.8f, float fadeOutTime = 0.8f)
		{
			// The coroutine runs on this component, so it stops if this object is disabled.
			StartCoroutine(FlashWhiteScreen(fadeInTime, fadeOutTime));
		}

		public IEnumerator FlashWhiteScreen (float fadeInTime = 0.8f, float fadeOutTime = 0.8f)
		{
			m_WhiteMask.gameObject.SetActive(true);


			// A fade-in time of exactly 0 snaps the mask to opaque with no wait; with the defaults
			// the whole flash takes 1.6 s before the mask deactivates.
			if (fadeInTime == 0f)
			{
				m_WhiteMask.color = new Color (1, 1, 1, 1);
			}
			else
			{
				m_WhiteMask.DOFade (1f, fadeInTime);
				yield return new WaitForSeconds (fadeInTime);
			}

			m_WhiteMask.DOFade (0f, fadeOutTime);
			yield return new WaitForSeconds (fadeOutTime);

			m_WhiteMask.gameObject.SetActive (false);
		}

		//出現跳過btn
		public void ShowSkipBtn(UnityEngine.Events.UnityAction onClick)
		{
			// Only the latest callback answers a click.
			m_SkipBtn.GetComponent<Button>().onClick.RemoveAllListeners();
			m_SkipBtn.GetComponent<Button>().onClick.AddListener(onClick);
			// Clicks are accepted only after the scale-in finishes, not while it is still growing.
			m_SkipBtn.DOScale(1f, 0.7f).SetEase(Ease.OutBack).OnComplete(() =>
			{
				m_SkipBtn.GetComponent<Graphic>().raycastTarget = true;
			});
		}

		public void HideSkipBtn()
		{
			// Killing the scale-in first also drops its OnComplete, so it cannot turn raycasts
			// back on after hiding.
			m_SkipBtn.DOKill(false);
			m_SkipBtn.GetComponent<Graphic>().raycastTarget = false;
			m_SkipBtn.DOScale(0f, 0.75f).SetEase(Ease.InBack).OnComplete(() =>
			{

			});
		}

		//步驟提示手指
		public void ShowTips(Vector3 startPos, Vector3 toPos, float tweenTime, int loopCount)
		{
			m_Tips.gameObject.SetActive(true);
			// The z of startPos is dropped when it becomes an anchored position; each loop
			// restarts from startPos, and the tip hides after loopCount loops.
			m_Tips.anchoredPosition = startPos;
			m_Tips.DOAnchorPos(toPos, tweenTime).SetEase(Ease.OutCubic).SetLoops(loopCount).OnComplete(() =>
			{
				m_Tips.gameObject.SetActive(false);
			});
		}

		public void HideTips()
		{
			m_Tips.gameObject.SetActive(false);
		}
		public void ShowTryAgainBtn()
		{
			// Slides up to y = 210 and accepts clicks; HideTryAgainBtn sends it to y = -100 and
			// stops accepting them.
			m_TryAgainBtn.DOAnchorPos(new Vector2(0f, 210f), 0.4f).SetEase(Ease.OutBack);
			m_TryAgainBtn.GetComponent<Graphic>().raycastTarget = true;
		}

		public void HideTryAgainBtn()
		{
			m_TryAgainBtn.DOAnchorPos(new Vector2(0f, -100f), 0.4f).SetEase(Ease.OutBack);
			m_TryAgainBtn.GetComponent<Graphic>().raycastTarget = false;
		}

		//當完成一個工具時要點亮的部份
		public void ShowTakePhotoGameProgressBar()
		{
			// The strip slides to x = 50 to show and back to x = -60 in
			// HideTakePhotoGameProgressBar.
			m_TakePhptpGameProgressBarRoot.DOAnchorPosX(50f, 0.5f);
		}

		//截圖時隱藏掉要點亮的部份
		public void HideTakePhotoGameProgressBar()
		{
			m_TakePhptpGameProgressBarRoot.DOAnchorPosX(-60f, 0.5f);
		}

		//所有Light都亮
		public void SetLightAllOn()
		{
			// Lights are numbered 1 to 5; any missing "Light{n}/On" child is skipped by
			// SetLightOn.
			for (var ii = 1; ii <= 5; ii += 1)
			{
				SetLightOn(ii);
			}
		}

		//所有Light都不亮
		public void SetLightAllOff()
		{
			for (var ii = 1; ii <= 5; ii += 1)
			{
				SetLightOff(ii);
			}
		}
		//設置某個Light亮起
		public void SetLightOn(int index)
		{
			// A light counts as lit when its "On" child is active.
			var light = m_TakePhptpGameProgressBarRoot.Find("Light" + index + "/On");
			if(light != null)
			{
				light.gameObject.SetActive(true);
			}
		}

		//設置某個Light不亮
		public void SetLightOff(int index)
		{
			var light = m_TakePhptpGameProgressBarRoot.Find("Light" + index + "/On");
			if(light != null)
			{
				light.gameObject.SetActive(false);
			}			
		}

		/// <summary>
		/// 動態產生星星特效，從startPos飛到進度條上指定的Light位置
		/// </summary>
		public void CreateStarEffect(Vector3 startPos, int lightIndex)
		{
			// The star prefab is loaded from Resources and parented to the object tagged "Canvas",
			// then flies for 1.2 s to the world position of Light{lightIndex}, which must exist.
			var star =  GameObject.Instantiate(Resources.Load<Transform>("StarEffect"));
			var canvas = GameObject.FindGameObjectWithTag("Canvas");
			star.SetParent(canvas.transform);
			star.localScale = Vector3.one;
			star.position = startPos;

			Transform light = m_TakePhptpGameProgressBarRoot.Find("Light" + lightIndex);
			star.DOMove(light.position, 1.2f).OnComplete(() =>
			{
				// Particles stop emitting on arrival, and the star is destroyed 2 s later.
				star.GetComponent<Particle2DUGUI>().Stop(false);
				Destroy(star.gameObject, 2f);
			});
		}
	}
}
