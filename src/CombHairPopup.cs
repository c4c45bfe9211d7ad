/*
 * Drives a hair-combing popup in which a dragged tool hovers over the hair. Each hover call adds a
 * tick, and every 180 ticks the hair image changes to the next numbered sprite, with a particle
 * burst and a sound. The hair starts at image 1, so two changes reach image 3; that marks combing
 * as finished and starts Finish. After that, hovering only sends the tool back. Closing the popup
 * also zooms the main view out.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace JALTARIO
{
    /// <summary>
    /// 梳头发
    /// </summary>
    public class CombHairPopup : BasePopUp
    {
        private int m_hoverHairTick;
        /// <summary>
        /// Number of the hair sprite on show. It starts at 1, and combing finishes when it reaches
        /// 3.
        /// </summary>
        private int m_hairShowIndex = 1;
        private bool m_CombFinish;
        private Texture2D m_ScreenTexture;

        [Space]
        public RectTransform secondContent;
        public RectTransform[] m_BandList; //发带
        public ImageInfo[] m_ImageList;
        public RectTransform handTip;
        public Image m_Hair;

        private void Awake()
        {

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
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].ImageName];
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        public override void Close()
        {
            base.Close();
            // Every close, including the one from Finish, also zooms the cure view back out.
            CurePageManager.Instance.viewController.ZoomOut();
        }

        protected override void OnClose()
        {
            base.OnClose();
            GamePageManager.gamePageInstance.ResetSoundRandCount("default");
        }

        IEnumerator Finish()
        {
            // A short pause lets the last hair change be seen before closing. The tool-3
            // completion is then attached to the close event.
            yield return new WaitForSeconds(0.5f);
            Close();
            onCloseEvent.AddListener(() => {
                CurePageManager.Instance.viewController.OnTool3Complete();
            });
            BlockLayer.Remove(0);
        }

        public void OnToolHover(CollisionTriggerTool tool)
        {
            // Once combing is done, the tool goes back to its start position instead of adding
            // more ticks.
            if (m_CombFinish)
            {
                tool.HideDraggingTip();
                tool.drager.BackPosition();
            }
            else
            {
                m_hoverHairTick++;
                tool.HideDraggingTip();
                // With 180 ticks per step, hair2 appears on the 180th hover call and hair3 on the
                // 360th.
                if (m_hoverHairTick >= 180)
                {
                    m_hairShowIndex++;
                    m_hoverHairTick = 0;
                    string path = "JALTARIO/Level_Cure/CombHair/hair" + m_hairShowIndex + ".png";
                    StartCoroutine(LoadSpriteAndReplace(path, m_Hair));
                    CurePageManager.Instance.quanpingsmallParticle.transform.position = Vector3.zero;
                    CurePageManager.Instance.quanpingsmallParticle.Play();
                    AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny", 1, 0, true);
                    m_Hair.SetNativeSize();
                }
                // Setting m_CombFinish here stops later hovers from starting Finish again.
                if (m_hairShowIndex >= 3)
                {
                    m_CombFinish = true;
                    StartCoroutine(Finish());
                }
            }
        }
    }
}
