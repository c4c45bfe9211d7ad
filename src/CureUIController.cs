/*
 * Runs a Unity UI screen with two slide-in tool bars, three top buttons, a hint marker and a white
 * flash overlay, animated with DOTween and with sounds played through AudioManager. Awake hides
 * both bars and every deco panel, and caches the second bar's scroll content. ShowUI slides the
 * first bar in, brings its children in one by one, then drops the top buttons. ShowSecondBar moves
 * one deco panel into the cached content while the first bar slides away, and HideSecondBar
 * reverses this, can bring the first bar back, and can finish the level step. BlockLayer is shown
 * when each transition starts and removed when it ends, and first-bar tools are found by the child
 * names "Tool<n>" and "Circle/Image<n>".
 */
namespace JALTARIO
{
    using DG.Tweening;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// All public RectTransform and Image fields must be assigned in the Inspector; m_SecondContent
    /// is the only field set in code, from secondBar's hierarchy in Awake.
    /// </summary>
    public class CureUIController : MonoBehaviour
    {
        public RectTransform btnHome;
        public RectTransform btnMoregame;
        public RectTransform btnStore;
        public RectTransform firstBar;
        public RectTransform secondBar;
        /// <summary>
        /// Holds at most one deco panel at a time, because ClearSecondBarContent moves the current
        /// child out before ShowSecondBar parents a new one.
        /// </summary>
        private RectTransform m_SecondContent;
        /// <summary>
        /// Index 0 is the panel that ShowSecondBar(0) opens and that HideSecondBar(bool) checks to
        /// finish the step.
        /// </summary>
        public RectTransform[] m_SecondDecoIcons;
        public RectTransform m_Tips;
        public Image m_WhiteMask;

        private void Awake()
        {
            this.firstBar.gameObject.SetActive(false);
            this.secondBar.gameObject.SetActive(false);
            // Find returns null when the path is missing, and ShowSecondBar, HideSecondBar and
            // ClearSecondBarContent all use this field, so the path must exist under secondBar.
            this.m_SecondContent = this.secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
            RectTransform[] mSecondDecoIcons = this.m_SecondDecoIcons;
            int index = 0;
            // Every deco panel starts inactive, so no panel is visible until ShowSecondBar
            // activates it.
            while (true)
            {
                if (index >= mSecondDecoIcons.Length)
                {
                    return;
                }
                mSecondDecoIcons[index].gameObject.SetActive(false);
                index++;
            }
        }

        public void UnlockToolsAndDecoras()
        {
            RectTransform[] mSecondDecoIcons = this.m_SecondDecoIcons;
            int index = 0;
            while (true)
            {
                if (index >= mSecondDecoIcons.Length)
                {
                    return;
                }
                this.UnlockToolIcons(mSecondDecoIcons[index]);
                index++;
            }
        }

        /// <summary>
        /// Unity's bool conversion skips null or destroyed entries, and includeInactive true
        /// reaches buttons inside the panels that Awake deactivated.
        /// </summary>
        private void UnlockToolIcons(Transform icons)
        {
            if (icons)
            {
                ToolIconButton[] iconButtons = icons.GetComponentsInChildren<ToolIconButton>(true);
                int index = 0;
                while (true)
                {
                    if (index >= iconButtons.Length)
                    {
                        break;
                    }
                    iconButtons[index].Unlock(false);
                    index++;
                }
            }
        }

        /// <summary>
        /// Only BaseTool components whose iapShopType is Full_Level are unlocked, inactive ones
        /// included; other tools on the first bar keep their state.
        /// </summary>
        public void UnlockLevels()
        {
            BaseTool[] componentsInChildren = this.firstBar.GetComponentsInChildren<BaseTool>(true);
            int index = 0;
            while (true)
            {
                if (index >= componentsInChildren.Length)
                {
                    return;
                }
                BaseTool tool = componentsInChildren[index];
                if (tool.iapShopType == IapPopUp.IapShopType.Full_Level)
                {
                    tool.Unlock();
                }
                index++;
            }
        }

        /// <summary>
        /// Tools 3, 4 and 5 start greyed out with input off until SetToolEnable is called with
        /// their index, so children Tool3 to Tool5 and Circle/Image3 to Image5 must exist.
        /// </summary>
        public void Init()
        {
            this.SetToolDisable(3);
            this.SetToolDisable(4);
            this.SetToolDisable(5);
        }

        public IEnumerator ShowUI()
        {
            BlockLayer.Show("BlockLayer2");
            this.firstBar.gameObject.SetActive(true);
            // Children 1 to 6 shift 200 units left so they can pop back in; child 0 is skipped.
            // For example, with 9 children, indices 1 to 6 move and 7 and 8 stay put.
            for (int index = 1; index < this.firstBar.childCount && index < 7; index++)
            {
                RectTransform item = this.firstBar.GetChild(index) as RectTransform;
                Vector2 position = item.anchoredPosition;
                position.x -= 200f;
                item.anchoredPosition = position;
            }
            yield return new WaitForSeconds(0.1f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0f, true);
            // The bar slides to x = 85, the on-screen position that ShowFirstBar and ShowSecondBar
            // also use, and the coroutine waits for that tween to finish.
            Tweener barAnimation = this.firstBar.DOAnchorPosX(85f, 0.4f, false);
            barAnimation.SetEase(Ease.OutBack);
            yield return barAnimation.WaitForCompletion();
            yield return new WaitForSeconds(0.05f);
            int i = 1;
            // The same index bounds as the shifting loop return each moved child to its first x by
            // adding 200. The 0.1 s wait staggers them, with one click sound per child.
            while (i < this.firstBar.childCount && i < 7)
            {
                RectTransform child = this.firstBar.GetChild(i) as RectTransform;
                Tweener childAnimation = child.DOAnchorPosX(child.anchoredPosition.x + 200f, 0.25f, false);
                childAnimation.SetEase(Ease.OutBack);
                yield return new WaitForSeconds(0.1f);
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/button_common", 1f, 0f, true);
                i++;
            }
            // Input is unblocked as soon as the last child starts moving. The following 0.25 s
            // wait equals one child tween, so the top buttons drop after it ends.
            BlockLayer.Remove(0f);
            yield return new WaitForSeconds(0.25f);
            this.ShowTopButton();
        }

        /// <summary>
        /// Store and home drop to y = -60 and more-games drops to y = -170, started 0 s, 0.1 s and
        /// 0.2 s apart.
        /// </summary>
        public void ShowTopButton()
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0f, true);
            Tweener storeAnimation = this.btnStore.DOAnchorPosY(-60f, 0.2f, false);
            storeAnimation.SetEase(Ease.OutBack);
            Tweener homeAnimation = this.btnHome.DOAnchorPosY(-60f, 0.2f, false);
            homeAnimation.SetDelay(0.1f);
            homeAnimation.SetEase(Ease.OutBack);
            Tweener moregameAnimation = this.btnMoregame.DOAnchorPosY(-170f, 0.2f, false);
            moregameAnimation.SetDelay(0.2f);
            moregameAnimation.SetEase(Ease.OutBack);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.2f, true);
        }

        public void ShowFirstBar()
        {
            // Killing running tweens first keeps an unfinished slide from fighting the new one.
            this.firstBar.DOKill(false);
            this.firstBar.gameObject.SetActive(true);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0f, true);
            Tweener animation = this.firstBar.DOAnchorPosX(85f, 0.4f, false);
            animation.SetEase(Ease.InBack);
            animation.OnComplete(() => {
            });
        }

        /// <summary>
        /// The bar slides off to x = -90 but stays active. ShowFirstBar can slide it back without
        /// reactivating anything.
        /// </summary>
        public void HideFirstBar()
        {
            this.firstBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0f, true);
            Tweener animation = this.firstBar.DOAnchorPosX(-90f, 0.4f, false);
            animation.SetEase(Ease.InBack);
            animation.OnComplete(() => {
            });
        }

        public void HideBtns()
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0f, true);
            this.btnStore.DOScale(Vector3.zero, 0.2f);
            this.btnMoregame.DOScale(Vector3.zero, 0.2f);
            this.btnHome.DOScale(Vector3.zero, 0.2f);
        }

        /// <summary>
        /// Each popup helper passes btn to BasePopUp.Show with a prefab name. This helper and
        /// ShowCombHairPopup drop the returned popup, while the others return it so callers can set
        /// it up.
        /// </summary>
        public void ShowChecklistPopup(Transform btn)
        {
            BasePopUp.Show<CheckListPopup>("BakeryCheckListPopup", btn, null);
        }

        /// <summary>
        /// Only type 0 is handled, and other values do nothing. After showing panel 0, its
        /// ToggleGroup is cleared and its first child's Toggle is switched on, so that child must
        /// carry a Toggle.
        /// </summary>
        public void ShowSecondBar(int type)
        {
            if (type == 0)
            {
                this.ShowSecondBar(this.m_SecondDecoIcons[0]);
                this.m_SecondDecoIcons[0].GetComponent<ToggleGroup>().SetAllTogglesOff();
                this.m_SecondDecoIcons[0].GetChild(0).GetComponent<Toggle>().isOn = true;
            }
        }

        /// <summary>
        /// Timeline: the first bar leaves at 0.4 s and is gone by 0.8 s, the second bar enters at
        /// 1.0 s and arrives at 1.4 s, which lifts BlockLayer, and the panel then rises into place
        /// over 0.75 s.
        /// </summary>
        public void ShowSecondBar(RectTransform bar)
        {
            BlockLayer.Show("BlockLayer2");
            // Clearing comes before reparenting so the content keeps only the new panel.
            // HideSecondBar's childCount == 1 check depends on that.
            this.ClearSecondBarContent();
            this.firstBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.3f, true);
            Tweener firstBarAnimation = this.firstBar.DOAnchorPosX(-90f, 0.4f, false);
            firstBarAnimation.SetDelay(0.4f);
            firstBarAnimation.SetEase(Ease.InBack);
            firstBarAnimation.OnComplete(() => {
            });
            this.secondBar.gameObject.SetActive(true);
            bar.gameObject.SetActive(true);
            bar.SetParent(this.m_SecondContent);
            // SetParent keeps world position by default, so scale and position are reset here to
            // fit the new parent.
            bar.localScale = Vector3.one;
            // The panel starts half its own height above rest, then tweens to y = 0. For a height
            // of 300, it starts at y = 150.
            bar.anchoredPosition = new Vector2(0f, bar.sizeDelta.y * 0.5f);
            // Content height matches the panel, and the scroll position resets to the top.
            this.m_SecondContent.sizeDelta = new Vector2(this.m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
            this.m_SecondContent.anchoredPosition = Vector2.zero;
            this.secondBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.9f, true);
            Tweener secondBarAnimation = this.secondBar.DOAnchorPosX(85f, 0.4f, false);
            secondBarAnimation.SetDelay(1f);
            secondBarAnimation.SetEase(Ease.OutBack);
            secondBarAnimation.OnComplete(() => {
                BlockLayer.Remove(0f);
            });
            bar.DOKill(false);
            Tweener barAnimation = bar.DOAnchorPosY(0f, 0.75f, false);
            barAnimation.SetDelay(1.4f);
            barAnimation.SetEase(Ease.InOutSine);
        }

        /// <summary>
        /// The second bar is deactivated after sliding off, but its panel stays parented in the
        /// content until the next ShowSecondBar clears it.
        /// </summary>
        public void HideSecondBar()
        {
            BlockLayer.Show("BlockLayer2");
            this.secondBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.4f, true);
            Tweener animation = this.secondBar.DOAnchorPosX(-120f, 0.4f, false);
            animation.SetDelay(0.4f);
            animation.SetEase(Ease.InBack);
            animation.OnComplete(delegate {
                this.secondBar.gameObject.SetActive(false);
                BlockLayer.Remove(0f);
            });
        }

        /// <summary>
        /// When showFirstBar is true, the first bar's arrival at 1.3 s lifts BlockLayer instead of
        /// the second bar's exit at 0.8 s.
        /// </summary>
        public void HideSecondBar(bool showFirstBar)
        {
            BlockLayer.Show("BlockLayer2");
            this.secondBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.4f, true);
            Tweener animation = this.secondBar.DOAnchorPosX(-120f, 0.4f, false);
            animation.SetDelay(0.4f);
            animation.SetEase(Ease.InBack);
            TweenCallback callback = () => {
                this.secondBar.gameObject.SetActive(false);
                if (!showFirstBar)
                {
                    BlockLayer.Remove(0f);
                }
                // The finish step runs only when the content holds exactly one child and that
                // child is panel 0. STEP_2 is set before the level check, so later calls skip this
                // block unless something resets the flag.
                if (this.m_SecondContent.childCount == 1)
                {
                    Transform child = this.m_SecondContent.GetChild(0);
                    if (child == this.m_SecondDecoIcons[0])
                    {
                        AudioManager.Instance.PlaySoundEffect("Level_Party/sosoft", 1f, 0f, true);
                        CurePageManager.Instance.viewController.ZoomOut();
                        CurePageManager.Instance.viewController.SetBandaidFinished();
                        if (CurePageManager.Instance.viewController.GetIsBandaidFinished() && !CurePageManager.Instance.STEP_2)
                        {
                            CurePageManager.Instance.STEP_2 = true;
                            CurePageManager.Instance.quanpingParticle.Play();
                            CurePageManager.Instance.CheckLevelComplete(true);
                            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic", 1f, 0f, true);
                        }
                    }
                }
            };
            animation.OnComplete(callback);
            if (showFirstBar)
            {
                // The first bar is activated at once, but its 0.9 s delay makes it enter only
                // after the second bar has gone.
                this.firstBar.gameObject.SetActive(true);
                this.firstBar.DOKill(false);
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.9f, true);
                Tweener firstBarAnimation = this.firstBar.DOAnchorPosX(85f, 0.4f, false);
                firstBarAnimation.SetDelay(0.9f);
                firstBarAnimation.SetEase(Ease.OutBack);
                firstBarAnimation.OnComplete(() => {
                    BlockLayer.Remove(0f);
                });
            }
        }

        /// <summary>
        /// Only child 0 is moved out, under this object at (2000, 2000) and deactivated, so the
        /// panel can be shown again later through m_SecondDecoIcons.
        /// </summary>
        private void ClearSecondBarContent()
        {
            if (this.m_SecondContent.childCount > 0)
            {
                RectTransform child = this.m_SecondContent.GetChild(0) as RectTransform;
                child.SetParent(base.transform);
                child.anchoredPosition = new Vector2(2000f, 2000f);
                child.gameObject.SetActive(false);
            }
        }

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

        public void ShowCombHairPopup(Transform btn)
        {
            BasePopUp.Show<CombHairPopup>("CombHairPopup", btn, null);
        }

        public ConnectLinePopup ShowConnectLinePopup(Transform btn)
        {
            return BasePopUp.Show<ConnectLinePopup>("ConnectLinePopup", btn, null);
        }

        public RepairShoesPopup ShowRepairShoesPopup(Transform btn)
        {
            return BasePopUp.Show<RepairShoesPopup>("RepairShoesPopup", btn, null);
        }

        /// <summary>
        /// A fadeInTime of 0 snaps the mask to opaque white. Each wait equals its tween's duration,
        /// so with the defaults the flash lasts 1.6 s before the mask is deactivated.
        /// </summary>
        public IEnumerator FlashWhiteScreen(float fadeInTime = 0.8f, float fadeOutTime = 0.8f)
        {
            this.m_WhiteMask.gameObject.SetActive(true);
            if (fadeInTime == 0f)
            {
                this.m_WhiteMask.color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                this.m_WhiteMask.DOFade(1f, fadeInTime);
                yield return new WaitForSeconds(fadeInTime);
            }
            this.m_WhiteMask.DOFade(0f, fadeOutTime);
            yield return new WaitForSeconds(fadeOutTime);
            this.m_WhiteMask.gameObject.SetActive(false);
        }

        /// <summary>
        /// The hide runs last, so when showIndex equals hideIndex the tool ends up hidden. A
        /// missing "Tool&lt;n&gt;" child makes Find return null and the next line throw.
        /// </summary>
        public Transform ShowTool(int showIndex, int hideIndex, bool doFadEffect = true)
        {
            Transform target = this.firstBar.Find("Tool" + showIndex);
            target.gameObject.SetActive(true);
            if (doFadEffect)
            {
                RectTransform tool = target as RectTransform;
                tool.anchoredPosition = new Vector2(tool.anchoredPosition.x - 200f, tool.anchoredPosition.y);
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0f, true);
                // The end value is read after the shift, so it equals the first x. For example, x
                // = 50 becomes -150, then tweens back to 50.
                Tweener toolAnimation = tool.DOAnchorPosX(tool.anchoredPosition.x + 200f, 0.5f, false);
                toolAnimation.SetEase(Ease.OutBack);
            }
            this.firstBar.Find("Tool" + hideIndex).gameObject.SetActive(false);
            return target;
        }

        /// <summary>
        /// A loopCount of -1 loops forever in DOTween, so OnComplete never fires and the tip stays
        /// until HideTips. With a finite count, each loop restarts from startPos and the tip hides
        /// after the last one.
        /// </summary>
        public void ShowTips(Vector3 startPos, Vector3 toPos, float tweenTime, int loopCount = -1)
        {
            this.m_Tips.gameObject.SetActive(true);
            this.m_Tips.anchoredPosition = startPos;
            Tweener tipsAnimation = this.m_Tips.DOAnchorPos(toPos, tweenTime, false);
            tipsAnimation.SetLoops(loopCount);
            tipsAnimation.SetEase(Ease.OutCubic);
            tipsAnimation.OnComplete(delegate {
                this.m_Tips.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Only deactivates the object; it does not kill any tween running on m_Tips.
        /// </summary>
        public void HideTips()
        {
            this.m_Tips.gameObject.SetActive(false);
        }

        /// <summary>
        /// The sub-tool at "Tool4/Tool4_&lt;index&gt;" has its object, component, drager, drag
        /// state and drag target switched together. BackPosition runs only when enabling.
        /// </summary>
        public void SetTool4SubToolToState(int index, bool enable)
        {
            CollisionTriggerTool subTool = this.firstBar.Find("Tool4/Tool4_" + index).GetComponent<CollisionTriggerTool>();
            subTool.gameObject.SetActive(enable);
            subTool.enabled = enable;
            subTool.drager.enabled = enable;
            subTool.SetDragEnable(enable);
            subTool.drager.dragTarget.gameObject.SetActive(enable);
            if (enable)
            {
                subTool.drager.BackPosition();
            }
        }

        /// <summary>
        /// A tool is checked for UGUIDrag first, then UITouchScale, and if it has neither nothing
        /// changes. Enabling turns on the component found and tints the DragTarget image and
        /// Circle/Image&lt;n&gt; white.
        /// </summary>
        public void SetToolEnable(int toolIndex)
        {
            UGUIDrag drag = this.firstBar.Find("Tool" + toolIndex).GetComponent<UGUIDrag>();
            if (drag == null)
            {
                UITouchScale touchScale = this.firstBar.Find("Tool" + toolIndex).GetComponent<UITouchScale>();
                if (touchScale != null)
                {
                    this.firstBar.Find("Tool" + toolIndex).GetComponent<UITouchScale>().enabled = true;
                    this.firstBar.Find("Tool" + toolIndex + "/DragTarget").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                    this.firstBar.Find("Circle/Image" + toolIndex).GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                }
            }
            else
            {
                this.firstBar.Find("Tool" + toolIndex).GetComponent<UGUIDrag>().enabled = true;
                this.firstBar.Find("Tool" + toolIndex + "/DragTarget").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                this.firstBar.Find("Circle/Image" + toolIndex).GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            }
        }

        /// <summary>
        /// Mirrors SetToolEnable: it turns the same component off and tints both images to 0.5
        /// grey, so calling the two in turn restores a tool exactly.
        /// </summary>
        public void SetToolDisable(int toolIndex)
        {
            UGUIDrag drag = this.firstBar.Find("Tool" + toolIndex).GetComponent<UGUIDrag>();
            if (drag == null)
            {
                UITouchScale touchScale = this.firstBar.Find("Tool" + toolIndex).GetComponent<UITouchScale>();
                if (touchScale != null)
                {
                    this.firstBar.Find("Tool" + toolIndex).GetComponent<UITouchScale>().enabled = false;
                    this.firstBar.Find("Tool" + toolIndex + "/DragTarget").GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
                    this.firstBar.Find("Circle/Image" + toolIndex).GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
                }
            }
            else
            {
                this.firstBar.Find("Tool" + toolIndex).GetComponent<UGUIDrag>().enabled = false;
                this.firstBar.Find("Tool" + toolIndex + "/DragTarget").GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
                this.firstBar.Find("Circle/Image" + toolIndex).GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
            }
        }
    }
}
