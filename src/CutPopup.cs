/*
 * Runs a two-step craft popup: the player drags scissors onto a cut mark, which plays a scripted
 * cut along fixed points, and then uses a pen on a paint mask until OnPaintComplete is called.
 * OnStart fills the images and sprite renderers from preloaded sprites, prepares the mask painter
 * and loads the chosen photo. OnShow slides the scissors in and starts a looping hand hint. The
 * scissor coroutine swaps the scissors for the pen and its hint. OnPaintComplete closes the popup
 * and hands m_CutPartRoot to the page's view controller, and BlockLayer covers input while each
 * scripted animation runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALTARIO
{
    public class CutPopup : BasePopUp
    {
        [Space]
        public RectTransform secondContent;

        public ImageInfo[] m_ImageList;
        public SpriteRendererInfo[] m_SpriteRendererList2;
        public SpriteRendererInfo[] m_SpriteRendererList;
        public RectTransform handTip;
        /// <summary>
        /// Mask painter for the pen step; its source texture must be assigned before Init is
        /// called, which is the order OnStart uses.
        /// </summary>
        public RenderTexturePainter m_ReadMaskPaint;
        public Transform m_Pen;
        public Transform m_Scissor;
        public SpriteRenderer m_Photo;
        public Transform m_PaperRoot;
        public Transform m_CutPartRoot;

        private Texture2D m_ScreenTexture;


        #region UI动画方法

        void Awake()
        {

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
            // Zeroing size delta and anchored position makes the popup's rect coincide with its
            // anchor rectangle.
            GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            GamePageManager.gamePageInstance.ResetSoundRandCount("default");
            for (int i = 0; i < m_ImageList.Length; i++)
            {
                // Each entry's ImageName keys the preloaded sprite dictionary, and SetNativeSize
                // then resizes the Image to that sprite's pixel size.
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].ImageName];
                m_ImageList[i].m_Image.SetNativeSize();
            }
            for (int i = 0; i < m_SpriteRendererList.Length; i++)
            {
                m_SpriteRendererList[i].m_SpriteRenderer.sprite = loadedSprite[m_SpriteRendererList[i].ImageName];
            }
            for (int i = 0; i < m_SpriteRendererList2.Length; i++)
            {
                // This list reads the static BasePageManager.loadedSprite, while the two loops
                // above use the unqualified loadedSprite.
                m_SpriteRendererList2[i].m_SpriteRenderer.sprite = BasePageManager.loadedSprite[m_SpriteRendererList2[i].ImageName];
            }

            m_ReadMaskPaint.sourceTexture = BasePageManager.loadedTexture2D[GamePageManager.S_ProjectCode + "/Level_DecoNotebook/CutPopup/redmark.png"];
            m_ReadMaskPaint.Init();

            // The chosen photo is read from the PhotoId preference, which defaults to 1; for id 3
            // the path ends in photo_3.png, and the coroutine loads that file into m_Photo.
            int photoId = PlayerPrefs.GetInt("PhotoId", 1);
            string path = GamePageManager.S_ProjectCode + "/Level_Dressup/ChoosePhotoPopup/photo_" + photoId + ".png";
            StartCoroutine(LoadSpriteAndReplace(path, m_Photo, null));
        }

        protected override void OnShow()
        {
            base.OnShow();
            ShowScissor();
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

        public void OnPaintComplete()
        {
            // Input stays blocked until PlayPaintCompleteAnim removes the layer 0.6 seconds later,
            // just before it closes the popup.
            BlockLayer.Show("BlockLayer2");
            DecoNotebookPageManager.Instance.quanpingsmallParticle.transform.position = m_ReadMaskPaint.transform.position;
            DecoNotebookPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny", 1, 0, true);
            m_Pen.GetComponent<UGUIDrag>().BackPosition();
            StartCoroutine(PlayPaintCompleteAnim());
        }

        public IEnumerator PlayPaintCompleteAnim()
        {
            m_Pen.GetComponent<UGUIDrag>().BackPosition();
            yield return new WaitForSeconds(0.6f);
            BlockLayer.Remove(0f);
            Close();
            // The listener passes the cut piece's root to OnTool5Complete so the page can continue
            // with that object.
            onCloseEvent.AddListener(() =>
            {
                DecoNotebookPageManager.Instance.viewController.OnTool5Complete(m_CutPartRoot);
            });
        }

        public void ShowPen()
        {
            m_Pen.gameObject.SetActive(true);
            // Slides the pen from its current spot to local X 0 over 0.8 seconds; HidePen reverses
            // this to -460 and deactivates the pen only once that tween completes.
            m_Pen.DOLocalMoveX(0, 0.8f).SetEase(Ease.OutBack);
        }

        public void HidePen()
        {
            m_Pen.DOLocalMoveX(-460, 0.8f).OnComplete(() =>
            {
                m_Pen.gameObject.SetActive(false);
            });
        }

        public void ShowScissor()
        {
            m_Scissor.gameObject.SetActive(true);
            m_Scissor.DOLocalMoveX(0, 0.8f).SetEase(Ease.OutBack);
            ShowCutTips();
        }

        public void HideScissor()
        {
            m_Scissor.DOLocalMoveX(-460, 0.8f).OnComplete(() =>
            {
                m_Scissor.gameObject.SetActive(false);
            });
        }

        public void OnSeissorHover(CollisionTriggerTool tool)
        {
            // Blocks input and turns off the tool's dragging so the scripted cut can't be
            // interrupted; PlaySerissorHoverAnim removes the block at its very end.
            BlockLayer.Show("BlockLayer2");
            tool.SetDragEnable(false);
            StartCoroutine(PlaySerissorHoverAnim(tool));
        }

        public IEnumerator PlaySerissorHoverAnim(CollisionTriggerTool tool)
        {
            // The collider's object holds child points Pos1 to Pos5 that trace the cut line. The
            // scissors reach Pos1 in 0.4 seconds and then follow the remaining points.
            Transform target = tool.currentCollider.transform;
            Transform point = target.Find("Pos1");
            tool.drager.dragTarget.DOMove(point.position, 0.4f);
            yield return new WaitForSeconds(0.4f);
            // The static scissors sprite is hidden while the frame animation child plays in its
            // place, and it is re-enabled after the cut.
            tool.drager.dragTarget.GetComponent<SpriteRenderer>().enabled = false;
            Transform scissorAnim = tool.drager.dragTarget.Find("ScissorAnim");
            scissorAnim.gameObject.SetActive(true);
            scissorAnim.GetComponent<SpriteFrameAnim>().Play();
            AudioManager.Instance.PlayMusic("JALTARIO/Level_DecoNotebook/papercut", 1f, true, false, true);
            for (int i = 2; i <= 5; i++)
            {
                point = target.Find("Pos" + i);
                tool.drager.dragTarget.DOMove(point.position, 1.8f);
                yield return new WaitForSeconds(1.8f);
                // After each leg the animation turns by 90 degrees, so it faces 90, 180, 270 and
                // 360 degrees on reaching Pos2 to Pos5; the four legs take 7.2 seconds in all.
                scissorAnim.localEulerAngles = new Vector3(0, 0, 90 * (i - 1));
            }
            AudioManager.Instance.StopMusicByPath("JALTARIO/Level_DecoNotebook/papercut");
            DecoNotebookPageManager.Instance.quanpingsmallParticle.transform.position = tool.currentCollider.transform.position;
            DecoNotebookPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny", 1, 0, true);
            scissorAnim.gameObject.SetActive(false);
            // With the cut done, the newspaper background and cut mark are hidden, and the cut
            // piece moves to (392, -250) at 2.2 times scale over 0.8 seconds.
            m_PaperRoot.Find("NewspaperBg1").gameObject.SetActive(false);
            m_PaperRoot.Find("CutMark").gameObject.SetActive(false);

            m_CutPartRoot.DOLocalMove(new Vector3(392, -250, 0), 0.8f);
            m_CutPartRoot.DOScale(Vector3.one * 2.2f, 0.8f);
            tool.drager.dragTarget.GetComponent<SpriteRenderer>().enabled = true;
            tool.drager.BackPosition();
            HideScissor();
            // The pen starts sliding in 0.4 seconds into the scissors' 0.8 second exit, and its
            // hint starts once the pen's own 0.8 second slide has ended.
            yield return new WaitForSeconds(0.4f);
            ShowPen();
            yield return new WaitForSeconds(0.8f);
            ShowPenTips();
            BlockLayer.Remove(0f);
        }

        public void ShowCutTips()
        {
            handTip.gameObject.SetActive(true);
            handTip.anchoredPosition = new Vector2(-3, -226);
            Sequence seq = DOTween.Sequence();
            Transform point = m_ReadMaskPaint.transform.Find("Pos1");
            // Resets the hand to (-3, -226) and loops it up to anchored Y 82, restarting every
            // second.
            handTip.DOAnchorPosY(82, 1f).SetEase(Ease.Linear).SetLoops(-1);
        }

        public void ShowPenTips()
        {
            handTip.gameObject.SetActive(true);
            handTip.anchoredPosition = new Vector2(-3, -226);
            Sequence seq = DOTween.Sequence();
            Transform point = m_ReadMaskPaint.transform.Find("Pos1");
            // Builds one looping path that takes 1 second to Pos1 on the mask and then 0.5 seconds
            // for each of Pos2 to Pos9, a 5 second cycle.
            seq.Append(handTip.DOMove(point.position, 1f).SetEase(Ease.Linear));
            for (int i = 2; i <= 9; i++)
            {
                point = m_ReadMaskPaint.transform.Find("Pos" + i);
                seq.Append(handTip.DOMove(point.position, 0.5f).SetEase(Ease.Linear));
            }
            seq.Play().SetLoops(-1);
        }

        public void hideTips()
        {
            // Kills tweens targeting the hand's transform before hiding it.
            handTip.DOKill();
            handTip.gameObject.SetActive(false);
        }
    }
}
