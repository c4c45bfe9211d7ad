/*
 * Runs a drag-and-drop popup in which five parts are dropped onto targets. OnStart assigns sprites
 * from loadedSprite, and OnShow starts a looping hand hint. Each OnPartHover plays a spin, shrink
 * and move animation, and the part is counted when that animation completes. The fifth completion
 * blocks input, plays effects and closes the popup, and its close listener then reports
 * Tool1Complete to the game controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

namespace JALTARIO
{

    public class ClearClosetPopup : BasePopUp
    {
        [Space]
        public Transform m_TargetPoints;
        public Transform m_Parts;
        public Chip[] m_Chilps;

        List<Transform> m_Childs = new List<Transform>();

        [HideInInspector]
        public Image m_Bg;

        /// <summary>
        /// Counts parts whose move animation has finished; reaching 5 ends the popup.
        /// </summary>
        int m_Count;

        public RectTransform handTip;

        protected override void OnStart()
        {
            base.OnStart();

            for (int i = 0; i < m_Chilps.Length; ++i)
            {
                m_Chilps[i].m_Chilp.sprite = loadedSprite[m_Chilps[i].m_ImageName];
                m_Chilps[i].m_Chilp.SetNativeSize();
            }
            m_Bg.sprite = loadedSprite["Level_School/ClearClosetPopup/bg.png"];
        }

        protected override void OnShow()
        {
            base.OnShow();
            StartCoroutine(Init());
            AudioManager.Instance.PlaySoundEffect("Level_Spa/schoolbag", 1, 0, true);
        }

        IEnumerator Init()
        {
            yield return new WaitForSeconds(0.3f);
            if (handTip)
            {
                handTip.gameObject.SetActive(true);
                // Moves from the current anchored position to (-84, -233) every 2 seconds and
                // restarts until the tween is killed.
                handTip.DOAnchorPos(new Vector2(-84f, -233f), 2f).SetLoops(-1, LoopType.Restart);
            }
        }

        public void OnPartHover(CollisionTriggerTool tool)
        {
            Transform part = tool.transform;
            Transform dest = tool.currentCollider.transform;

            // The tweens overlap on one timeline. Rotation runs from 0 to 1.5 s and ends two full
            // turns past the target angle. Scale grows to 1.2 from 0.5 s to 1 s, then shrinks to
            // 0.8 from 1 s to 2.5 s. The move to the target runs from 1 s to 1.4 s, and its
            // callback does the counting.
            part.DOLocalRotate(dest.localEulerAngles + new Vector3(0f, 0f, 720f), 1.5f, 
                RotateMode.FastBeyond360);
            part.DOScale(Vector3.one * 1.2f, 0.5f).SetDelay(0.5f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/Click", 1, 0, true);
            part.DOScale(Vector3.one * 0.8f, 1.50f).SetEase(Ease.InBack).SetDelay(1f);
            part.DOMove(dest.position, 0.4f).SetEase(Ease.InOutQuart).SetDelay(1f)
                .OnComplete(
                () =>
                {
                    BoxingPageManager.Instance.togetherParticle.transform.position = dest.position;
                    BoxingPageManager.Instance.togetherParticle.Play();
                    AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny", 1, 0, true);
                    m_Count++;
                    // The test is exact equality, so the finish runs once, on the fifth
                    // completion.
                    if (m_Count == 5)
                    {
                        AudioManager.Instance.PlaySoundEffect("Level_Spa/alldone", 1, 0, true);
                        BlockLayer.Show("BlockLayer2");
                        StartCoroutine(Complete());
                    }

                    Transform targetPoint = m_TargetPoints.Find(part.name);
                    part.gameObject.SetActive(false);
                }
                );

            // The collider, drag handler and tool are destroyed right away, so the part cannot be
            // dragged or matched again while its tweens play on its transform.
            Destroy(tool.currentCollider);
            Destroy(tool.drager);
            Destroy(tool);
        }

        IEnumerator Complete()
        {
            yield return new WaitForSeconds(1f);

            // Two waits, 1 s and then 1.5 s, space out the particle burst and the close; the
            // BlockLayer shown when the fifth part landed stays up until just before closing.
            BoxingPageManager.Instance.quanpingsmallParticle.transform.position = Vector3.up;
            BoxingPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash", 1, 0, true);

            yield return new WaitForSeconds(1.5f);

            BlockLayer.Remove();

            // The listener is added before Close so that Tool1Complete runs as part of this close.
            onCloseEvent.AddListener(() => 
            {
                BoxingPageManager.Instance.m_GameController.Tool1Complete();
            }
            );

            Close();
        }

        protected override void OnClose()
        {
            base.OnClose();

            // Plays the closet's "Close" animation only when the popup closes before all five
            // parts have landed and STEP_1 is false.
            if (m_Count < 5 && !BoxingPageManager.Instance.STEP_1)
                BoxingPageManager.Instance.m_GameController.m_ClosetRoot.GetComponent<Animator>().Play("Close");
        }

        public void ClosePopup()
        {
            // KillAll stops every DOTween tween, including the looping hand hint and any part
            // still moving, before the coroutines stop and the popup closes.
            DOTween.KillAll();
            StopAllCoroutines();
            this.Close();
        }

        public void ShakeBag()
        {
        }
    }
}
