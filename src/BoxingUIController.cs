using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

namespace JALTARIO
{
    /// <summary>
    /// The buttons and bars of the Boxing level. Bars are shown at anchored x 85 and slid off to a
    /// negative x. The first bar holds Tool1 to Tool5; the second bar shows one icon bar at a
    /// time; the plate rises from the bottom with the bag's sticker.
    /// </summary>
    public class BoxingUIController : MonoBehaviour
    {
        public static BoxingUIController Instance;

        public RectTransform btnHome;
        public RectTransform btnStore;
        public RectTransform btnMoregame;
        public RectTransform btnProgress;
        public RectTransform btnLevelComplete;
        public RectTransform btnSkip;

        public RectTransform firstBar;
        public RectTransform secondBar;
        private RectTransform m_SecondContent;
        public RectTransform[] m_SecondDecoIcons;

        /// <summary> 沙包贴纸的托盘 </summary>
        public RectTransform m_Plate;
        public Image m_WhiteMask;

        void Awake()
        {
            Instance = this;

            firstBar.gameObject.SetActive(false);
            secondBar.gameObject.SetActive(false);
            m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
            for (int i = 0; i < m_SecondDecoIcons.Length; i++)
            {
                m_SecondDecoIcons[i].gameObject.SetActive(false);
            }
            m_Plate.gameObject.SetActive(false);
        }

        /// <summary>
        /// Tool 2 waits for step 1 and tool 5 for steps 1 to 4; SetToolEnable opens them.
        /// </summary>
        public void Init()
        {
            SetToolDisable(2);
            SetToolDisable(5);
        }

        #region Unlock

        public void UnlockToolsAndDecoras()
        {
            for (int i = 0; i < m_SecondDecoIcons.Length; i++)
            {
                UnlockToolIcons(m_SecondDecoIcons[i]);
            }
        }

        void UnlockToolIcons(Transform icons)
        {
            if (icons)
            {
                // Inactive icons are included, so the hidden icon bars are unlocked too.
                ToolIconButton[] buttons = icons.GetComponentsInChildren<ToolIconButton>(true);
                foreach (ToolIconButton button in buttons)
                {
                    button.Unlock(false);
                }
            }
        }

        public void UnlockLevels()
        {
            // Only tools sold as Full_Level are unlocked here, inactive ones included.
            BaseTool[] tools = firstBar.GetComponentsInChildren<BaseTool>(true);
            foreach (BaseTool tool in tools)
            {
                if (tool.iapShopType == IapPopUp.IapShopType.Full_Level)
                {
                    tool.Unlock();
                }
            }
        }

        #endregion

        #region Show UI

        /// <summary>
        /// Input stays blocked until the tools have slid in; the top buttons then drop without
        /// blocking.
        /// </summary>
        public IEnumerator ShowUI()
        {
            BlockLayer.Show("BlockLayer2");
            firstBar.gameObject.SetActive(true);
            // Child 0 (the circles) stays; children 1 to 6 start 200 left and slide back one by one.
            for (int i = 1; i < firstBar.childCount && i < 7; i++)
            {
                RectTransform child = firstBar.GetChild(i) as RectTransform;
                Vector2 pos = child.anchoredPosition;
                pos.x -= 200;
                child.anchoredPosition = pos;
            }
            yield return new WaitForSeconds(0.1f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0, true);
            yield return firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
            yield return new WaitForSeconds(0.05f);
            for (int i = 1; i < firstBar.childCount && i < 7; i++)
            {
                RectTransform child = firstBar.GetChild(i) as RectTransform;
                child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
                yield return new WaitForSeconds(0.1f);
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/button_common", 1, 0, true);
            }
            BlockLayer.Remove(0f);
            yield return new WaitForSeconds(0.25f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0, true);
            btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
            btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
            btnMoregame.DOAnchorPosY(-170, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.2f, true);
        }

        public void HideBtns()
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0, true);
            btnProgress.DOScale(Vector3.zero, 0.2f);
            btnStore.DOScale(Vector3.zero, 0.2f);
            btnMoregame.DOScale(Vector3.zero, 0.2f);
            btnHome.DOScale(Vector3.zero, 0.2f);
        }

        public void ShowProgressChangeAnim()
        {
            // A spin restarted mid-turn would otherwise stack on the running one.
            btnProgress.DOKill(false);
            btnProgress.localRotation = Quaternion.identity;
            btnProgress.DOLocalRotate(Vector3.forward * 360, 1, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).OnComplete(() =>
            {
                btnProgress.localRotation = Quaternion.identity;
            });
        }

        /// <summary>
        /// Takes taps only once it has scaled in.
        /// </summary>
        public void ShowLevelCompleteBtn()
        {
            btnLevelComplete.GetComponent<Graphic>().raycastTarget = false;
            btnLevelComplete.DOScale(1, 0.4f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                btnLevelComplete.GetComponent<Graphic>().raycastTarget = true;
            });
        }

        public void HideLevelCompleteBtn()
        {
            btnLevelComplete.DOKill(false);
            btnLevelComplete.GetComponent<Graphic>().raycastTarget = false;
            btnLevelComplete.DOScale(0, 0.3f).SetEase(Ease.InBack);
        }

        #endregion

        #region Tools

        /// <summary>
        /// A tool with a UGUIDrag is dragged, one with a UITouchScale tapped. Each needs
        /// "ToolN/DragTarget" and "Circle/ImageN" under the first bar; white shows it usable.
        /// </summary>
        public void SetToolEnable(int toolIndex)
        {
            SetToolState(toolIndex, true, new Color(1, 1, 1, 1));
        }

        /// <summary>
        /// Counterpart of SetToolEnable: the tool is switched off and tinted half grey.
        /// </summary>
        public void SetToolDisable(int toolIndex)
        {
            SetToolState(toolIndex, false, new Color(0.5f, 0.5f, 0.5f, 1));
        }

        void SetToolState(int toolIndex, bool enable, Color color)
        {
            Transform tool = firstBar.Find("Tool" + toolIndex);
            BaseTool input = tool.GetComponent<UGUIDrag>();
            if (input == null)
            {
                input = tool.GetComponent<UITouchScale>();
            }
            if (input != null)
            {
                input.enabled = enable;
                firstBar.Find("Tool" + toolIndex + "/DragTarget").GetComponent<Image>().color = color;
                firstBar.Find("Circle/Image" + toolIndex).GetComponent<Image>().color = color;
            }
        }

        #endregion

        #region Bars

        public void ShowFirstBar()
        {
            // A slide still running is killed so it can't pull the bar back.
            firstBar.DOKill(false);
            firstBar.gameObject.SetActive(true);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0, true);
            firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack);
        }

        public void HideFirstBar()
        {
            // The bar only slides off to x = -90 and stays active.
            firstBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0, true);
            firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack);
        }

        /// <summary>
        /// Type 0 is the bar of tool 1: its tabs (the ornaments first, then the outfits) sit in a
        /// toggle group, and the first tab is selected each time. Other types do nothing.
        /// </summary>
        public void ShowSecondBar(int type)
        {
            if (type == 0)
            {
                ShowSecondBar(m_SecondDecoIcons[0]);
                m_SecondDecoIcons[0].GetComponent<ToggleGroup>().SetAllTogglesOff();
                m_SecondDecoIcons[0].GetChild(0).GetComponent<Toggle>().isOn = true;
            }
        }

        /// <summary>
        /// Timeline: the first bar leaves at 0.4-0.8 s, the second bar arrives at 1.0-1.4 s, then
        /// the icon bar drops into place. Input is released when the second bar has arrived.
        /// </summary>
        public void ShowSecondBar(RectTransform bar)
        {
            BlockLayer.Show("BlockLayer2");
            // The content holds one icon bar at a time, so the previous one is parked first.
            ClearSecondBarContent();
            firstBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.3f, true);
            firstBar.DOAnchorPosX(-90, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack);

            secondBar.gameObject.SetActive(true);
            bar.gameObject.SetActive(true);
            bar.SetParent(m_SecondContent);
            bar.localScale = Vector3.one;
            bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
            m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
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
        /// The second bar leaves at 0.4-0.8 s and the first bar comes back at 0.9-1.3 s. Input
        /// stays blocked until the first bar is back.
        /// </summary>
        public void HideSecondBar()
        {
            BlockLayer.Show("BlockLayer2");
            secondBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.4f, true);
            secondBar.DOAnchorPosX(-120, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
            {
                secondBar.gameObject.SetActive(false);
            });
            firstBar.gameObject.SetActive(true);
            firstBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.9f, true);
            firstBar.DOAnchorPosX(85, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                BlockLayer.Remove(0f);
            });
        }

        /// <summary>
        /// Parks the icon bar under this controller, far off screen and inactive, so that a later
        /// ShowSecondBar can take it again.
        /// </summary>
        void ClearSecondBarContent()
        {
            if (m_SecondContent.childCount > 0)
            {
                RectTransform child = m_SecondContent.GetChild(0) as RectTransform;
                child.SetParent(transform);
                child.anchoredPosition = new Vector2(2000, 2000);
                child.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The plate with the bag's sticker rises from below the screen to y 150.
        /// </summary>
        public void ShowPlate()
        {
            m_Plate.DOKill(false);
            m_Plate.gameObject.SetActive(true);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0.2f, true);
            m_Plate.DOAnchorPosY(150, 0.4f).SetDelay(0.2f).SetEase(Ease.OutBack);
        }

        public void HidePlate()
        {
            m_Plate.DOKill(false);
            m_Plate.DOAnchorPosY(-200, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
            {
                m_Plate.gameObject.SetActive(false);
            });
        }

        #endregion

        #region Skip and flash

        /// <summary>
        /// Clicks stay off until the button has scaled in; HideSkip turns them off at once.
        /// </summary>
        public void ShowSkip()
        {
            btnSkip.GetComponent<Graphic>().raycastTarget = false;
            btnSkip.DOScale(1, 0.7f).SetEase(Ease.InBack).OnComplete(() =>
            {
                btnSkip.GetComponent<Graphic>().raycastTarget = true;
            });
        }

        public void HideSkip()
        {
            btnSkip.DOKill(false);
            btnSkip.GetComponent<Graphic>().raycastTarget = false;
            btnSkip.DOScale(0, 0.7f).SetEase(Ease.InBack);
        }

        /// <summary>
        /// Runs for fadeInTime + fadeOutTime; a fade-in of 0 turns the screen white at once.
        /// </summary>
        public IEnumerator FlashWhiteScreen(float fadeInTime = 0.8f, float fadeOutTime = 0.8f)
        {
            m_WhiteMask.gameObject.SetActive(true);
            if (fadeInTime == 0f)
            {
                m_WhiteMask.color = new Color(1, 1, 1, 1);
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

        #endregion
    }
}
