/*
 * Runs a jigsaw popup in which scattered pieces are dropped onto target colliders. OnStart sets
 * the chip sprites and the background, and OnShow starts a looping hand hint. OnPartHover animates
 * each dropped piece into place, then hides it and shows the matching static piece under
 * m_TopPartsRoot. The fifth placed piece blocks input and starts Complete, which plays effects,
 * registers the tool-2 completion with BoxingPageManager and closes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace JALTARIO
{
    /// <summary>
    /// 衣柜拼图的第二关
    /// </summary>
    public class SchoolClosetPopup : BasePopUp
    {
        private int m_Count; //当前已完成拼图的数量
        public RectTransform handTip;

        [Space]
        public Transform m_TargetPoints; //拼图的目标点
        public Transform m_Parts; //散落的碎片组
        public Chip[] m_Chilps;

        [HideInInspector]
        public Image m_Bg; //拼图本身

        public Transform m_TopPartsRoot; //完整拼图静态图的父物体根

        private List<Transform> m_Childs = new List<Transform>(); //碎片散落子物体

        /// <summary>
        /// 游戏开始
        /// 赋值需要的UI图片之类的数据
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            for (int i = 0; i < m_Chilps.Length; i++)
            {
                m_Chilps[i].m_Chilp.sprite = loadedSprite[m_Chilps[i].m_ImageName];
                // SetNativeSize after setting the sprite keeps each chip at its sprite's pixel
                // size.
                m_Chilps[i].m_Chilp.SetNativeSize();
            }

            m_Bg.sprite = loadedSprite["Level_School/ClearClosetPopup/bg.png"];
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();

            StartCoroutine(Init());

            //开始时播放的音效
            AudioManager.Instance.PlaySoundEffect("Level_Spa/schoolbag", 1, 0, true);
        }

        //开始拼图之前的初始化操作
        private IEnumerator Init()
        {
            yield return new WaitForSeconds(0.3f);

            if (handTip)
            {
                handTip.gameObject.SetActive(true);
                // Loops the hand hint from its start to (-107, 18) every two seconds.
                handTip.DOAnchorPos(new Vector2(-107, 18), 2).SetLoops(-1, LoopType.Restart);
            }
        }

        /// <summary>
        /// 拼图碎片的点击监听
        /// </summary>
        /// <param name="tool"></param>
        public void OnPartHover(CollisionTriggerTool tool)
        {
            Transform part = tool.transform;
            Transform dest = tool.currentCollider.transform;
            // Timeline from the drop: the turn to the target angle plus two full turns runs 0 to
            // 1.5 s. The piece scales up to 1.2 from 0.5 to 1.0 s and down to 0.8 from 1.0 to 2.5
            // s. It moves to the target from 1.0 to 1.4 s, and at 1.4 s it is swapped for its
            // static copy.
            part.DOLocalRotate(dest.localEulerAngles + new Vector3(0, 0, 720), 1.5f, RotateMode.FastBeyond360);
            part.DOScale(Vector3.one * 1.2f, 0.5f).SetDelay(0.5f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/Click", 1, 0, true);
            part.DOScale(Vector3.one * 0.8f, 1.5f).SetDelay(1).SetEase(Ease.InQuad);
            part.DOMove(dest.position, 0.4f).SetEase(Ease.InOutSine).SetDelay(1).OnComplete(() => {
                BoxingPageManager.Instance.togetherParticle.transform.position = dest.position;
                BoxingPageManager.Instance.togetherParticle.Play();

                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny", 1, 0, true);
                // A piece counts only when its move completes, so the game ends after five moves
                // have completed.
                m_Count++;
                if (m_Count == 5)
                {
                    AudioManager.Instance.PlaySoundEffect("Level_Spa/alldone", 1, 0, true);
                    //成功后所有拼图消失，有一张完整的拼图展示
                    BlockLayer.Show("BlockLayer2");
                    StartCoroutine(Complete());
                }

                Transform targetPoint = m_TargetPoints.Find(part.name);
                part.gameObject.SetActive(false);
                // The static copy is found by the piece's name, so each piece needs a child of the
                // same name under m_TopPartsRoot.
                m_TopPartsRoot.Find(part.name).gameObject.SetActive(true);
            });//.OnComplete
            // The collider, the drag component and the tool are destroyed at drop time. The tweens
            // act on the transform, which remains.
            GameObject.Destroy(tool.currentCollider);
            GameObject.Destroy(tool.drager);
            GameObject.Destroy(tool);
        }

        // 拼图完成后的一系列效果
        IEnumerator Complete()
        {
            yield return new WaitForSeconds(1f);
            BoxingPageManager.Instance.quanpingsmallParticle.transform.position = Vector3.up;
            BoxingPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash", 1, 0, true);
            yield return new WaitForSeconds(1.5f);

            BlockLayer.Remove(0);
            onCloseEvent.AddListener(() => {
                BoxingPageManager.Instance.m_GameController.Tool2Complete();
            });
            Close();
        }

        public void ClosePopup()
        {
            // DOTween.KillAll stops every active tween, not just this popup's, and
            // StopAllCoroutines cancels a pending Complete before closing.
            DOTween.KillAll();
            StopAllCoroutines();
            Close();
        }
    }
}
