/*
 * Runs a three-step hair popup. Each step shows a panel and a looping hand hint, and dropping the
 * tool for that step slides it onto its target, advances m_HairIndex and shows the next step.
 * After the third drop the last panel is shown, and Finish closes the popup with a close listener
 * that calls Tool2Complete. Sprites come from loadedSprite in OnStart, and the "default"
 * random-voice count is reset both on start and on close.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

namespace JALTARIO
{

    public class MakeHairPopup : BasePopUp
    {
        [Space]
        public RectTransform secondContent;
        public RectTransform[] m_StepList;
        public ImageInfo[] m_ImageList;
        public RectTransform handTip;

        public Image m_Hair;

        /// <summary>
        /// Starts at 1 and goes up by one per drop; ShowStep receives m_HairIndex - 1, so drops 1,
        /// 2 and 3 show steps 1, 2 and 3.
        /// </summary>
        int m_HairIndex = 1;

        Texture2D m_ScreenTexture;

        void Awake()
        {
        }

        protected override void OnUnlockContents() { }

        protected override IEnumerator Start()
        {
            return base.Start();
        }

        protected override void OnStart()
        {
            base.OnStart();

            GamePageManager.gamePageInstance.ResetSoundRandCount("default");

            for (int i = 0; i < m_ImageList.Length; ++i)
            {
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].ImageName];
                m_ImageList[i].m_Image.SetNativeSize();
            }
        }

        protected override void OnShow()
        {
            base.OnShow();

            ShowStep(0);
        }

        public override void Close()
        {
            base.Close();
        }

        protected override void OnClose()
        {
            base.OnClose();

            GamePageManager.gamePageInstance.ResetSoundRandCount("default");
        }

        IEnumerator Finish()
        {
            // Waits half a second so the last step panel is visible before the popup closes.
            yield return new WaitForSeconds(0.5f);

            this.Close();
            onCloseEvent.AddListener(() =>
            {
                if (BoxingPageManager.Instance)
                    BoxingPageManager.Instance.m_GameController.Tool2Complete();
            });

            BlockLayer.Remove();
        }

        public void OnStepHover(CollisionTriggerTool tool)
        {
            // The tool is disabled so it cannot be dragged again. Its drag target then slides onto
            // the collider in 0.4 s while BlockLayer holds back other input.
            tool.HideDraggingTip();
            tool.enabled = false;
            tool.SetDragEnable(false);

            Sequence seq = DOTween.Sequence();
            Transform dest = tool.currentCollider.transform;
            seq.Append(tool.drager.dragTarget.DOMove(dest.position, 0.4f));
            seq.Play();
            BlockLayer.Show("BlockLayer2");

            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position 
                = tool.currentCollider.transform.position;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny", 1, 0, true);

            seq.OnComplete(
               () =>
               {
                   tool.gameObject.SetActive(false);
                   tool.drager.dragTarget.gameObject.SetActive(false);

                   m_HairIndex++;
                   // Reaching 4 means this is the third drop, so Finish starts and step 3 is
                   // shown, which has no hand hint.
                   if (m_HairIndex >= 4)
                   {
                       AudioManager.Instance.PlaySoundEffect("Level_Makeup/vanessa12", 1, 0, true);
                       StartCoroutine(Finish());
                       ShowStep(3);
                   }
                   else
                   {
                       ShowStep(m_HairIndex - 1);
                   }

                   // Removes the block shown at the start of this drop; on the last drop, Finish
                   // also calls BlockLayer.Remove after its wait.
                   BlockLayer.Remove();
               }
                );
        }

        public void ShowStep(int index)
        {
            // Activates the new step and hides the one before it, so one step panel is visible
            // after each call; step 0 has nothing before it to hide.
            m_StepList[index].gameObject.SetActive(true);
            if (index != 0)
            {
                m_StepList[index - 1].gameObject.SetActive(false);
            }

            Vector2 startPos = Vector2.zero;
            Vector2 endPos = Vector2.zero;
            // Sets the start and end of the hand hint, in anchored coordinates, for steps 0 to 2;
            // index 3 leaves both at zero and skips ShowTips.
            switch (index)
            {
                case 0:
                    startPos = new Vector2(149f, 294f);
                    endPos = new Vector2(-10f, -125f);
                    break;
                case 1:
                    startPos = new Vector2(17f, -79f);
                    endPos = new Vector2(-12f, 69f);
                    break;
                case 2:
                    startPos = new Vector2(-160f, -43f);
                    endPos = new Vector2(5f, -70f);
                    break;
            }

            if (index != 3)
            {
                ShowTips(startPos, endPos);
            }
        }

        public void ShowTips(Vector2 startPos, Vector2 endPos)
        {
            if (handTip)
            {
                handTip.gameObject.SetActive(true);
                handTip.anchoredPosition = startPos;
                // Jumps to startPos, then moves to endPos in 2 s and restarts until HideTips kills
                // the tween.
                handTip.DOAnchorPos(endPos, 2f).SetLoops(-1, LoopType.Restart);
            }
        }

        public void HideTips()
        {
            if (handTip)
            {
                // Kills the tweens on handTip before hiding it.
                handTip.DOKill();
                handTip.gameObject.SetActive(false);
            }
        }
    }

}
