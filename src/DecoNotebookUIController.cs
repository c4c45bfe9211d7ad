/*
 * Drives the animated side panels of a decorating notebook screen with DOTween. A first bar of
 * tool buttons slides in from the left, and a second bar shows one content panel (the seal icons)
 * after moving it into its scroll content. ShowUI is a coroutine that staggers the first bar's
 * children in and then drops the top buttons. ShowSecondBar and the HideSecondBar overloads swap
 * the bars on overlapping delays, holding a block layer until the deciding tween finishes. Awake
 * must run first, because it hides both bars and caches the scroll content the swap methods
 * reparent into.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JALTARIO
{
    public class DecoNotebookUIController : MonoBehaviour
    {
        [SerializeField] public RectTransform btnHome;
        [SerializeField] public RectTransform btnStore;
        [SerializeField] public RectTransform btnMoregame;
        [SerializeField] public RectTransform btnProgress;
        [SerializeField] public RectTransform firstBar;
        [SerializeField] public RectTransform secondBar;
        /// <summary>
        /// Scroll content under the second bar, found by path in Awake. ShowSecondBar expects it to
        /// hold one panel at a time, because ClearSecondBarContent moves out only child 0 before
        /// the next panel is added.
        /// </summary>
        private RectTransform m_SecondContent;
        [SerializeField] public RectTransform m_SealIcons;
        [SerializeField] public Image m_WhiteMask;


        private void Awake()
        {
            firstBar.gameObject.SetActive(false);
            secondBar.gameObject.SetActive(false);
            // If this path is renamed in the prefab, Find yields null and the cast keeps it null,
            // so ShowSecondBar and HideSecondBar(bool) throw when they use it.
            m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
            // The seal icons start hidden and are shown only when ShowSecondBar moves them into
            // the second bar.
            m_SealIcons.gameObject.SetActive(false);
        }

        public void UnlockToolsAndDecoras()
        {
            UnlockToolIcons(m_SealIcons);
        }
        
        /// <summary>
        /// Calls Unlock(false) on every ToolIconButton under the given transform, inactive ones
        /// included because of the true argument. A null or destroyed transform converts to false
        /// in Unity, so nothing happens.
        /// </summary>
        private void UnlockToolIcons(Transform icons)
        {
            if (icons)
            {
                ToolIconButton[] toolIcons = icons.GetComponentsInChildren<ToolIconButton>(true);
                foreach (var toolIcon in toolIcons)
                {
                    toolIcon.Unlock(false);
                }
            }
        }
        
        /// <summary>
        /// Unlocks only the BaseTool components under the first bar, inactive ones included, whose
        /// shop type is Full_Level. All other tools keep their state.
        /// </summary>
        public void UnlockLevels()
        {
            BaseTool[] btns = firstBar.GetComponentsInChildren<BaseTool>(true);
            foreach (var i in btns)
            {
                if (i.iapShopType == IapPopUp.IapShopType.Full_Level)
                    i.Unlock();
            }
        }
        public void Init()
        {
        }
        

        /// <summary>
        /// Coroutine; the caller must run it with StartCoroutine. Input stays blocked from the
        /// start until every first-bar child has begun its slide.
        /// </summary>
        public IEnumerator ShowUI()
        {
            BlockLayer.Show("BlockLayer2");
            firstBar.gameObject.SetActive(true);
            // The loop starts at 1, so child 0 never moves, and the break at 7 caps it at children
            // 1 to 6. With 10 children, only indices 1 to 6 shift. They are pushed 200 units left
            // so the second loop can slide them back to their authored x.
            for (int i = 1; i < firstBar.childCount; i++)
            {
                if (i >= 7) break;
                RectTransform child = firstBar.GetChild(i) as RectTransform;
                var p = child.anchoredPosition;
                p.x -= 200f;
                child.anchoredPosition = p;
            }
            yield return new WaitForSeconds(0.1f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0, true);
            // WaitForCompletion suspends the coroutine until the bar's 0.4 s slide to x 85 has
            // finished, so the children only start once the bar is in place.
            yield return firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
            yield return new WaitForSeconds(0.05f);
            for (int i = 1; i < firstBar.childCount; i++)
            {
                if (i >= 7) break;
                RectTransform child = firstBar.GetChild(i) as RectTransform;
                // The target is read from the shifted position, so adding 200 returns each child
                // to its authored x. These tweens are not awaited; each child starts 0.1 s after
                // the previous one.
                child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
                yield return new WaitForSeconds(0.1f);
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/button_common", 1, 0, true);
            }
            // Input is unblocked before the top buttons drop, so they can be tapped during their
            // own tween.
            BlockLayer.Remove(0f);
            yield return new WaitForSeconds(0.25f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0, true);
            // This drop is the same as ShowTopButton: Store, then Home 0.1 s later, then Moregame
            // 0.2 s later to a lower y of -170.
            btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
            btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
            btnMoregame.DOAnchorPosY(-170, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.2f, true);
        }

        public void ShowTopButton()
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0, true);
            btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
            btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
            btnMoregame.DOAnchorPosY(-170, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.2f, true);
        }
        
        /// <summary>
        /// DOKill(false) stops any running tween on the bar without completing it, so a
        /// half-finished slide-in cannot fight this slide-out. The bar stays active, parked at x
        /// -90.
        /// </summary>
        public void HideFirstBar()
        {
            firstBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0, true);
            firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
            {
            });
        }
        /// <summary>
        /// Scales the four top buttons to zero over 0.2 s; nothing in this class scales them back
        /// up.
        /// </summary>
        public void HideBtns()
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0, true);
            btnProgress.DOScale(Vector3.zero, 0.2f);
            btnStore.DOScale(Vector3.zero, 0.2f);
            btnMoregame.DOScale(Vector3.zero, 0.2f);
            btnHome.DOScale(Vector3.zero, 0.2f);
        }

        public void ShowChecklistPopup(Transform btn)
        {
            BasePopUp.Show<CheckListPopup>("PartyDecCheckListPopup", btn, null);
        }

        /// <summary>
        /// Killing the tween and resetting rotation first makes repeated calls restart the spin
        /// from zero instead of stacking. The OnComplete reset makes the final full turn land
        /// exactly on identity.
        /// </summary>
        public void ShowProgressChangeAnim()
        {
            btnProgress.DOKill(false);
            btnProgress.localRotation = Quaternion.identity;
            btnProgress.DOLocalRotate(Vector3.forward*360, 1, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).OnComplete(() =>
            {
                btnProgress.localRotation = Quaternion.identity;
            });
        }

        /// <summary>
        /// Only type 0 maps to a panel; any other value does nothing.
        /// </summary>
        public void ShowSecondBar(int type)
        {
            switch (type)
            {
                case 0:
                    ShowSecondBar(m_SealIcons);
                    break;
            }
        }
        /// <summary>
        /// Timeline: the first bar leaves between 0.4 and 0.8 s, the second bar arrives between 1.0
        /// and 1.4 s and unblocks input, and then the panel slides down between 1.4 and 2.15 s.
        /// </summary>
        public void ShowSecondBar(RectTransform bar)
        {
            BlockLayer.Show("BlockLayer2");
            
            // Moves any previous panel out first, so the content ends up holding only the new
            // panel and its height matches it.
            ClearSecondBarContent();

            firstBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.3f, true);
            firstBar.DOAnchorPosX(-90, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
            {
            });
            
            secondBar.gameObject.SetActive(true);
            bar.gameObject.SetActive(true);
            // SetParent keeps the world position by default, which can change the panel's local
            // scale. Scale and position are therefore set explicitly right after.
            bar.SetParent(m_SecondContent);
            bar.localScale = Vector3.one;
            // The panel starts raised by half its height and drops to y 0. For example, a height
            // of 400 gives a start at y 200.
            bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
            // Sizes the content to the panel's height and resets the scroll position, so the
            // scroll range equals the panel.
            m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x,bar.sizeDelta.y);
            m_SecondContent.anchoredPosition = Vector2.zero;
            
            secondBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.9f, true);
            secondBar.DOAnchorPosX(85, 0.4f).SetDelay(1f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                BlockLayer.Remove(0f);
            });
            
            bar.DOKill(false);
            bar.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
        }

        /// <summary>
        /// Leaves the current panel inside the content and does not bring the first bar back. Input
        /// is unblocked when the slide-out ends at 0.8 s.
        /// </summary>
        public void HideSecondBar()
        {
            BlockLayer.Show("BlockLayer2");
            
            secondBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.4f, true);
            secondBar.DOAnchorPosX(-120, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
            {
                secondBar.gameObject.SetActive(false);
                BlockLayer.Remove(0f);
            });
        }
        /// <summary>
        /// When showFirstBar is true, input is unblocked by the first bar's arrival at 1.3 s
        /// instead of the second bar's exit at 0.8 s.
        /// </summary>
        public void HideSecondBar(bool showFirstBar)
        {
            BlockLayer.Show("BlockLayer2");
            
            secondBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.4f, true);
            secondBar.DOAnchorPosX(-120, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
            {
                secondBar.gameObject.SetActive(false);
                if (!showFirstBar)
                {
                    BlockLayer.Remove(0f);
                }

                // The completion logic runs only when the panel just closed is the seal icons.
                if (m_SecondContent.childCount == 1)
                {
                    Transform child = m_SecondContent.GetChild(0);
                    if (child == m_SealIcons)
                    {
                        DecoNotebookPageManager.Instance.viewController.ZoomOut();
                        // The STEP_3 flag makes the particle effect, the level-complete check and
                        // the sound happen only the first time. Later closes only zoom out.
                        if (!DecoNotebookPageManager.Instance.STEP_3)
                        {
                            DecoNotebookPageManager.Instance.STEP_3 = true;
                            DecoNotebookPageManager.Instance.quanpingParticle.Play();
                            DecoNotebookPageManager.Instance.CheckLevelComplete(true);
                            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic", 1, 0, true);
                        }
                    }
                }
            });
            
            if (showFirstBar)
            {
                firstBar.gameObject.SetActive(true);
                firstBar.DOKill(false);
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.9f, true);
                firstBar.DOAnchorPosX(85, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    BlockLayer.Remove(0f);
                });
            }
        }
        
        /// <summary>
        /// Moves child 0 back under this controller, parks it far off-screen and deactivates it, so
        /// it can be shown again by a later ShowSecondBar.
        /// </summary>
        private void ClearSecondBarContent()
        {
            if (m_SecondContent.childCount > 0)
            {
                RectTransform child = m_SecondContent.GetChild(0) as RectTransform;
                child.SetParent(transform);
                child.anchoredPosition = new Vector2(2000, 2000);
                child.gameObject.SetActive(false);
            }
        }

        #region Actions
        public void ShowDecoaLightPopup(Transform btn)
        {
            BasePopUp.Show<Puzzle4Popup>("Puzzle4Popup", btn, null);
        }
        
        public StarGamePopup ShowStarGamePopup(Transform btn)
        {
            return BasePopUp.Show<StarGamePopup>("StarGamePopup", btn, null);
        }
        
        public void ShowDecoratePosterPopup(Transform btn)
        {
            BasePopUp.Show<DecoratePosterPopup>("DecoratePosterPopup", btn, null);
        }
        
        public void ShowCutPopup(Transform btn)
        {
            BasePopUp.Show<CutPopup>("CutPopup", btn, null);
        }
        #endregion

        #region FX
        /// <summary>
        /// Coroutine. A fadeInTime of 0 sets the mask fully opaque at once. Otherwise each wait
        /// matches its fade, so the default takes 1.6 s before the mask is hidden again.
        /// </summary>
        public IEnumerator FlashWhiteScreen(float fadeInTime = 0.8f, float fadeOutTime = 0.8f)
        {
            m_WhiteMask.gameObject.SetActive(true);
            if(fadeInTime == 0f)
                m_WhiteMask.color = new Color(1, 1, 1, 1);
            else
            {
                m_WhiteMask.DOFade(1, fadeInTime);
                yield return new WaitForSeconds(fadeInTime);
            }

            m_WhiteMask.DOFade(0, fadeOutTime);
            yield return new WaitForSeconds(fadeOutTime);
            m_WhiteMask.gameObject.SetActive(false);
        }
        #endregion
        

        #region Tools
        /// <summary>
        /// Prefers UGUIDrag and falls back to UITouchScale only when there is none. If neither
        /// exists, nothing changes. The child "Tool"+index must exist, or GetComponent throws. For
        /// example, index 2 touches "Tool2", "Tool2/DragTarget" and "Circle/Image2".
        /// </summary>
        public void SetToolEnable(int toolIndex)
        {
            UGUIDrag dragTool = firstBar.Find("Tool"+toolIndex).GetComponent<UGUIDrag>();
            if (dragTool!=null)
            {
                firstBar.Find("Tool"+toolIndex).GetComponent<UGUIDrag>().enabled = true;
                firstBar.Find("Tool"+toolIndex+"/DragTarget").GetComponent<Image>().color=new Color(1,1,1,1);
                firstBar.Find("Circle/Image"+toolIndex).GetComponent<Image>().color=new Color(1,1,1,1);
            }
            else
            {
                UITouchScale touchScale = firstBar.Find("Tool"+toolIndex).GetComponent<UITouchScale>();
                if (touchScale!=null)
                {
                    firstBar.Find("Tool"+toolIndex).GetComponent<UITouchScale>().enabled = true;
                    firstBar.Find("Tool"+toolIndex+"/DragTarget").GetComponent<Image>().color=new Color(1,1,1,1);
                    firstBar.Find("Circle/Image"+toolIndex).GetComponent<Image>().color=new Color(1,1,1,1);
                }
            }
            
        }
        /// <summary>
        /// Mirrors SetToolEnable, disabling the same component and tinting both images half grey
        /// instead of white.
        /// </summary>
        public void SetToolDisable(int toolIndex)
        {
            UGUIDrag dragTool = firstBar.Find("Tool"+toolIndex).GetComponent<UGUIDrag>();
            if (dragTool!=null)
            {
                firstBar.Find("Tool"+toolIndex).GetComponent<UGUIDrag>().enabled = false;
                firstBar.Find("Tool"+toolIndex+"/DragTarget").GetComponent<Image>().color=new Color(0.5f,0.5f,0.5f,1);
                firstBar.Find("Circle/Image"+toolIndex).GetComponent<Image>().color=new Color(0.5f,0.5f,0.5f,1);
            }
            else
            {
                UITouchScale touchScale = firstBar.Find("Tool" + toolIndex).GetComponent<UITouchScale>();
                if (touchScale!=null)
                {
                    firstBar.Find("Tool"+toolIndex).GetComponent<UITouchScale>().enabled = false;
                    firstBar.Find("Tool"+toolIndex+"/DragTarget").GetComponent<Image>().color=new Color(0.5f,0.5f,0.5f,1);
                    firstBar.Find("Circle/Image"+toolIndex).GetComponent<Image>().color=new Color(0.5f,0.5f,0.5f,1);
                }
            }
            
        }
        
        /// <summary>
        /// Uses the same 200-unit left offset and slide-back as ShowUI. The other tool is hidden at
        /// once without animation. If both indices are equal, the tool ends hidden because
        /// deactivation comes last.
        /// </summary>
        public void ShowTool(int showIndex,int hideIndex)
        {
            Transform tool = firstBar.Find("Tool" + showIndex);
            tool.gameObject.SetActive(true);
            RectTransform showTool = tool as RectTransform;
            var p = showTool.anchoredPosition;
            p.x -= 200;
            showTool.anchoredPosition = p;
            
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0, true);
            showTool.DOAnchorPosX(showTool.anchoredPosition.x + 200, 0.5f).SetEase(Ease.OutBack);
            firstBar.Find("Tool" + hideIndex).gameObject.SetActive(false);
        }
        #endregion
    }
}
