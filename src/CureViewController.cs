/*
 * Runs the interactive scene of a care level. It places sprites, zooms the scene container toward
 * a drop point while a tool is dragged, and plays a tween, particle and sound sequence when a tool
 * reaches its target. Most tool handlers follow one pattern: on hover the tool is disabled and an
 * input block is shown, a DOTween sequence or coroutine moves the drag target, and then the tool
 * is sent back and enabled again. The block is removed either directly or by a back handler that
 * unsubscribes itself. Finishing a step sets a STEP flag on a page manager and asks it to check
 * level completion. Shared fields hold the current bandaid target, the current tool, and counters
 * for cleaned leaves and hovered cups.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using System.IO;
using System.Collections.Generic;

namespace JALTARIO
{
    public class CureViewController : BaseView
    {
        /// <summary>
        /// Root of the zoomable scene. ZoomIn and ZoomOut scale and move it, and the star path is
        /// parented under it so that it zooms with the scene.
        /// </summary>
        public Transform m_Container;
        public Transform btnSkip;
        public AudioClip m_BgMusic;
        [Space]
        public SpriteRendererInfo[] m_SpriteRendererList;

        //-------------Tool1--------
        public SpriteRenderer m_BgMask;
        public SpriteRenderer m_Bg;
        public SpriteRenderer m_Doughnut;
        private int m_RubbishCount = 0;
        public Animator m_EndStoryAnimator;
        public Transform m_Scene1;
        public Transform m_Scene2;
        public Transform m_Decorate1;
        public Transform m_Decorate2;
        public Transform m_Decorate3;
        public Transform m_Coffee1;
        public Transform m_Coffee2;
        public Transform m_Plate;
        public SpriteRenderer bgColorSprite;
        public SpriteRenderer bgPaintSprite;


        //-----------tool3---------------
        public Animator m_MainRoleAnimator;
        public TalkUIController talkController;
        public Transform[] m_Grains;
        public Material[] m_GrainMat;

        [Space]
        public SpriteRenderer m_DeskMesh;
        //灯光
        public Animator m_LightAnimator;
        public Material m_LineMat;
        public Transform m_Bandaid1;
        public Transform m_Bandaid2;
        /// <summary>
        /// One flag per bandaid. SetBandaidFinished sets a flag using the number in the target's
        /// parent name, and GetIsBandaidFinished needs both flags set.
        /// </summary>
        private bool[] m_BandaidFinished = new bool[2] { false, false };

        public static bool s_BasketIsSet = false;



        /// <summary>
        /// Set by OnTool1Step2Click and polled each frame by PlayTool1HoverAnim while it waits for
        /// the player's tap.
        /// </summary>
        private bool m_tool1Step2Pressed = false;
        /// <summary>
        /// Bandaid sprite chosen in OnTool2Hover. ChangeBandaid and SetBandaidFinished read it, so
        /// a tool 2 hover has to happen before either is called.
        /// </summary>
        private Transform m_CurrentTarget;
        private int m_CofferCount = 0;
        /// <summary>
        /// Set by OnTool4Hover and OnTool5Hover. SetCurrentToolToDefault dereferences it, so it
        /// throws a NullReferenceException if neither hover has run yet.
        /// </summary>
        private CollisionTriggerTool m_CurrentTool;
        /// <summary>
        /// When PlayCleanAnim raises this to 3, the view switches from scene 1 to scene 2.
        /// </summary>
        private int m_CleanLeafCount = 0;//记录几个垃圾被清理
        /// <summary>
        /// True while a clean animation runs, so that hovers arriving in that time are ignored
        /// instead of starting overlapping animations.
        /// </summary>
        private bool m_IsInClean = false;
        public void Init()
        {
            // Each entry's ImageName must already be loaded in BasePageManager.loadedSprite under
            // that exact name before Init runs.
            for (int i = 0; i < m_SpriteRendererList.Length; i++)
            {
                m_SpriteRendererList[i].m_SpriteRenderer.sprite = BasePageManager.loadedSprite[m_SpriteRendererList[i].ImageName];
            }
        }

        public void StartGame(bool isFromSkip)
        {
            CurePageManager.Instance.uiController.StartCoroutine(CurePageManager.Instance.uiController.FlashWhiteScreen(0f, 1f));
            // Both run elsewhere than on this view, so starting them does not depend on this view
            // being active. The view is only activated inside the coroutine.
            CurePageManager.Instance.StartCoroutine(StartGameAnim());
        }

        /// <summary>
        /// Hides the story view, shows this view, resets the zoom container and slides the main
        /// role to its local origin over 0.5 s. It then waits 0.8 s, plays the sound and waits 5 s
        /// more, so the UI appears about 5.8 s after the start.
        /// </summary>
        public IEnumerator StartGameAnim()
        {
            CurePageManager.Instance.storyController.gameObject.SetActive(false);
            CurePageManager.Instance.viewController.gameObject.SetActive(true);
            CurePageManager.Instance.viewController.m_Container.localPosition = Vector3.zero;
            m_MainRoleAnimator.transform.DOLocalMove((Vector2.zero), 0.5f).SetEase(Ease.OutSine);
            yield return new WaitForSeconds(0.8f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Cure/o5", 1, 0, true);
            yield return new WaitForSeconds(5f);
            CurePageManager.Instance.uiController.StartCoroutine(CurePageManager.Instance.uiController.ShowUI());
        }

        public void OnTool1StartDrag(CollisionTriggerTool tool)
        {

            // Removing the handler before adding it keeps exactly one subscription, even when the
            // same tool is dragged many times.
            tool.drager.OnEndDragAction -= OnTool1EndDrag;
            tool.drager.OnEndDragAction += OnTool1EndDrag;
            // Zooms to 1.5x and moves the container to (-1.89, 3.4) over 0.5 s, so the drop area
            // is in view while dragging. The end-drag handler undoes this.
            ZoomIn(1.5f, new Vector3(-1.89f, 3.4f, 0), 0.5f);
        }


        public void OnTool1EndDrag(UGUIDrag drag, PointerEventData eventData)
        {
            ZoomOut();
        }


        /// <summary>
        /// Blocks input and turns the tool off so that it cannot trigger again while the coroutine
        /// runs. The coroutine runs on this view, so it stops if the view is deactivated.
        /// </summary>
        public void OnTool1Hover(CollisionTriggerTool tool)
        {
            BlockLayer.Show("BlockLayer2");
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.HideDraggingTip();
            CurePageManager.Instance.uiController.HideFirstBar();
            this.StartCoroutine(PlayTool1HoverAnim(tool));
        }

        public IEnumerator PlayTool1HoverAnim(CollisionTriggerTool tool)
        {
            Transform target = tool.drager.dragTarget;

            // Snaps the dragged image onto the collider and restores full scale over 0.4 s. The
            // 0.6 s wait lets this finish before the particles start.
            target.DOMove(tool.currentCollider.transform.position, 0.4f);
            target.DOScale(1f, 0.4f);
            yield return new WaitForSeconds(0.6f);
            tool.drager.dragTarget.GetComponentInChildren<ParticleSystem>().Play();

            // Fades out the sprite on the collider's parent while the particles play for 3 s.
            tool.currentCollider.transform.parent.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f);
            yield return new WaitForSeconds(3f);
            tool.drager.dragTarget.GetComponentInChildren<ParticleSystem>().Stop();
            // The returned transform is moved onto the tool's current position.
            Transform tool6 = CurePageManager.Instance.uiController.ShowTool(6, 1, false);
            tool6.position = tool.transform.position;


            tool.enabled = true;
            tool.drager.BackPosition();
            tool.drager.SetDefaultPosition();

            // This yoyo tint loops forever. It has to be killed below before the colour is reset,
            // or the running tween would overwrite the white.
            target.GetComponent<Image>().DOColor(new Color(0.8f, 0.8f, 0.8f), 0.3f).SetLoops(-1, LoopType.Yoyo);
            tool.currentCollider.transform.parent.Find("TouchTips").gameObject.SetActive(true);
            // Input is unblocked only while waiting for the player's tap. The block is shown again
            // after the tap and removed at the end.
            BlockLayer.Remove();
            // Polls once per frame until OnTool1Step2Click sets the flag.
            while (!m_tool1Step2Pressed)
            {
                yield return new WaitForEndOfFrame();
            }

            tool.currentCollider.transform.parent.Find("TouchTips").gameObject.SetActive(false);
            BlockLayer.Show("BlockLayer2");

            CurePageManager.Instance.uiController.ShowTool(1, 6, true);
            CurePageManager.Instance.uiController.ShowFirstBar();


            // Kills the looping yoyo tint started above before white is restored.
            target.GetComponent<Image>().DOKill(false);
            target.GetComponent<Image>().color = new Color(1f, 1f, 1f);
            tool.currentCollider.transform.parent.gameObject.SetActive(false);
            ZoomOut();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            GamePageManager.gamePageInstance.quanpingParticle.Play();
            // The flag guard makes the completion check run only the first time this step is
            // finished. STEP_1 is kept on GamePageManager, not on CurePageManager.
            if (!GamePageManager.gamePageInstance.STEP_1)
            {

                GamePageManager.gamePageInstance.STEP_1 = true;
                CurePageManager.Instance.CheckLevelComplete(true);
            }
            BlockLayer.Remove();
        }


        /// <summary>
        /// Meant to be wired to the tap target shown by TouchTips during PlayTool1HoverAnim. It
        /// only sets the flag that the coroutine polls.
        /// </summary>
        public void OnTool1Step2Click()
        {
            m_tool1Step2Pressed = true;
        }

        private void OnTool1Back(UGUIDrag drager)
        {
            Transform target = drager.dragTarget;

            target.GetComponent<Image>().DOFade(1, 0.1f);
            drager.OnTweenOverAction -= OnTool1Back;
            BlockLayer.Remove();
        }


        /// <summary>
        /// 镊子
        /// </summary>
        public void OnTool2StartDrag(CollisionTriggerTool tool)
        {
            tool.drager.OnEndDragAction -= OnTool2EndDrag;
            tool.drager.OnEndDragAction += OnTool2EndDrag;
            // Same zoom scale as tool 1, but centred at (-0.5, 3).
            ZoomIn(1.5f, new Vector3(-0.5f, 3f, 0), 0.5f);
        }
        
        public void OnTool2EndDrag(UGUIDrag drag, PointerEventData eventData)
        {
            ZoomOut();
        }


        public void OnTool2Hover(CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.HideDraggingTip();
            Transform target = tool.drager.dragTarget;


            // Only the move is inside the sequence, so OnComplete fires after the 0.4 s move. The
            // fade and scale run alongside it with the same duration.
            Sequence sequence = DOTween.Sequence();

            target.GetComponent<Image>().DOFade(0f, 0.4f);
            target.DOScale(Vector3.one, 0.4f);
            sequence.Append(target.DOMove(tool.currentCollider.transform.position, 0.4f));
            sequence.Play();

            // The bandaid must be a child named "Bandaid" of the collider's parent. It is stored
            // before OnComplete so that ChangeBandaid(1) finds it.
            m_CurrentTarget = tool.currentCollider.transform.parent.Find("Bandaid");
            BlockLayer.Show("BlockLayer2");
            sequence.OnComplete((() =>
            {
                ChangeBandaid(1);
                //隐藏镊子，出现调色板
                CurePageManager.Instance.uiController.ShowSecondBar(0);
                // OnTool2Back unsubscribes itself when the return tween ends. It zooms out,
                // restores the tool's alpha and removes the block shown above.
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += OnTool2Back;

                tool.SetDragEnable(true);
                tool.enabled = true;
            }));
        }

        /// <summary>
        /// Unsubscribes on its first call, so later returns of the same drager do not zoom out or
        /// remove the block again.
        /// </summary>
        private void OnTool2Back(UGUIDrag drager)
        {
            ZoomOut();
            drager.OnTweenOverAction -= OnTool2Back;
            drager.dragTarget.transform.GetComponent<Image>().DOFade(1, 0.1f);
            BlockLayer.Remove();
        }

        public void SetBandaidFinished()
        {
            // Takes the number after the first underscore of the bandaid's parent name and makes
            // it zero-based. For example, "Leg_2" gives index 1. A name with no underscore, a part
            // that is not a number, or a number outside 1..2 throws.
            int index = int.Parse(m_CurrentTarget.parent.name.Split('_')[1]) - 1;
            m_BandaidFinished[index] = true;
        }

        /// <summary>
        /// Returns true only when both bandaids have been marked finished.
        /// </summary>
        public bool GetIsBandaidFinished()
        {
            for (int i = 0; i < 2; i++)
            {
                if (!m_BandaidFinished[i])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 换色
        /// </summary>
        public void ChangeBandaid(int index)
        {
            AudioManager.Instance.PlaySoundEffect("Common/stars", 1, 0, true);
            // Builds the image path from the index. For example, index 1 gives
            // "JALTARIO/Level_Cure/bandaid/1.png".
            string imageName = "JALTARIO/Level_Cure/bandaid/" + index + ".png";
            GamePageManager.gamePageInstance.SetSounds("Common/lovely", "Level_Party/amazing", "Common/perfect");
            GamePageManager.gamePageInstance.PlayRandomSound();
            // Keeps the current target's local position and puts it on sorting order 2. It needs
            // m_CurrentTarget to be set by OnTool2Hover first.
            SetDecorateInfo(m_CurrentTarget.GetComponent<SpriteRenderer>(), imageName, m_CurrentTarget.localPosition, 2);
        }


        public void OnTool3StartDrag(CollisionTriggerTool tool)
        {
            // Registers OnTool1EndDrag. Like OnTool3EndDrag, its only effect is ZoomOut.
            tool.drager.OnEndDragAction -= OnTool1EndDrag;
            tool.drager.OnEndDragAction += OnTool1EndDrag;
            // Zooms to 1.5x centred at (0, -2) while this tool is dragged.
            ZoomIn(1.5f, new Vector3(0f, -2f, 0), 0.5f);
        }

        public void OnTool3EndDrag(UGUIDrag drag, PointerEventData eventData)
        {
            ZoomOut();          
        }


        /// <summary>
        /// Restores the tool's alpha and removes the hover block when the return tween ends, and
        /// unsubscribes itself so it runs once per return.
        /// </summary>
        private void OnTool3Back(UGUIDrag drager)
        {
            Transform target = drager.dragTarget;

            target.GetComponent<Image>().DOFade(1, 0.1f);
            drager.OnTweenOverAction -= OnTool3Back;
            BlockLayer.Remove();
        }

        public void OnTool3Hover(CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.HideDraggingTip();
            Transform target = tool.drager.dragTarget;


            Sequence sequence = DOTween.Sequence();

            target.GetComponent<Image>().DOFade(0f, 0.4f);
            target.DOScale(Vector3.one, 0.4f);
            sequence.Append(target.DOMove(tool.currentCollider.transform.position, 0.4f));
            sequence.AppendCallback(() => {

            });
            sequence.Play();
            BlockLayer.Show("BlockLayer2");
            // When the 0.4 s move ends, the comb popup opens and the tool is sent back.
            // OnTool3Back then removes the input block.
            sequence.OnComplete((() =>
            {
                CurePageManager.Instance.uiController.ShowCombHairPopup(tool.transform);
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += OnTool3Back;
                tool.SetDragEnable(true);
                tool.enabled = true;
            }));


        }




        public void OnTool3Complete()
        {
            ZoomOut();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            GamePageManager.gamePageInstance.quanpingParticle.Play();
            if (!GamePageManager.gamePageInstance.STEP_3)
            {
                GamePageManager.gamePageInstance.STEP_3 = true;
                CurePageManager.Instance.CheckLevelComplete(true);
            }

            // Swaps the hair slot children of the main role. Both paths must exist under the
            // animator's transform, or Find returns null and SetActive throws.
            m_MainRoleAnimator.transform.Find("slots/hair0/hair").gameObject.SetActive(true);
            m_MainRoleAnimator.transform.Find("slots/hair0/hair0").gameObject.SetActive(false);
        }

        /// <summary>
        /// Puts the current tool back into its draggable state: it is made active and enabled, its
        /// target is shown, and it returns to and records its default position.
        /// </summary>
        public void SetCurrentToolToDefault()
        {
            m_CurrentTool.gameObject.SetActive(true);
            m_CurrentTool.enabled = true;
            m_CurrentTool.drager.enabled = true;
            m_CurrentTool.SetDragEnable(true);
            m_CurrentTool.drager.dragTarget.gameObject.SetActive(true);
            m_CurrentTool.drager.BackPosition();
            m_CurrentTool.drager.SetDefaultPosition();
        }
        /// <summary>
        /// 包扎
        /// </summary>
        public void OnTool4Click(UITouchScale tool)
        {
            // Opens the same popup as OnTool4Hover, but from a tap with no drag.
            CurePageManager.Instance.uiController.ShowRepairShoesPopup(tool.transform);
        }


        public void OnTool4Hover(CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.HideDraggingTip();
            // Remembered so that SetCurrentToolToDefault can restore this tool later.
            m_CurrentTool = tool;
            Transform target = tool.drager.dragTarget;

            Sequence sequence = DOTween.Sequence();

            sequence.Append(target.DOMove(tool.currentCollider.transform.position, 0.4f));
            sequence.Play();
            BlockLayer.Show("BlockLayer2");
            sequence.OnComplete((() =>
            {
                tool.drager.BackPosition();
                CurePageManager.Instance.uiController.ShowRepairShoesPopup(tool.transform);
                tool.SetDragEnable(true);
                tool.enabled = true;
                // No back handler is registered here, so the block is removed as soon as the popup
                // opens, not when the tool has finished returning.
                BlockLayer.Remove();
            }));
        }


        private void OnTool4Back(UGUIDrag drager)
        {
            Transform target = drager.dragTarget;

            target.GetComponent<Image>().DOFade(1, 0.1f);
            drager.OnTweenOverAction -= OnTool4Back;
            BlockLayer.Remove();
        }

        public void OnTool4Complete()
        {
            BlockLayer.Show("BlockLayer2");
            this.StartCoroutine(PlayTool4CompleteAnimation());
        }

        /// <summary>
        /// Waits 1 s before the effects, then moves both bandaids to fixed local positions. STEP_4
        /// is also set by ShowFloorPaint, so whichever path runs first triggers the completion
        /// check.
        /// </summary>
        IEnumerator PlayTool4CompleteAnimation()
        {
            yield return new WaitForSeconds(1);
            CurePageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            m_MainRoleAnimator.Play("breath_0");
            m_Bandaid1.localPosition = new Vector3(0.237f, -3.342f);
            m_Bandaid2.localPosition = new Vector3(0.759f, -2.962f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/perfect");
            if (!CurePageManager.Instance.STEP_4)
            {
                CurePageManager.Instance.STEP_4 = true;
                CurePageManager.Instance.CheckLevelComplete(true);
            }
            BlockLayer.Remove();
        }

        #region 工具
        /// <summary>
        /// 进行连线操作
        /// </summary>
        public void OnTool5Click(UITouchScale tool)
        {
            CurePageManager.Instance.uiController.ShowConnectLinePopup(tool.transform);
        }
        
        public void OnTool5Hover(CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.HideDraggingTip();
            // Remembered so that SetCurrentToolToDefault can restore this tool later.
            m_CurrentTool = tool;
            Transform target = tool.drager.dragTarget;

            Sequence sequence = DOTween.Sequence();

            sequence.Append(target.DOMove(tool.currentCollider.transform.position, 0.4f));
            sequence.Play();
            BlockLayer.Show("BlockLayer2");
            sequence.OnComplete((() =>
            {
                tool.drager.BackPosition();
                CurePageManager.Instance.uiController.ShowConnectLinePopup(tool.transform);
                tool.SetDragEnable(true);
                tool.enabled = true;
                // The block is removed when the popup opens, as in OnTool4Hover.
                BlockLayer.Remove();
            }));
        }


        public void OnTool5Complete()
        {
            BlockLayer.Show("BlockLayer2");
            this.StartCoroutine(PlayTool5CompleteAnimation());
        }

        /// <summary>
        /// Waits 1 s, then plays the effects and the breath_1 animation. The completion check runs
        /// only on the first finish of step 5.
        /// </summary>
        IEnumerator PlayTool5CompleteAnimation()
        {
            yield return new WaitForSeconds(1);
            CurePageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            m_MainRoleAnimator.Play("breath_1");
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Common/alldonegirl");
            if (!CurePageManager.Instance.STEP_5)
            {
                CurePageManager.Instance.STEP_5 = true;
                CurePageManager.Instance.CheckLevelComplete(true);
            }
            BlockLayer.Remove();
        }


        private void OnTool5Back(UGUIDrag drager)
        {
            Transform target = drager.dragTarget;

            target.GetComponent<Image>().DOFade(1, 0.1f);
            drager.OnTweenOverAction -= OnTool5Back;
            BlockLayer.Remove();
        }
        #endregion
        #region 工具6
        public void OnTool6Hover(CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.HideDraggingTip();
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(PlayTool6HoverAnim(tool));
        }

        public IEnumerator PlayTool6HoverAnim(CollisionTriggerTool tool)
        {

            // First aligns the target vertically with the collider in 0.1 s. The jump then goes to
            // the collider with power 1, one bounce and 0.4 s duration, while shrinking to 0.4
            // scale.
            tool.drager.dragTarget.transform.DOMoveY(tool.currentCollider.transform.position.y, 0.1f);
            yield return new WaitForSeconds(0.1f);
            tool.drager.dragTarget.GetComponent<RectTransform>().DOJump(tool.currentCollider.transform.position, 1f, 1, 0.4f);
            tool.drager.dragTarget.DOScale(Vector3.one * 0.4f, 0.4f);
            yield return new WaitForSeconds(0.4f);
            // OnTool6Complete shows its own block and removes it after 1 s. The block from
            // OnTool6Hover is removed by OnTool6Back when the tool has returned.
            OnTool6Complete();
            // The tool is sent back while OnTool6Complete's own block is still up. OnTool6Back
            // runs when the return tween ends.
            tool.drager.BackPosition();
            tool.drager.SetDefaultPosition();
            tool.drager.OnTweenOverAction += OnTool6Back;
            tool.SetDragEnable(true);
            tool.enabled = true;
        }

        /// <summary>
        /// Restores alpha, changes the tool bar through ShowTool(2, 6, true) and removes the hover
        /// block. It unsubscribes itself so it runs once.
        /// </summary>
        private void OnTool6Back(UGUIDrag drager)
        {
            Transform target = drager.dragTarget;
            target.GetComponent<Image>().DOFade(1, 0.1f);
            drager.OnTweenOverAction -= OnTool6Back;
            CurePageManager.Instance.uiController.ShowTool(2, 6, true);
            BlockLayer.Remove();
        }

        public void OnTool6Complete()
        {
            BlockLayer.Show("BlockLayer2");
            this.StartCoroutine(StartTool6CompleteAnimation());
        }

        /// <summary>
        /// Plays the sandwich animation and marks step 2. The block from OnTool6Complete stays for
        /// 1 s so the effect cannot be interrupted.
        /// </summary>
        IEnumerator StartTool6CompleteAnimation()
        {
            CurePageManager.Instance.quanpingParticle.Play();
            m_MainRoleAnimator.Play("sandwich");
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            if (!CurePageManager.Instance.STEP_2)
            {
                CurePageManager.Instance.STEP_2 = true;
                CurePageManager.Instance.CheckLevelComplete(true);
            }
            yield return new WaitForSeconds(1);
            BlockLayer.Remove();
        }
        #endregion


        #region tool7
        public void ChangeBg(int index)
        {
            // PlayChangeBgAnim removes the block before returning, so the block only spans this
            // synchronous call and not the sprite load.
            BlockLayer.Show("BlockLayer2");
            PlayChangeBgAnim(index);
        }

        public void OnTool2Complete()
        {
            BlockLayer.Show("BlockLayer2");
            this.StartCoroutine(StartTool2CompleteAnimation());
        }

        IEnumerator StartTool2CompleteAnimation()
        {
            CurePageManager.Instance.quanpingParticle.Play();
            // Swaps the tool bar back to tool 6 and shows a timed tip, then keeps input blocked
            // for 1 s.
            CurePageManager.Instance.uiController.ShowTool(6, 2, true);
            CurePageManager.Instance.uiController.ShowTips(new Vector2(-245, 85), new Vector2(33, 63), 2f);
            yield return new WaitForSeconds(1);
            BlockLayer.Remove();
        }

        public void PlayChangeBgAnim(int index)
        {
            AudioManager.Instance.PlaySoundEffect("Common/stars", 1, 0, true);
            // For example, index 3 loads "Level_Party/bg3.jpg" into m_Bg. The load runs as a
            // coroutine, so the sprite may change after this method returns.
            string imageName = "Level_Party/bg" + index + ".jpg";
            StartCoroutine(LoadSpriteAndReplace(imageName, m_Bg));
            GamePageManager.gamePageInstance.SetSounds("Common/lovely", "Level_Party/amazing", "Common/perfect");
            GamePageManager.gamePageInstance.PlayRandomSound();
            BlockLayer.Remove();
        }
        #endregion

        #region 装饰
        private void OnDecollateComplete()
        {
            BlockLayer.Remove();
        }

        /// <summary>
        /// Position and sorting order change at once, but the sprite is replaced by a coroutine, so
        /// it may appear later. A ParticleSystem in the decoration's children, if any, plays as
        /// feedback.
        /// </summary>
        public void SetDecorateInfo(SpriteRenderer decorate, string imagePath, Vector3 pos, int sortingOrder)
        {
            decorate.transform.localPosition = pos;
            decorate.sortingOrder = sortingOrder;
            StartCoroutine(LoadSpriteAndReplace(imagePath, decorate, (obj) => { }));
            var pthandle = decorate.GetComponentInChildren<ParticleSystem>();
            if (pthandle != null) { pthandle.Play(); }
        }

        public void ChangeBalloon(int index)
        {
            AudioManager.Instance.PlaySoundEffect("Common/stars", 1, 0, true);
            GamePageManager.gamePageInstance.SetSounds("Common/nice", "Common/perfect", "Common/good_Job");
            GamePageManager.gamePageInstance.PlayRandomSound();
            // The decoration sprite is the child named "Sprite" under m_Decorate1. It is reset to
            // its local origin with sorting order 0.
            SpriteRenderer decorate = m_Decorate1.Find("Sprite").GetComponent<SpriteRenderer>();
            // For example, index 2 gives "Level_Party/Balloon/balloon_2.png".
            string imagePath = "Level_Party/Balloon/balloon_" + index + ".png";
            SetDecorateInfo(decorate, imagePath, new Vector3(0, 0, 0), 0);
        }

        public void ChangeMic(int index)
        {
            AudioManager.Instance.PlaySoundEffect("Common/stars", 1, 0, true);
            GamePageManager.gamePageInstance.SetSounds("Common/lovely", "Common/cool", "Common/good_job");
            GamePageManager.gamePageInstance.PlayRandomSound();
            SpriteRenderer decorate = m_Decorate2.Find("Sprite").GetComponent<SpriteRenderer>();
            // For example, index 1 gives "Level_Party/Mic/mic_1.png", placed like the balloon but
            // under m_Decorate2.
            string imagePath = "Level_Party/Mic/mic_" + index + ".png";
            SetDecorateInfo(decorate, imagePath, new Vector3(0, 0, 0), 0);
        }
        #endregion


        /// <summary>
        /// index must be a valid position in m_GrainMat. Each grain must have a child named
        /// "ParticleSystem".
        /// </summary>
        public void ChangeGrain(int index)
        {
            AudioManager.Instance.PlaySoundEffect("Common/stars", 1, 0, true);
            GamePageManager.gamePageInstance.SetSounds("Common/sparking", "Common/stunning", "Common/amazing");
            GamePageManager.gamePageInstance.PlayRandomSound();
            for (int i = 0; i < m_Grains.Length; i++)
            {

                // All grains are shown and get the new material first. PlayChangeGrainAnim then
                // starts their particles one after another.
                m_Grains[i].gameObject.SetActive(true);
                ParticleSystemRenderer psr = m_Grains[i].Find("ParticleSystem").GetComponent<ParticleSystemRenderer>();
                psr.material = m_GrainMat[index];
            }
            StartCoroutine(PlayChangeGrainAnim());
        }
        /// <summary>
        /// Assigns the given sprite directly, with no loading step, after starting the replace
        /// particles.
        /// </summary>
        public void ChangeDoughnut(Sprite sp)
        {
            AudioManager.Instance.PlaySoundEffect("Common/stars", 1, 0, true);
            m_Doughnut.transform.Find("ReplaceParticle").GetComponent<ParticleSystem>().Play();
            GamePageManager.gamePageInstance.SetSounds("Common/sparking", "Common/stunning", "Common/amazing");
            GamePageManager.gamePageInstance.PlayRandomSound();
            m_Doughnut.sprite = sp;

        }

        /// <summary>
        /// Starts each grain's particles 0.3 s after the previous one. For example, with 4 grains
        /// the last starts 0.9 s after the first.
        /// </summary>
        public IEnumerator PlayChangeGrainAnim()
        {
            for (int i = 0; i < m_Grains.Length; i++)
            {
                ParticleSystem ps = m_Grains[i].Find("ParticleSystem").GetComponent<ParticleSystem>();
                ps.Play();
                yield return new WaitForSeconds(0.3f);
            }
        }

        public void ShowFloorPaint(Color bgColor, Texture2D tex, int deskMeshIndex)
        {
            AudioManager.Instance.PlaySoundEffect("lv5/trendystyle", 1, 0, true);
            if (bgPaintSprite)
            {
                //destroy textrue

                if (bgPaintSprite.sprite)
                {
                    // The previous painted sprite and its texture are destroyed before the new
                    // ones are made. So the texture passed in becomes owned by this view and is
                    // destroyed on the next call.
                    DestroyImmediate(bgPaintSprite.sprite.texture);
                    DestroyImmediate(bgPaintSprite.sprite);
                }

                bgPaintSprite.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.one * 0.5f);
                // Fits the painted sprite to the screen's short side. At 768x1136 the two ratios
                // match, so the height branch gives 1136/1136/0.94 ≈ 1.064 on x and 1/1.4 ≈ 0.714
                // on y. At 1536x2048 the ratio is 1.333, below 1.479, so the width branch
                // gives 768/1536/0.94 ≈ 0.532 on x and ≈ 0.357 on y.
                float scaleRatio = 1136f / Screen.height / 0.94f;
                float scaleRatio2 = 1136f / Screen.height / 1.4f;
                float expectRatio = (1136f / 768f);
                float realRatio = Screen.height / (float)Screen.width;
                if (realRatio < expectRatio)
                {
                    scaleRatio = 768f / Screen.width / 0.94f;
                    scaleRatio2 = 768f / Screen.width / 1.4f;
                }
                bgPaintSprite.transform.localScale = new Vector3(scaleRatio, scaleRatio2, 1f);
            }
            if (bgColorSprite)
            {
                bgColorSprite.color = bgColor;
                bgColorSprite.GetComponentInChildren<ParticleSystem>().Play();

            }
            // Passing -1 hides the desk mesh. Any other index loads
            // "Level_Party/DeskPaint/Mesh/<index>.png" and activates the mesh only when the load
            // callback runs.
            if (deskMeshIndex != -1)
            {
                StartCoroutine(LoadSpriteAndReplace("Level_Party/DeskPaint/Mesh/" + deskMeshIndex + ".png", m_DeskMesh, (obj) =>
                {
                    m_DeskMesh.gameObject.SetActive(true);
                }));
            }
            else
            {
                m_DeskMesh.gameObject.SetActive(false);
            }
            // Shares STEP_4 with the tool 4 completion. The particles, sound and completion check
            // run only the first time either path sets it.
            if (!CurePageManager.Instance.STEP_4)
            {
                CurePageManager.Instance.quanpingParticle.Play();
                CurePageManager.Instance.STEP_4 = true;
                CurePageManager.Instance.CheckLevelComplete(true);
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            }
        }


        private void OnDisable()
        {
        }

        #region 新工具
        public void OnBesomHover(SpriteCollisionTriggerTool tool)
        {
            if (m_IsInClean)
            {
                return;
            }
            // Set before the coroutine starts and cleared at its end, so one clean runs at a time.
            m_IsInClean = true;


            StartCoroutine(PlayCleanAnim(tool));
        }

        public IEnumerator PlayCleanAnim(SpriteCollisionTriggerTool tool)
        {
            if (tool.hoverCollider2D == null)
            {
                yield return null;
            }
            Collider2D collider = tool.hoverCollider2D;
            // Turning off the leaf's collider keeps the same leaf from being hovered and counted
            // again.
            collider.enabled = false;
            tool.transform.DOLocalRotate(new Vector3(0, 0, 17), 0.3f, RotateMode.Fast);
            tool.transform.GetComponentInChildren<ParticleSystem>().Play();
            AudioManager.Instance.PlaySoundEffect("Common/blusher_use");
            // A clean takes 0.2 + 0.2 + 0.8 = 1.2 s before the count goes up and the next hover is
            // accepted.
            yield return new WaitForSeconds(0.2f);
            collider.transform.DOLocalMoveX(collider.transform.position.x + 15, 2f);
            collider.transform.DOLocalRotate(new Vector3(0, 0, 5), 0.2f, RotateMode.Fast);
            tool.transform.GetComponentInChildren<ParticleSystem>().Stop();
            yield return new WaitForSeconds(0.2f);
            tool.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.2f);            
            yield return new WaitForSeconds(0.8f);
            m_CleanLeafCount++;
            // On the third cleaned leaf, the view shows the UI, flashes white, swaps scene 1 for
            // scene 2 and shifts the main role's parent to x = 0.08.
            if (m_CleanLeafCount >= 3)
            {
                AudioManager.Instance.PlaySoundEffect("Level_Party/alldonegirl");
                CurePageManager.Instance.uiController.StartCoroutine(CurePageManager.Instance.uiController.ShowUI());
                m_Scene1.gameObject.SetActive(false);
                this.StartCoroutine(CurePageManager.Instance.uiController.FlashWhiteScreen(0f, 0.8f));
                m_Scene2.gameObject.SetActive(true);
                m_MainRoleAnimator.transform.parent.DOLocalMoveX(0.08f, 0.2f);
            }
            m_IsInClean = false;
        }
        #endregion

        #region 拖拽放大场景

        /// <summary>
        /// The scale and position tweens run together with the same duration and OutQuart ease, so
        /// the zoom stays centred on the chosen point.
        /// </summary>
        public void ZoomIn(float scale, Vector3 endPos, float duration)
        {
            m_Container.DOScale(scale, duration).SetEase(Ease.OutQuart);
            m_Container.DOLocalMove(endPos, duration).SetEase(Ease.OutQuart);
        }

        /// <summary>
        /// Returns the container to scale 1 at its local origin over a fixed 0.4 s, whatever values
        /// ZoomIn used.
        /// </summary>
        public void ZoomOut()
        {
            m_Container.DOScale(1f, 0.4f).SetEase(Ease.OutQuart);
            m_Container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.OutQuart);
        }
        #endregion

        /// <summary>
        /// 加载光斑path
        /// </summary>
        public void LoadStarPath(Transform btn)
        {
            StarGamePopup _popup = CurePageManager.Instance.uiController.ShowStarGamePopup(btn);
            // The path prefab is loaded from Resources by the name "StarPath" and parented under
            // the container, with its scale and position reset. It is destroyed when the popup
            // closes.
            m_PathPoint = Instantiate(Resources.Load<Transform>("StarPath"));
            m_PathPoint.SetParent(m_Container);
            m_PathPoint.transform.localScale = Vector3.one;
            m_PathPoint.transform.localPosition = Vector3.zero;
            _popup.onCloseEvent.AddListener(DestoryPathPoint);
        }

        /// <summary>
        /// Destroys only the path most recently created by LoadStarPath, since m_PathPoint holds
        /// one instance.
        /// </summary>
        public void DestoryPathPoint()
        {
            Destroy(m_PathPoint.gameObject);
        }

        public static bool s_LightIsSet = false;
        private Transform m_PathPoint;

        /// <summary>
        /// Counts cup hovers. When it reaches 2, the story animator is resumed at normal speed.
        /// </summary>
        private int m_HoverCupCount;
        public void OnCupStartDrag()
        {
            CurePageManager.Instance.storyController.m_StoryAnimator.transform.Find("DragCupTips").gameObject.SetActive(false);
        }
        
        public void OnCupHover(SpriteCollisionTriggerTool tool)
        {
            tool.HideDraggingTips();
            // The dropped cup's drag image is hidden, and a skeleton animation is chosen by the
            // cup's object name. Names other than Cup1 and Cup2 play no animation but still count.
            tool.m_drag.dragTarget.gameObject.SetActive(false);
            if (tool.gameObject.name.Equals("Cup1"))
            {
                CurePageManager.Instance.storyController.m_StoryAnimator.transform.GetComponent<AnimatorEventTool>().PlaySkeletonAnimation("Vanessa|2_2-breath|1");
            }
            else if (tool.gameObject.name.Equals("Cup2"))
            {
                CurePageManager.Instance.storyController.m_StoryAnimator.transform.GetComponent<AnimatorEventTool>().PlaySkeletonAnimation("Kimberty|5-breath|1");
            }
            m_HoverCupCount++;
            CurePageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            // The count goes up on every hover and not per distinct cup, so any two hovers set the
            // story animator's speed back to 1.
            if (m_HoverCupCount >= 2)
            {
                CurePageManager.Instance.storyController.m_StoryAnimator.speed = 1f;
            }
        }
    }
}
