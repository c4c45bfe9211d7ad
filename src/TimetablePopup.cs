/*
 * Runs a drag-and-drop popup in which CHIP_COUNT items are placed on target slots.
 * MoveItemToStartSlot slides each item to its start slot and then enables dragging. Each
 * successful drop adds to the progress, plays effects, locks the item and snaps it onto the
 * target. The drop that brings the count to five reports tool 4 to BoxingPageManager and closes
 * the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace JALTARIO
{
    //拖拽正确的物品数量
    //拖拽正确时，出发x粉尘粒子
    //当拖放到声明的待合成物品的目标点上时，记录该物品目标点位置（如Y值高度可适当上提一点，尤其是笔这个点），物品也定位到该位置
    //销毁场景中已经拖放好的物品

    public class TimetablePopup : BasePopUp
    {
        public const int CHIP_COUNT = 5;

        // 拖拽结果对应原来的位置，比如该位置正确时显示什么样的图
        public List<RectTransform> m_DragStartSlot;
        public List<RectTransform> m_DragEndSlot;
        public List<RectTransform> m_DragItemList;
        public Transform m_Progress;
        public Transform[] m_FlashTips;
        public ImageInfo[] m_ImageList;

        /// <summary>
        /// Successful drops so far, shown as text such as 3 / 5. The drop that takes it to
        /// CHIP_COUNT ends the game.
        /// </summary>
        protected int m_RightChooseCount;

        private void Awake()
        {
            m_RightChooseCount = 0;
        }


        protected override void OnStart()
        {
            base.OnStart();

            for (int i = 0; i < m_ImageList.Length; i++)
            {
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].m_ImageName];
                m_ImageList[i].m_Image.SetNativeSize();
            }
        }

        public void MoveItemToStartSlot()
        {
            StartCoroutine(PlayMoveToStratSlotAnim());
        }

        // 物体放在目标点位上后的响应动作
        public void OnItemHover(CollisionTriggerTool tool)
        {
            // AddProgress runs before the snap coroutine starts, so the count already includes
            // this drop when the coroutine checks for the last item.
            AddProgress(tool.currentCollider.transform.position); //修改获取对应的进度条
            tool.SetDragEnable(false);
            // Dragging and the tool component are both switched off once the item is placed.
            tool.enabled = false;
            StartCoroutine(PlayPlaceItemSuccessAnim(tool)); //播放拖拽成功的动画
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/Click", 1, 0, true);
        }

        // 拖拽成功后物体位置细微调整
        public IEnumerator PlayPlaceItemSuccessAnim(CollisionTriggerTool tool)
        {
            Transform col = tool.currentCollider.transform;
            // The item goes back to unit scale while it moves to the collider's position over 0.3
            // s.
            tool.drager.dragTarget.DOScale(Vector3.one, 0.3f);
            HideFlashTios();
            // Only the last item's drop completes, after its 0.3 s snap, so it lands before the
            // popup closes.
            bool isLast = m_RightChooseCount >= CHIP_COUNT;
            yield return tool.drager.dragTarget.DOMove(col.position, 0.3f).WaitForCompletion();

            if (isLast)
            {
                BoxingPageManager.Instance.m_GameController.Tool4Complete();
                Close();
            }
        }

        // 滑动的动画
        public IEnumerator PlayMoveToStratSlotAnim()
        {
            yield return new WaitForSeconds(0.8f);
            for (int i = 0; i < m_DragItemList.Count; i++)
            {
                // Items and start slots are paired by index, so m_DragStartSlot needs at least as
                // many entries as m_DragItemList.
                m_DragItemList[i].DOAnchorPos(m_DragStartSlot[i].anchoredPosition, 0.5f);
            }
            //对应翻转图片放下的声音效果
            AudioManager.Instance.PlaySoundEffect("Common/GlassCrackCrunch1", 1, 0, true);
            // Waits out the 0.5 s slide before enabling each item's UGUIDrag and
            // CollisionTriggerTool, so no item can be grabbed mid-slide.
            yield return new WaitForSeconds(0.5f);
            for (int i = 0; i < m_DragItemList.Count; i++)
            {
                m_DragItemList[i].GetComponent<UGUIDrag>().enabled = true;
                m_DragItemList[i].GetComponent<CollisionTriggerTool>().enabled = true;
            }
        }

        public void AddProgress(Vector3 pos)
        {
            m_RightChooseCount++;
            // The counter is written to the Text component on m_Progress.
            m_Progress.GetComponent<Text>().text = m_RightChooseCount + " / " + CHIP_COUNT;

            //显示反光
            BoxingPageManager.Instance.togetherParticle.transform.position = pos;
            BoxingPageManager.Instance.togetherParticle.Play();

            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny", 1, 0, true);
        }

        public void ShowFlashTips()
        {
            for (int i = 0; i < m_FlashTips.Length; i++)
            {
                m_FlashTips[i].GetComponent<Image>().DOFade(1, 0.2f);
            }
        }

        public void HideFlashTios()
        {
            for (int i = 0; i < m_FlashTips.Length; i++)
            {
                m_FlashTips[i].GetComponent<Image>().DOKill();
                // Each tip's running fade is killed first. The tip then fades out over 0.2 s after
                // a 0.4 s delay.
                m_FlashTips[i].GetComponent<Image>().DOFade(0, 0.2f).SetDelay(0.4f);
            }
        }

        public void ClosePopup()
        {
            // KillAll stops every active DOTween tween, and StopAllCoroutines cancels any running
            // slide or snap before closing.
            DOTween.KillAll();
            StopAllCoroutines();
            Close();
        }
    }
}
