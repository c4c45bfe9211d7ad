/*
 * Runs a knitting mini-game in which the player presses left and right in turn. Each correct press
 * restarts the knit animation at full speed, moves the highlight to the other tip, slides the
 * scarf and fills the progress bar. A press on the wrong side freezes the animation. Update slows
 * the animation to a stop over the two seconds after a press, so only steady pressing keeps it
 * moving. On the fortieth press, Finish plays effects, closes the popup and attaches the fifth
 * tool's completion to the close event.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace JALTARIO
{
    /// <summary>
    /// 织围巾
    /// </summary>
    public class ActionGamePopup : BasePopUp
    {
        private const int MAX_PRESS_COUNT = 40; //最大按压次数
        public const int KNIT_DIT_LEFT = 0;
        public const int KNIT_DIT_RIGHT = 1;
        /// <summary>
        /// Direction the next press must match. It starts at 0, so the first press that counts is
        /// KNIT_DIT_LEFT.
        /// </summary>
        private int m_CurrentKnitDir;
        private int m_CurrentPressedIndex;
        private float m_PressedTime; //每次按压的时间间隔，判断动画播放速度

        [Space]
        public Transform m_CloseBtn;
        public Image m_LeftTip;
        public Image m_RightTip;
        public Image m_Pregress;
        public RectTransform secondContent;
        public Animator m_KnitAnimator; //按钮动画，2s缓慢完成
        public RectTransform m_Scraf;
        public ImageInfo[] m_ImageList;
        public Material diamodSpriteMat;
        public RectTransform handTip;

        private void Awake()
        {
            // Progress starts empty, and PressKnit then sets it to presses divided by
            // MAX_PRESS_COUNT.
            m_Pregress.fillAmount = 0;
        }

        protected override void OnUnlockContents()
        {

        }

        protected override IEnumerator Start()
        {
            return base.Start();
        }

        protected override void OnStart()
        {
            base.OnStart();
            GamePageManager.gamePageInstance.ResetSoundRandCount("default");

            for (int i = 0; i < m_ImageList.Length; i++)
            {
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].m_ImageName];
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        private void Update()
        {
            // Speed falls in a straight line from 1 to 0 over two seconds after the last press. At
            // 0.5 s it is (2 - 0.5) / 2 = 0.75, and from 2 s on it stays 0.
            m_KnitAnimator.speed = (2 - (m_PressedTime > 2 ? 2 : m_PressedTime)) / 2;
            m_PressedTime += Time.deltaTime;
        }

        public void PressKnit(int dir)
        {
            if (dir != m_CurrentKnitDir)
            {
                m_KnitAnimator.speed = 0; //如果按的不是动画播放方向的方向，暂停动画
                // Update derives the speed from the time since the last press; 2 s keeps it at 0.
                m_PressedTime = 2;
                return;
            }

            m_KnitAnimator.speed = 1;
            m_PressedTime = 0;

            // A correct press passes the turn to the other side: that side's tip fades in and the
            // pressed side's tip fades out. DOKill first stops any fade still running on the same
            // image.
            if (dir == KNIT_DIT_LEFT)
            {
                m_CurrentKnitDir = KNIT_DIT_RIGHT;
                m_RightTip.DOKill();
                m_RightTip.DOFade(1, 0.2f);
                m_LeftTip.DOKill();
                m_LeftTip.DOFade(0, 0.1f);
            }
            else
            {
                m_CurrentKnitDir = KNIT_DIT_LEFT;
                m_RightTip.DOKill();
                m_RightTip.DOFade(0, 0.1f);
                m_LeftTip.DOKill();
                m_LeftTip.DOFade(1, 0.2f);
            }

            m_CurrentPressedIndex++;

            m_Scraf.DOKill();
            // Each press sets the target 22 units lower, starting from 890. After 10 presses Y is
            // 670, and after 40 it is 10.
            m_Scraf.DOAnchorPosY(890 - m_CurrentPressedIndex * 22, 0.4f);
            AudioManager.Instance.PlaySoundEffect("Level_Bakery/weave", 1, 0, true);

            // Reaching the limit blocks input with the overlay and starts Finish. The count is
            // then clamped so the progress bar never goes past full.
            if (m_CurrentPressedIndex >= MAX_PRESS_COUNT)
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(Finish());
                m_CurrentPressedIndex = MAX_PRESS_COUNT;
            }

            m_Pregress.fillAmount = (float)m_CurrentPressedIndex / MAX_PRESS_COUNT;
        }

        IEnumerator Finish()
        {
            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = Vector3.zero;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny", 1, 0, true);
            yield return new WaitForSeconds(2);
            Close();
            // The tool-5 callback is attached to onCloseEvent and guarded by a null check, since
            // CurePageManager.Instance may not exist.
            onCloseEvent.AddListener(() => {
                if (CurePageManager.Instance)
                    CurePageManager.Instance.viewController.OnTool5Complete();
            });
            // Removes the overlay that was shown when the press limit was reached.
            BlockLayer.Remove(0);
        }

        protected override void OnClose()
        {
            base.OnClose();
        }
    }
}
