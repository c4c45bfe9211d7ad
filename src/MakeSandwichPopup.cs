/*
 * Drives a sandwich-making popup in two stages: a knife picks butter from a cup and spreads it on
 * bread, then three decorations are dragged onto the sandwich. Knife hovers move m_KnifeState from
 * idle to holding butter to used. Finishing the spread slides the knife away and brings the
 * decorations in. Each placed decoration increments m_DecorateCount, and the third swaps the
 * breads for the finished sandwich, blocks input and starts Finish, which closes the popup and
 * notifies the dining room view controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALTARIO
{
    public class MakeSandwichPopup : BasePopUp
    {
        [Space]
        public Transform m_CloseBtn;

        public RectTransform secondContent;

        public RectTransform m_Knife;
        public RectTransform m_Butter;

        public RectTransform m_Decorate1;
        public RectTransform m_Decorate2;
        public RectTransform m_Decorate3;
        public RectTransform m_Decorate1Drager;
        public RectTransform m_Decorate2Drager;
        public RectTransform m_Decorate3Drager;

        public RectTransform m_GoodSandwich;
        public RectTransform m_Bread1;
        public RectTransform m_Bread2;

        public ImageInfo[] m_ImageList;
        public Material diamodSpriteMat;
        public RectTransform handTip;

        #region UI动画方法

        /// <summary>
        /// Knife states only move forward: idle, then holding butter after touching the butter cup,
        /// then used once the bread is fully buttered.
        /// </summary>
        const int KNIFE_STATE_IDLE = 0;
        const int KNIFE_STATE_GET_BUTTER = 1;
        const int KNIFE_STATE_USED = 2;
        int m_KnifeState;
        int m_DecorateCount;

        void Awake()
        {

        }

        public void ShowDecorate()
        {
            m_Decorate1.gameObject.SetActive(true);
            m_Decorate2.gameObject.SetActive(true);
            m_Decorate3.gameObject.SetActive(true);
            // Each decoration's drag handle slides to its X position over 0.4 seconds, with starts
            // staggered by 0.2 seconds, so the last one settles 1.2 seconds after this call.
            m_Decorate1Drager.DOAnchorPosX(-160f, 0.4f).SetDelay(0.4f);
            m_Decorate2Drager.DOAnchorPosX(-30f, 0.4f).SetDelay(0.6f);
            m_Decorate3Drager.DOAnchorPosX(150f, 0.4f).SetDelay(0.8f);
        }

        #endregion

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
                // Each entry's name keys the preloaded sprite dictionary.
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].m_ImageName];
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        IEnumerator Finish()
        {
            // Waits 2 seconds so the finished sandwich and its effects stay on screen before
            // closing; the input block raised when the third decoration landed is removed here.
            yield return new WaitForSeconds(2f);
            Close();
            onCloseEvent.AddListener(() => {
                DiningRoomPageManager.Instance.viewController.OnTool2Complete();
            });
            BlockLayer.Remove(0);
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        public void OnKnifeHover(CollisionTriggerTool tool)
        {
            // The collider's name selects the step. Touching the cup only counts while the knife
            // is idle, so butter is picked up once.
            if (tool.currentCollider.name.Equals("BufferCup"))
            {
                if(m_KnifeState == KNIFE_STATE_IDLE)
                {
                    m_KnifeState = KNIFE_STATE_GET_BUTTER;
                    tool.drager.dragTarget.Find("Butter").gameObject.SetActive(true);
                    tool.drager.dragTarget.Find("Butter").GetComponent<Image>().DOFade(1f, 0.4f);
                }else
                {
                    return;
                }
            }else if (tool.currentCollider.name.Equals("BreadCollider"))
            {
                if (m_KnifeState == KNIFE_STATE_GET_BUTTER)
                {
                    Transform image = tool.currentCollider.transform.parent.Find("Image");
                    Color color = image.GetComponent<Image>().color;
                    // Each call raises the spread layer's alpha by 0.01, so starting from fully
                    // transparent, about a hundred calls over the bread are needed before the
                    // spread counts as done.
                    color.a += 0.01f;
                    image.GetComponent<Image>().color = color;
                    if (color.a >= 1f)
                    {
                        m_KnifeState = KNIFE_STATE_USED;
                        m_Butter.DOAnchorPosX(450f, 0.4f);
                        tool.drager.dragTarget.GetComponent<RectTransform>().DOAnchorPosX(450f, 0.4f);
                        DiningRoomPageManager.Instance.quanpingsmallParticle.transform.position = tool.currentCollider.transform.position;
                        DiningRoomPageManager.Instance.quanpingsmallParticle.Play();
                        AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny", 1, 0, true);
                        ShowDecorate();
                        // Disabling the tool and its drager stops further hovers, which keeps the
                        // state at used.
                        tool.SetDragEnable(false);
                        tool.drager.enabled = false;
                        AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0, true);
                        AudioManager.Instance.StopSoundEffect("Common/blusher_use");
                    }
                }
                else
                {
                    return;
                }
            }
        }

        public void OnDecorateHover(CollisionTriggerTool tool)
        {
            tool.SetDragEnable(false);
            tool.drager.enabled = false;
            // Reparenting to the collider's parent lets the local tweens below center the
            // decoration on its slot.
            tool.drager.dragTarget.SetParent(tool.currentCollider.transform.parent);
            StartCoroutine(PlayDecorateHoverAnim(tool));
            DiningRoomPageManager.Instance.quanpingsmallParticle.transform.position = tool.currentCollider.transform.position;
            DiningRoomPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny", 1, 0, true);
        }

        public IEnumerator PlayDecorateHoverAnim(CollisionTriggerTool tool)
        {
            tool.drager.dragTarget.GetComponent<RectTransform>().DOAnchorPosY(0, 0.1f);
            yield return new WaitForSeconds(0.1f);
            // After dropping to Y 0 in 0.1 seconds, the decoration hops to local zero along a 60
            // unit arc while scaling to one, both over 0.4 seconds.
            tool.drager.dragTarget.GetComponent<RectTransform>().DOLocalJump(Vector2.zero, 60, 1, 0.4f, true);
            tool.drager.dragTarget.DOScale(Vector3.one, 0.4f);
            yield return new WaitForSeconds(0.4f);
            // The count rises only after the placement animation, so the finish starts once the
            // third decoration has settled.
            m_DecorateCount++;
            if (m_DecorateCount >= 3)
            {
                DiningRoomPageManager.Instance.quanpingsmallParticle.transform.position = m_GoodSandwich.transform.position;
                DiningRoomPageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny", 1, 0, true);
                AudioManager.Instance.PlaySoundEffect("Level_Bakery/vanessa6", 1, 0, true);
                m_GoodSandwich.gameObject.SetActive(true);
                m_Bread1.gameObject.SetActive(false);
                m_Bread2.gameObject.SetActive(false);
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(Finish());
            }
        }

    }
}
