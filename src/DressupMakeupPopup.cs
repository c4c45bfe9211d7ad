/*
 * Runs the makeup step of the dressup level, where the player picks four face decorations for a
 * skeletal character and confirms the choice. On show, the first decoration bar is placed in a
 * shared content container and slides in, and choosing another bar moves the current one out
 * first. Each ChangeDeco method sets the display index of one named bone slot and records a value
 * in its matching field. OnOkPressed closes the popup and registers a close listener that passes
 * the four recorded values to the game view controller. ClearAll turns off the bars' toggles and
 * resets all four slots.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Bones2D;
using DG.Tweening;

namespace JALTARIO
{
    public class DressupMakeupPopup : BasePopUp
    {
        [Space]
        public Transform m_CloseBtn;
        [Space]
        public Transform m_OkBtn;

        /// <summary>
        /// Holds the bar currently on show; ClearSecondBarContent only moves out its first child,
        /// so one bar at a time is expected here.
        /// </summary>
        public RectTransform secondContent;
        public RectTransform[] m_DecorateIcons;//卡片类图标
        public SpriteRenderer m_Deco1;
        public SpriteRenderer m_Deco2;
        public SpriteRenderer m_Deco3;
        public SpriteRenderer m_Deco4;

        public Transform m_StickersContainer;
        public ImageInfo[] m_ImageList;

        public Transform m_MainRole;

        public RectTransform handTip;
        bool okIsPress;

        /// <summary>
        /// -1 means no choice recorded; these four values are what OnOkPressed reports.
        /// </summary>
        private int m_CurrentDeco1 = -1;
        private int m_CurrentDeco2 = -1;
        private int m_CurrentDeco3 = -1;
        private int m_CurrentDeco4 = -1;

        /// <summary>
        /// Hides every bar at start so that only a bar passed to ShowSecondBar becomes visible.
        /// </summary>
        void Awake()
        {
            for (int i = 0; i < m_DecorateIcons.Length; i++)
            {
                m_DecorateIcons[i].gameObject.SetActive(false);
            }
        }

        protected override void OnUnlockContents()
        {
            for (int i = 0; i < m_DecorateIcons.Length; i++)
            {
                UnlockToolIcons(m_DecorateIcons[i]);
            }
        }

        protected override IEnumerator Start()
        {
            return base.Start();
        }

        protected override void OnStart()
        {
            base.OnStart();

            GamePageManager.gamePageInstance.ResetSoundRandCount("default");

            // Each entry's ImageName must be a key of loadedSprite; SetNativeSize then resizes the
            // image to the new sprite.
            for (int i = 0; i < m_ImageList.Length; i++)
            {
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].ImageName];
                m_ImageList[i].m_Image.SetNativeSize();
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The first bar in the array is shown automatically when the popup appears.
            ShowSecondBar(m_DecorateIcons[0]);
        }

        public void ShowSecondBar(RectTransform bar)
        {
            ClearSecondBarContent();

            bar.gameObject.SetActive(true);

            bar.SetParent(secondContent);
            bar.localScale = Vector3.one;

            // Starts the bar offset to the right by 30% of its width (for example, width 500 gives
            // x = 150), then tweens it to 0 over 1 second after a 0.1 second delay, with an
            // OutBack overshoot; DOKill first stops any earlier tween on the same bar.
            bar.anchoredPosition = new Vector2(bar.sizeDelta.x * .3f, 0);
            // Sizes the container to the bar's width and resets its scroll position.
            secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
            secondContent.anchoredPosition = Vector2.zero;

            bar.DOKill();
            bar.DOAnchorPosX(0, 1).SetDelay(0.1f).SetEase(Ease.OutBack);

            // Removes the hand hint the first time a bar is shown; after Destroy the Unity null
            // check is false, so later calls skip this.
            if (handTip)
            {
                GameObject.Destroy(handTip.gameObject);
            }
        }

        private void ClearSecondBarContent()
        {
            // Parks the old bar under the popup at (2000, 2000) instead of deactivating it, which
            // keeps it off-screen.
            if (secondContent.childCount > 0)
            {
                RectTransform child = secondContent.GetChild(0) as RectTransform;
                child.SetParent(transform);
                child.anchoredPosition = new Vector2(2000, 2000);
            }
        }

        void Update()
        {
        }

        /// <summary>
        /// The slot path must exist under m_MainRole, or Find returns null and the GetComponent
        /// call fails.
        /// </summary>
        public void ChangeDeco1(int index)
        {
            m_MainRole.Find("slots/blusher").GetComponent<Slot>().displayIndex = index;
            m_MainRole.Find("slots/blusher").GetComponent<Slot>().UpdateCurrentDisplay();
            m_CurrentDeco1 = index;
        }

        public void ChangeDeco2(int index)
        {
            m_MainRole.Find("slots/lipstick").GetComponent<Slot>().displayIndex = index;
            m_MainRole.Find("slots/lipstick").GetComponent<Slot>().UpdateCurrentDisplay();
            // Unlike the other three, lipstick records index - 1, so ClearAll's ChangeDeco2(0)
            // records -1, the same "none" value the others get from -1.
            m_CurrentDeco2 = index - 1;
        }

        public void ChangeDeco3(int index)
        {
            m_MainRole.Find("slots/shadow").GetComponent<Slot>().displayIndex = index;
            m_MainRole.Find("slots/shadow").GetComponent<Slot>().UpdateCurrentDisplay();
            m_CurrentDeco3 = index;
        }

        public void ChangeDeco4(int index)
        {
            m_MainRole.Find("slots/eyelash").GetComponent<Slot>().displayIndex = index;
            m_MainRole.Find("slots/eyelash").GetComponent<Slot>().UpdateCurrentDisplay();
            m_CurrentDeco4 = index;
        }


        public void ShowCloseBtn()
        {
            
        }

        public void HideCloseBtn()
        {
            m_OkBtn.gameObject.SetActive(true);
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        public void OnOkPressed()
        {
            // Only the first press has an effect, since nothing in this class resets okIsPress.
            if (okIsPress) return;
            okIsPress = true;

            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_DiningRoom/wowilikeit", 1, 0, true);
            Close();

            // The listener reads the fields when the close event is invoked, so it reports the
            // decoration values current at that moment.
            onCloseEvent.AddListener(() =>
            {
                DressupPageManager.Instance.gameViewController.OnTool3Complete(m_CurrentDeco1, m_CurrentDeco2, m_CurrentDeco3, m_CurrentDeco4);

            });
        }

        /// <summary>
        /// Turns off every toggle in each bar's ToggleGroup, then shows lipstick display 0 and
        /// clears the other three slots with -1.
        /// </summary>
        public void ClearAll()
        {
            ShowCloseBtn();
            for (int i = 0; i < m_DecorateIcons.Length; i++)
            {
                m_DecorateIcons[i].GetComponent<ToggleGroup>().SetAllTogglesOff();
            }


            ChangeDeco2(0);
            ChangeDeco1(-1);
            ChangeDeco3(-1);
            ChangeDeco4(-1);
        }
        public void ClosePopup()
        {
            Close();
        }
    }
}
