/*
 * Drives the makeup screen's UI: a first tool bar, a second bar whose scroll content hosts one
 * icon panel at a time, corner buttons, a looping hand hint, a photo button, a skip button, tips
 * and a white screen flash. Awake caches the second bar's content, hides both bars and the sucker
 * icons, and greys out tool 4. ShowUI and ShowSecondBar slide the bars in under a block layer, and
 * HideSecondBar reverses ShowSecondBar and reports completion to the game view controller when the
 * sucker panel is mounted. The block layer is removed only inside tween completion callbacks or
 * after coroutine steps, so those tweens and coroutines must run to the end for input to be
 * released.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using JALTARIO;

namespace JALTARIO
{
    public class MakeupUIController : MonoBehaviour
    {
        public RectTransform btnHome;
        public RectTransform btnStore;
        public RectTransform btnMoregame;
        public RectTransform btnProgress;
        public RectTransform m_SkipBtn;
        public RectTransform firstBar;
        public RectTransform firstBar2;
        public RectTransform secondBar;
        /// <summary>
        /// Content transform of the second bar's scroll view; it hosts at most one panel, and only
        /// child 0 is ever moved out or checked.
        /// </summary>
        private RectTransform m_SecondContent;
        public RectTransform m_SuckerIcons;

        public RectTransform handTip;

        /// <summary>
        /// Looping hint sequence; it is killed before a new one is built, so only one hint
        /// animation runs at a time.
        /// </summary>
        private Sequence m_HandTipQue;

        /// <summary>
        /// Images whose sprites are filled in by Init from the loaded sprites, keyed by each
        /// entry's ImageName.
        /// </summary>
        public ImageInfo[] m_ImageList;

        public RectTransform m_TakePhotoBtn;
        public RectTransform m_TakePhotoBg;
        public RectTransform m_Tips;

        /// <summary>
        /// Full-screen image faded in and out by FlashWhiteScreen.
        /// </summary>
        public Image m_WhiteMask;

        void Awake()
        {
            // This path must exist under secondBar; every later second-bar method uses the result.
            m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
            firstBar.gameObject.SetActive(false);
            secondBar.gameObject.SetActive(false);
            // Tool 4 stays greyed out and undraggable until SetToolEnable(4) is called.
            SetToolDisable(4);
            m_SuckerIcons.gameObject.SetActive(false);
        }

        #region init
        public void Init()
        {
            for (int i = 0; i < m_ImageList.Length; ++i)
            {
                // Must run after the sprites are loaded, since each lookup uses the entry's
                // ImageName as the key.
                m_ImageList[i].m_Image.sprite = BasePageManager.loadedSprite[m_ImageList[i].ImageName];
            }
        }

        #endregion

        #region Tool Updates

        /// <summary>
        /// Expects children named "ToolN", "ToolN/Image" and "Circle/ImageN" under the first bar.
        /// It turns dragging on and restores full colour; SetToolDisable mirrors it with 0.5 grey.
        /// </summary>
        public void SetToolEnable(int toolIndex)
        {
            firstBar.Find("Tool" + toolIndex).GetComponent<UGUIDrag>().enabled = true;
            firstBar.Find("Tool" + toolIndex + "/Image").GetComponent<Image>().color = new Color(1, 1, 1, 1);
            firstBar.Find("Circle/Image" + toolIndex).GetComponent<Image>().color = new Color(1, 1, 1, 1);
            Transform icon = firstBar.Find("Tool" + toolIndex + "/Icon");
            // The Icon child is optional; the other three paths must exist or the call throws.
            if (icon != null)
            {
                icon.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            }
        }

        public void SetToolDisable(int toolIndex)
        {
            firstBar.Find("Tool" + toolIndex).GetComponent<UGUIDrag>().enabled = false;
            // Only RGB is halved, alpha stays 1, so the tool is dimmed, not faded.
            firstBar.Find("Tool" + toolIndex + "/Image").GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1);
            firstBar.Find("Circle/Image" + toolIndex).GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1);
            Transform icon = firstBar.Find("Tool" + toolIndex + "/Icon");
            if (icon != null)
            {
                icon.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1);
            }
        }

        #endregion

        #region Tool Unlock

        public void UnlockToolsAndDecoras()
        {
            UnlockToolIcons(m_SuckerIcons);
        }

        /// <summary>
        /// A null or destroyed transform is skipped by Unity's bool conversion. The true argument
        /// includes inactive children, so buttons on a hidden panel are unlocked too.
        /// </summary>
        void UnlockToolIcons(Transform icons)
        {
           
            if (icons)
            {
                ToolIconButton[] toolIconButtons = icons.GetComponentsInChildren<ToolIconButton>(true);
                foreach (ToolIconButton toolIconButton in toolIconButtons)
                {
                    toolIconButton.Unlock(false);
                }
            }
        }

        public void UnlockLevels()
        {
            BaseTool[] tools = firstBar.GetComponentsInChildren<BaseTool>(true);
            foreach (BaseTool tool in tools)
            {
                // Only tools whose shop type is Full_Level are unlocked; all other tools keep
                // their state.
                if (tool.iapShopType == IapPopUp.IapShopType.Full_Level)
                {
                    tool.Unlock();
                }
            }
        }

        #endregion

        #region Hand tips

        public void HideHandTip()
        {
            // Kill(false) stops the loop without jumping to its end state.
            m_HandTipQue.Kill(false);
            handTip.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each loop fades in over 0.2s, moves over `during` with OutSine, fades out over 0.2s and
        /// pauses 0.2s. With during 1, one pass lasts 1.6s. With -1 loops and Restart it repeats
        /// from startPos until HideHandTip or another ShowHandTip kills it.
        /// </summary>
        public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
        {
            m_HandTipQue.Kill(false);
            handTip.gameObject.SetActive(true);
            // Opaque white is set before the fade tween, so each shown hint starts from a known
            // colour.
            handTip.GetComponentInChildren<Image>().color = Color.white;
            handTip.position = startPos;
            // Moving it to the last sibling draws the hand above the other UI under the same
            // parent.
            handTip.transform.SetAsLastSibling();
            m_HandTipQue = DOTween.Sequence();
            m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
            m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
            m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
            m_HandTipQue.AppendInterval(0.2f);
            m_HandTipQue.SetLoops(-1, LoopType.Restart);
            m_HandTipQue.Play();
        }

        #endregion

        #region Show Button

        /// <summary>
        /// Coroutine that must be started with StartCoroutine. It shifts up to six bar children
        /// left, slides the bar in to x 85, slides each child back in turn, releases the block,
        /// then drops the top buttons.
        /// </summary>
        public IEnumerator ShowUI(float delay = 0f)
        {
            BlockLayer.Show("BlockLayer2");

            firstBar.gameObject.SetActive(true);
            // Starts at 1 and stops below 7, so child 0 never moves and at most children 1 to 6
            // are animated.
            for (int i = 1; i < firstBar.childCount && i < 7; i++)
            {
                RectTransform child = firstBar.GetChild(i) as RectTransform;
                Vector2 pos = child.anchoredPosition;
                // The -200 offset here is undone by the +200 tween in the second loop, so children
                // end where they started.
                pos.x -= 200;
                child.anchoredPosition = pos;
            }
            yield return new WaitForSeconds(0.4f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");

            // WaitForCompletion holds the coroutine until the bar's 0.4s slide has finished.
            yield return firstBar.DOAnchorPosX(85f, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();

            yield return new WaitForSeconds(0.05f);
            for (int i = 1; i < firstBar.childCount && i < 7; i++)
            {
                RectTransform child = firstBar.GetChild(i) as RectTransform;
                child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/button_common");
                yield return new WaitForSeconds(0.1f);
            }
            // The last child tween lasts 0.25s but the wait is 0.1s, so the block is removed while
            // that tween is still playing.
            BlockLayer.Remove();

            yield return new WaitForSeconds(0.25f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
            // Store and home drop to y -60, more-games to -170, with start times staggered by 0,
            // 0.1 and 0.2s.
            btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
            btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
            btnMoregame.DOAnchorPosY(-170, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.2f);
        }

        public void ShowProgressBtn()
        {
        }

        public void HideProgressBtn()
        {
        }

        #endregion

        #region bar show

        /// <summary>
        /// Slides the bar off to x -90 but leaves it active.
        /// </summary>
        public void HideFirstBar()
        {
            firstBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
            firstBar.DOAnchorPosX(-90f, 0.4f).SetEase(Ease.InBack).OnComplete(delegate ()
            {
            });
        }

        public void ShowSuckerSecondBar()
        {
            ShowSecondBar(m_SuckerIcons);
        }

        /// <summary>
        /// Unlike ShowUI, this slides the bar in with no block layer and no child animation.
        /// </summary>
        public void ShowFristBar()
        {
            firstBar.gameObject.SetActive(true);
            firstBar.DOAnchorPosX(85f, 0.4f).SetEase(Ease.OutBack);
        }

        public void ShowFristBar2()
        {
            firstBar2.gameObject.SetActive(true);
            firstBar2.DOAnchorPosX(85f, 0.4f).SetEase(Ease.OutBack);
        }

        /// <summary>
        /// Timeline: at 0s the block is shown and the old panel detached. From 0.4s to 0.8s the
        /// first bar leaves. From 1.0s to 1.4s the second bar enters and releases the block. From
        /// 1.4s to 2.15s the panel drops into place.
        /// </summary>
        public void ShowSecondBar(RectTransform bar)
        {
            BlockLayer.Show("BlockLayer2");

            // Clearing first keeps the new panel as the only child, at index 0, which
            // HideSecondBar checks.
            ClearSecondBarContent();
            firstBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.4f);
            firstBar.DOAnchorPosX(-90f, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(delegate ()
            {
            });
            secondBar.gameObject.SetActive(true);
            bar.gameObject.SetActive(true);
            // SetParent keeps world position by default, so scale and anchored position are reset
            // right after.
            bar.SetParent(m_SecondContent);
            bar.localScale = Vector3.one;
            // The panel starts half its height up, then tweens to 0. For example, height 600
            // starts at y 300.
            bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
            // Content height matches the panel height and the scroll is reset to the top position.
            m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
            m_SecondContent.anchoredPosition = Vector2.zero;
            secondBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 1);
            secondBar.DOAnchorPosX(85f, 0.4f).SetDelay(1f).SetEase(Ease.OutBack).OnComplete(delegate ()
            {
                BlockLayer.Remove();
            });
            bar.DOKill(false);
            bar.DOAnchorPosY(0f, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
        }

        /// <summary>
        /// Reverses ShowSecondBar. The second bar leaves from 0.4s to 0.8s and is deactivated, then
        /// the first bar returns from 0.9s to 1.3s and releases the block. The mounted panel stays
        /// under the content until the next ClearSecondBarContent.
        /// </summary>
        public void HideSecondBar()
        {
            BlockLayer.Show("BlockLayer2");
            secondBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.4f);
            secondBar.DOAnchorPosX(-120f, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(delegate ()
            {
                secondBar.gameObject.SetActive(false);
            });
            firstBar.gameObject.SetActive(true);
            firstBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.9f);
            firstBar.DOAnchorPosX(85f, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(delegate ()
            {
                BlockLayer.Remove();

                // GetChild(0) needs a mounted panel; after any ShowSecondBar one remains, since
                // hiding does not detach it.
                if (m_SecondContent.GetChild(0) == m_SuckerIcons)
                {
                    MakeupPageManager.Instance.gameViewController.Tool3Complete();
                }
            });
        }

        /// <summary>
        /// Moves child 0 back under this controller, parks it far off at (2000, 2000) and hides it.
        /// Empty content is left as is.
        /// </summary>
        void ClearSecondBarContent()
        {
            if (m_SecondContent.childCount > 0)
            {
                RectTransform child = m_SecondContent.GetChild(0) as RectTransform;
                child.SetParent(transform);
                child.anchoredPosition = new Vector2(2000f, 2000f);
                child.gameObject.SetActive(false);
            }
        }

        #endregion

        #region pop ups

        public void ShowProgressPopup(Transform btn)
        {
            BasePopUp.Show<CheckListPopup>("MakeupChecklistPopup", btn, null);
        }
        public void ShowProgressChangeAnim()
        {
            btnProgress.DOKill();
            btnProgress.localRotation = Quaternion.identity;
            // Rotation is reset first so each spin starts from zero. FastBeyond360 makes the full
            // 360 turn animate instead of being treated as no change. The end callback snaps back
            // to identity.
            btnProgress.DOLocalRotate(new Vector3(0, 0, 360), 1, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).OnComplete((() =>
            {
                btnProgress.localRotation = Quaternion.identity;
            }));
        }

        public void ShowMakeHairPopup(Transform btn)
        {
            BasePopUp.Show<MakeHairPopup>("MakeHairPopup", btn, null);
        }

        public void ShowMakeRingPopup(Transform btn)
        {
            BasePopUp.Show<MakeRingPopup>("MakeRingPopup", btn, null);
        }

        public void ShowDecorateCoffeePopup(Transform btn)
        {
            BasePopUp.Show<DecorateCoffeePopup>("DecorateCoffeePopup", btn, null);
        }

        public void ShowBtns()
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
            // Grows to full size over 0.2s; HideBtns shrinks to zero over the same time with the
            // default ease.
            btnStore.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutBack);
            btnMoregame.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutBack);
            btnHome.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutBack);
        }

        public void HideBtns()
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
            btnStore.DOScale(Vector3.zero, 0.2f);
            btnMoregame.DOScale(Vector3.zero, 0.2f);
            btnHome.DOScale(Vector3.zero, 0.2f);
        }

        #endregion

        #region Tools

        /// <summary>
        /// Tool showIndex is activated, shifted 200 left and slid back over 0.5s. Tool hideIndex is
        /// deactivated at once. Both must exist under the first bar.
        /// </summary>
        public void ShowTool(int showIndex, int hideIndex)
        {
            Transform toolShow = firstBar.Find("Tool" + showIndex);
            toolShow.gameObject.SetActive(true);
            RectTransform child = toolShow as RectTransform;
            Vector2 pos = child.anchoredPosition;
            pos.x -= 200;
            child.anchoredPosition = pos;
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
            child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.5f).SetEase(Ease.OutBack);
            firstBar.Find("Tool" + hideIndex).gameObject.SetActive(false);
        }

        #endregion

        public void ShowTakePhotoBtn()
        {
            // The button rises to (0, 210) and takes clicks again. The background fades from
            // transparent to opaque over 0.5s.
            m_TakePhotoBtn.DOAnchorPos(new Vector2(0, 210f), 0.4f).SetEase(Ease.OutBack);
            m_TakePhotoBtn.GetComponent<Graphic>().raycastTarget = true;

            m_TakePhotoBg.gameObject.SetActive(true);
            m_TakePhotoBg.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            m_TakePhotoBg.GetComponent<Image>().DOFade(1, 0.5f);
        }

        public void HideTakePhotoBg()
        {
            m_TakePhotoBg.gameObject.SetActive(false);
        }

        public void HideTakePhotoBtn()
        {
            // Moves the button to (0, -100) and stops clicks; the background is hidden only by
            // HideTakePhotoBg.
            m_TakePhotoBtn.DOAnchorPos(new Vector2(0, -100f), 0.4f).SetEase(Ease.OutBack);
            m_TakePhotoBtn.GetComponent<Graphic>().raycastTarget = false;
        }

        /// <summary>
        /// Starts the flash on this component; other callers may instead start FlashWhiteScreen on
        /// their own component.
        /// </summary>
        public void FlashScreen(float fadeInTime = 0.8f, float fadeOutTime = 0.8f)
        { 
            StartCoroutine(FlashWhiteScreen(fadeInTime, fadeOutTime)); 
        }

        public IEnumerator FlashWhiteScreen(float fadeInTime = 0.8f, float fadeOutTime = 0.8f)
        {
            m_WhiteMask.gameObject.SetActive(true);
            // Exactly 0 makes the mask opaque at once with no wait. For example,
            // FlashWhiteScreen(0, 1) goes white instantly, fades out over 1s, then deactivates the
            // mask.
            if (fadeInTime == 0)
            { 
                m_WhiteMask.color = new Color (1,1,1,1);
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

        #region Skip Iintro

        public void ShowSkipBtn(UnityEngine.Events.UnityAction onClick)
        {
            // Only the latest callback answers a click.
            m_SkipBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            // Raycasts are turned on only after the 0.7s grow, so the button ignores clicks while
            // it scales up.
            m_SkipBtn.GetComponent<Button>().onClick.AddListener(onClick);
            m_SkipBtn.DOScale(1, 0.7f).SetEase(Ease.OutBack).OnComplete(delegate ()
            {
                m_SkipBtn.GetComponent<Graphic>().raycastTarget = true;
            });
        }

        public void HideSkipBtn()
        {
            m_SkipBtn.DOKill(false);
            // Raycasts go off at once, so the button cannot be clicked while it shrinks over
            // 0.75s.
            m_SkipBtn.GetComponent<Graphic>().raycastTarget = false;
            m_SkipBtn.DOScale(0f, 0.75f).SetEase(Ease.InBack).OnComplete(delegate ()
            {
            });
        }

        public void ShowTips(Vector3 startPos, Vector3 toPos, float tweenTime, int loopCount)
        {
            m_Tips.gameObject.SetActive(true);
            m_Tips.anchoredPosition = startPos;
            // The Vector3 arguments drop z when assigned as anchored positions. The tips hide
            // after all loops finish; with loopCount 3 and tweenTime 0.5 that is after 1.5s, while
            // -1 loops forever and never hides.
            m_Tips.DOAnchorPos(toPos, tweenTime).SetEase(Ease.OutCubic).SetLoops(loopCount).OnComplete((() =>
            {
                m_Tips.gameObject.SetActive(false);
            }));
        }

        public void HideTips()
        {
            m_Tips.gameObject.SetActive(false);
        }

        #endregion
    }
}
