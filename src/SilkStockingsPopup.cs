/*
 * Runs a dress-up popup with two drag interactions. Tearing stockings goes through
 * OnSilkStockingsCrash, which swaps each torn piece to a "worn" sprite; the fourth tear closes the
 * popup and reports Tool4Complete. Moving bands onto the head goes through OnBandHover, which
 * tweens the band into place and steps the hair picture. The third band brings m_HairIndex to 4
 * and starts Finish, which reports Tool1Complete on close. A looping hand tip, started in OnShow,
 * shows the drag direction.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JALTARIO
{
    /// <summary>
    /// 丝袜游戏
    /// </summary>
    public class SilkStockingsPopup : BasePopUp
    {
        [Space]
        public RectTransform secondContent;
        public ImageInfo[] m_ImageList;
        public RectTransform handTip;
        public Image m_Hair;
        /// <summary>
        /// It starts at 1 and rises by one per band, so the third band reaches 4 and finishes.
        /// </summary>
        int m_HairIndex = 1;
        private Texture2D m_ScreenTexture;
        /// <summary>
        /// This counts tears, and four close the popup.
        /// </summary>
        public int m_CrashCount;

        private void Awake() {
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
            for (var i = 0; i < m_ImageList.Length; i++)
            {
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].ImageName];
                m_ImageList[i].m_Image.SetNativeSize();
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The hint slides from (-117,182) to (146,182) in 2 s and restarts forever until
            // HideTips kills it.
            ShowTips(new Vector2(-117, 182), new Vector2(146, 182));
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Dressup/o30");
        }

        public override void Close()
        {
            base.Close();
        }

        public void OnCloseClick()
        {
            // The socket is reset only on this close path.
            DressupPageManager.Instance.gameViewController.ResetSocket();
            Close();
        }

        protected override void OnClose()
        {
            base.OnClose();
            GamePageManager.gamePageInstance.ResetSoundRandCount("default");
        }

        /// <summary>
        /// Finish waits half a second, closes, and then queues Tool1Complete on the close event. It
        /// also removes the block layer that OnBandHover showed.
        /// </summary>
        private IEnumerator Finish()
        {
            yield return new WaitForSeconds(0.5f);
            Close();

            onCloseEvent.AddListener((() =>
            {
                DressupPageManager.Instance.gameViewController.Tool1Complete();
            }));
            BlockLayer.Remove();
        }

        /// <summary>
        /// 丝袜破裂
        /// </summary>
        public void OnSilkStockingsCrash(UIPull tool)
        {
            m_CrashCount++;
            // The tool's name must have an integer after the first underscore, so "stocking_3"
            // gives 3 and loads worn3.png from loadedSprite. Otherwise int.Parse throws.
            var index = int.Parse(tool.gameObject.name.Split('_')[1]);
            tool.transform.GetComponent<Image>().sprite =
                loadedSprite[GamePageManager.S_ProjectCode + "/Level_Dressup/SilkStockingsPopup/worn" + index + ".png"];
            if (m_CrashCount >= 4)
            {
                Close();
            
                onCloseEvent.AddListener((() =>
                {
                    DressupPageManager.Instance.gameViewController.Tool4Complete();
                }));
            }
        }

        /// <summary>
        /// 发带移动到头部
        /// </summary>
        /// <param name="tool"></param>
        public void OnBandHover(CollisionTriggerTool tool)
        {
            tool.HideDraggingTip();

            // The tool is disabled and dragging is turned off, so the band cannot be grabbed again
            // during the 0.4 s move.
            tool.enabled = false;
            tool.SetDragEnable(false);

            var seq = DOTween.Sequence();
            var dragTargetTrans = tool.currentCollider.transform;
            seq.Append(tool.drager.dragTarget.DOMove(dragTargetTrans.position, .4f));
            seq.Play();


            // Input stays blocked by "BlockLayer2" until the move completes, when
            // BlockLayer.Remove runs.
            BlockLayer.Show("BlockLayer2");
            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position =
                tool.currentCollider.transform.position;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny");

            seq.OnComplete(() =>
            {
                tool.gameObject.SetActive(false);
                tool.drager.dragTarget.gameObject.SetActive(false);
                m_HairIndex++;
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/Click");
                var hairSp = "Level_Makeup/MakeHairPopup/hair" + m_HairIndex + ".png";
                // The hair sprite is read from "hair" + m_HairIndex, so the first band loads
                // hair2.png.
                StartCoroutine(LoadSpriteAndReplace(hairSp, m_Hair));
                m_Hair.SetNativeSize();
                BlockLayer.Remove();
                if (m_HairIndex >= 4)
                {
                    AudioManager.Instance.PlaySoundEffect("Level_Makeup/vanessa12");

                    StartCoroutine(Finish());
                }
            });
        }

        public void ShowTips(Vector2 startPos, Vector2 endPos)
        {
            if (handTip)
            {
                handTip.gameObject.SetActive(true);
                handTip.anchoredPosition = startPos;
                handTip.DOAnchorPos(endPos, 2f).SetLoops(-1);
            }
        }

        public void HideTips()
        {
            if (handTip)
            {
                handTip.DOKill();
                handTip.gameObject.SetActive(false);
            }
        }
    }
}
