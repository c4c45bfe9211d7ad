/*
 * Drives the boxing level's play scene. Init loads sprites and textures into the scene renderers.
 * Each dragged or clicked tool is then tweened onto its drop target, changes the character's slot
 * objects and reports progress to BoxingPageManager. Progress is held in the page manager's STEP_1
 * to STEP_5 flags. Each tool sets its flag once and plays the full-screen particle, and
 * CheckLevelComplete then decides when tool 5 and the completion button appear. Tool 1 and the
 * ornament and closet bars all count toward STEP_1, and the timed end story can be cut short by
 * OnClickSkip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace JALTARIO
{
    public class BoxingGameController : BaseView
    {
        public static int s_CakeCardWidth = 230;
        public static int s_CakeCardHeight = 152;

        /// <summary>
        /// Set in Awake, so it is null before this object wakes, and any instance that wakes later
        /// replaces it.
        /// </summary>
        public static BoxingGameController Instance;

        /// <summary>
        /// Root that ZoomIn and ZoomOut scale and move; ZoomOut always returns it to scale 1 at the
        /// local origin.
        /// </summary>
        public Transform m_Container;

        [Space]

        public SpriteRenderer m_Bg;
        public AudioClip m_BackgroundMusic;

        /// <summary>
        /// Each entry's renderer gets the sprite stored under its ImageName in
        /// BasePageManager.loadedSprite during Init, so every ImageName must already be loaded
        /// before Init runs.
        /// </summary>
        public SpriteRendererInfo[] m_SpriteRendererList;
        /// <summary>
        /// Textures are swapped in Init, with SetCatchedTex called before SetTexture for each
        /// entry, and ResetTex is called for every entry in OnDestroy.
        /// </summary>
        public CustomMaterialInfo[] m_CustomMaterialInfoList;

        /// <summary> 人物动画器 </summary>
        [Space]
        public Animator m_MainRoleAnimator;

        /// <summary> 衣柜的根节点 </summary>
        public Transform m_ClosetRoot;
        public Transform m_Timetable;
        public Transform m_BookInCloset;

        /// <summary> 桌面装饰 </summary>
        public SpriteRenderer m_Deco;
        /// <summary> 上面的衣服 </summary>
        public SpriteRenderer m_ClothUp;
        /// <summary> 下面的衣服 </summary>
        public SpriteRenderer m_ClothDown;

        /// <summary>
        /// Mini-game started by OnTool5Click.
        /// </summary>
        public BoxingGame m_BoxingGame;

        /// <summary>
        /// Set by ChangeDeco and ChangeCloth. Until the matching flag is true, CloseSelectDeco or
        /// CloseSelectCloth returns at once, so closing a bar without a pick gives no progress.
        /// </summary>
        bool m_DecoIsSet = false;
        bool m_ClothIsSet = false;

        /// <summary>
        /// Called from BoxingPageManager.Init; sprites and textures are assigned before the breath
        /// animation starts.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < m_SpriteRendererList.Length; i++)
            {
                m_SpriteRendererList[i].m_SpriteRenderer.sprite = BasePageManager.loadedSprite[m_SpriteRendererList[i].ImageName];
            }

            for (int i = 0; i < m_CustomMaterialInfoList.Length; i++)
            {
                m_CustomMaterialInfoList[i].SetCatchedTex();
                m_CustomMaterialInfoList[i].SetTexture(BasePageManager.loadedTexture2D[m_CustomMaterialInfoList[i].TextureName]);
            }

            // 播放动画
            m_MainRoleAnimator.Play("breath");
        }

        void OnDestroy()
        {
            for (int i = 0; i < m_CustomMaterialInfoList.Length; i++)
            {
                m_CustomMaterialInfoList[i].ResetTex();
            }
        }

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Registers two sound lists under the keys used by the top buffer and the card editor once
        /// preloading has finished.
        /// </summary>
        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
            GamePageManager.gamePageInstance.SetSounds(new string[] { "Common/amazing", "Common/great", "Common/lovely" }, 3, "select_top_buffer");
            GamePageManager.gamePageInstance.SetSounds(new string[] { "Common/amazing", "Common/great", "Common/lovely" , "Common/nice", "Common/great", "Common/good_job"}, 3, "select_card_editor");
        }

        #region 工具一

        /// <summary>
        /// Dragging and the tool component are switched off while the tool tweens for 0.2 s onto
        /// the collider it touches, so it cannot be grabbed mid-move. When the tween ends,
        /// secondary bar 0 opens, the tool goes back and both are switched on again. STEP_1 is not
        /// set here; Tool1Complete or closing a bar sets it.
        /// </summary>
        public void OnTool1Hover(CollisionTriggerTool tool)
        {
            tool.SetDragEnable(false);
            tool.enabled = false;

            Sequence seq = DOTween.Sequence();

            Transform col = tool.currentCollider.transform;
            seq.Append(tool.drager.dragTarget.DOMove(col.position, 0.2f)).Play();
            tool.HideDraggingTip();

            seq.OnComplete(() =>
            {
                BoxingPageManager.Instance.m_UiController.ShowSecondBar(0);
                tool.drager.BackPosition();

                tool.SetDragEnable(true);
                tool.enabled = true;
            });
        }


        /// <summary>
        /// Setting STEP_1 and unlocking tool 2 happen only on the first call, while the particle,
        /// progress check and sound repeat on every call.
        /// </summary>
        public void Tool1Complete()
        {
            if (!BoxingPageManager.Instance.STEP_1)
            {
                BoxingPageManager.Instance.STEP_1 = true;
                BoxingPageManager.Instance.m_UiController.SetToolEnable(2);
            }
            BoxingPageManager.Instance.quanpingParticle.Play();
            BoxingPageManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
        }


        public void ShowClearClosetPopup(Transform pos)
        {
            BasePopUp.Show<ClearClosetPopup>("ClearClosetPopup", pos);
        }

        #endregion




        #region 工具二

        /// <summary>
        /// Unlike tools 1, 3 and 4, this path uses a coroutine and a block layer that covers input
        /// until the hair popup is opened.
        /// </summary>
        public void OnTool2Hover(CollisionTriggerTool tool)
        {
            BlockLayer.Show("BlockLayer2");

            tool.SetDragEnable(false);
            tool.enabled = false;
            tool.HideDraggingTip();

            StartCoroutine(PlayTool2HoverAnim(tool));
        }

        public void ShowMakeHairPopup(Transform pos)
        {
            BasePopUp.Show<MakeHairPopup>("MakeHairPopup", pos);
        }

        /// <summary>
        /// Waits 0.52 s, longer than the 0.2 s move, then removes the block layer, opens the hair
        /// popup at the tool and puts the tool back with dragging switched on again.
        /// </summary>
        public IEnumerator PlayTool2HoverAnim(CollisionTriggerTool tool)
        {

            Transform col = tool.currentCollider.transform;
            tool.drager.dragTarget.DOMove(col.position, 0.2f);
            yield return new WaitForSeconds(0.52f);
            BlockLayer.Remove();

            tool.drager.dragTarget.gameObject.SetActive(true);
            ShowMakeHairPopup(tool.transform);

            tool.drager.BackPosition();
            tool.drager.SetDefaultPosition();

            tool.SetDragEnable(true);
            tool.enabled = true;
        }

        /// <summary>
        /// No further tool is unlocked here, unlike Tool1Complete; the hair change, particle and
        /// progress check run on every call.
        /// </summary>
        public void Tool2Complete()
        {
            if (!BoxingPageManager.Instance.STEP_2)
            {
                BoxingPageManager.Instance.STEP_2 = true;
            }

            ChangeHair();
            BoxingPageManager.Instance.quanpingParticle.Play();
            BoxingPageManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
        }

        /// <summary>
        /// Toggles child objects found by path under the animator. Transform.Find returns null for
        /// a path that does not exist, so renaming these slots makes these lines throw.
        /// </summary>
        public void ChangeHair()
        {
            m_MainRoleAnimator.transform.Find("slots/hair/hair").gameObject.SetActive(true);
            m_MainRoleAnimator.transform.Find("slots/hair/hair2").gameObject.SetActive(false);
            m_MainRoleAnimator.transform.Find("slots/fadai/fadai").gameObject.SetActive(true);
        }

        #endregion




        #region 工具三

        /// <summary>
        /// Tool 3 finishes on the drop itself, with no popup: the gloves appear, and STEP_3 and the
        /// progress check happen only on the first drop. Dragging and the component are not
        /// switched back on in the callback.
        /// </summary>
        public void OnTool3Hover(CollisionTriggerTool tool)
        {

            tool.SetDragEnable(false);
            tool.enabled = false;

            Sequence seq = DOTween.Sequence();

            Transform col = tool.currentCollider.transform;
            seq.Append(tool.drager.dragTarget.DOMove(col.position, 0.2f)).Play();
            tool.HideDraggingTip();

            seq.OnComplete(() =>
            {
                ShowShouTao();

                BoxingPageManager.Instance.quanpingParticle.Play();
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
                if (!BoxingPageManager.Instance.STEP_3)
                {
                    BoxingPageManager.Instance.STEP_3 = true;
                    BoxingPageManager.Instance.CheckLevelComplete();
                }

                tool.drager.BackPosition();
                tool.drager.SetDefaultPosition();
            });
        }

        /// <summary>
        /// Shows both glove slots and hides both hand slots; PlayTool5CompleteAnim later swaps
        /// shoutao20 for shoutao2 and back.
        /// </summary>
        public void ShowShouTao()
        {
            m_MainRoleAnimator.transform.Find("slots/shoutao1/shoutao1").gameObject.SetActive(true);
            m_MainRoleAnimator.transform.Find("slots/shoutao20/shoutao20").gameObject.SetActive(true);
            m_MainRoleAnimator.transform.Find("slots/shou1/shou1").gameObject.SetActive(false);
            m_MainRoleAnimator.transform.Find("slots/shou2/shou2").gameObject.SetActive(false);
        }

        #endregion




        #region 工具四

        /// <summary>
        /// Tool 4 has two stages. Dropping it shows the bag and replaces the first bar with the
        /// plate. The step counts only when a plate item is dropped through OnShaBaoDecoHover,
        /// which calls Tool4Complete.
        /// </summary>
        public void OnTool4Hover(CollisionTriggerTool tool)
        {

            tool.SetDragEnable(false);
            tool.enabled = false;

            Sequence seq = DOTween.Sequence();

            Transform col = tool.currentCollider.transform;
            seq.Append(tool.drager.dragTarget.DOMove(col.position, 0.2f)).Play();
            tool.HideDraggingTip();

            seq.OnComplete(() =>
            {
                ShowShaBao();
                BoxingPageManager.Instance.m_UiController.HideFirstBar();

                BoxingPageManager.Instance.m_UiController.ShowPlate();

                tool.drager.BackPosition();
            });
        }

        public void ShowShaBao()
        {
            m_MainRoleAnimator.transform.Find("slots/big1/big").gameObject.SetActive(true);
        }

        public void ShowShaBaoDeco()
        {
            m_MainRoleAnimator.transform.Find("slots/tiezhi/tiezhi").gameObject.SetActive(true);
        }

        /// <summary>
        /// Particle and sound play on every call, but the progress check runs only the first time,
        /// unlike Tool1Complete and Tool2Complete.
        /// </summary>
        public void Tool4Complete()
        {
            BoxingPageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            if (!BoxingPageManager.Instance.STEP_4)
            {
                BoxingPageManager.Instance.STEP_4 = true;
                BoxingPageManager.Instance.CheckLevelComplete();
            }
        }

        #endregion




        #region 工具五

        /// <summary>
        /// Tool 5 is clicked, not dragged; it hides the first bar and hands over to
        /// m_BoxingGame.StartGame.
        /// </summary>
        public void OnTool5Click()
        {
            BoxingPageManager.Instance.m_UiController.HideFirstBar();
            m_BoxingGame.StartGame();
        }

        /// <summary>
        /// The block layer stays up through the whole 13 s sequence (1 + 8 + 4 s) and is removed
        /// only at its end.
        /// </summary>
        public void Tool5Complete()
        {
            BlockLayer.Show("BlockLayer2");
            BoxingPageManager.Instance.m_UiController.HideBtns();
            StartCoroutine(PlayTool5CompleteAnim());
        }

        /// <summary>
        /// After 1 s the punching gloves replace the resting ones and "newAnimation" plays for 8 s,
        /// then the resting gloves and breath come back. 4 s later STEP_5 is set once and the
        /// progress check runs.
        /// </summary>
        IEnumerator PlayTool5CompleteAnim()
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Boxing/o45");
            yield return new WaitForSeconds(1);
            m_MainRoleAnimator.transform.Find("slots/shoutao2/shoutao2").gameObject.SetActive(true);
            m_MainRoleAnimator.transform.Find("slots/shoutao20/shoutao20").gameObject.SetActive(false);
            m_MainRoleAnimator.Play("newAnimation");
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Boxing/Punching");
            yield return new WaitForSeconds(8f);
            m_MainRoleAnimator.transform.Find("slots/shoutao2/shoutao2").gameObject.SetActive(false);
            m_MainRoleAnimator.transform.Find("slots/shoutao20/shoutao20").gameObject.SetActive(true);
            m_MainRoleAnimator.Play("breath");
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Boxing/o46");
            yield return new WaitForSeconds(4);
            if (!BoxingPageManager.Instance.STEP_5)
            {
                BoxingPageManager.Instance.STEP_5 = true;
                BoxingPageManager.Instance.m_UiController.SetToolEnable(2);
            }
            BoxingPageManager.Instance.quanpingParticle.Play();
            BoxingPageManager.Instance.CheckLevelComplete();
            BlockLayer.Remove();
        }

        #endregion




        #region 缩放镜头

        /// <summary>
        /// Scale and position tween together with the same duration and OutQuart ease; endPos is a
        /// local position for m_Container.
        /// </summary>
        public void ZoomIn(float scale, Vector3 endPos, float duration)
        {
            m_Container.DOScale(scale, duration).SetEase(Ease.OutQuart);
            m_Container.DOLocalMove(endPos, duration).SetEase(Ease.OutQuart);
        }

        /// <summary>
        /// Fixed 0.4 s return, using the same ease as ZoomIn.
        /// </summary>
        public void ZoomOut()
        {
            m_Container.DOScale(1, 0.4f).SetEase(Ease.OutQuart);
            m_Container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.OutQuart);
        }
        #endregion




        #region 选装饰

        /// <summary>
        /// Does nothing until an ornament has been picked. Closing either the ornament bar or the
        /// closet bar sets STEP_1 and opens tool 2, as Tool1Complete does.
        /// </summary>
        public void CloseSelectDeco()
        {
            if (!m_DecoIsSet) { return; }
            if (!BoxingPageManager.Instance.STEP_1)
            {
                BoxingPageManager.Instance.STEP_1 = true;
                BoxingPageManager.Instance.m_UiController.SetToolEnable(2);
            }
            BoxingPageManager.Instance.quanpingParticle.Play();
            BoxingPageManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            BoxingUIController.Instance.HideSecondBar();
        }

        /// <summary>
        /// Copies the picked UI image's sprite onto the desk decoration; this pick is what lets
        /// CloseSelectDeco count.
        /// </summary>
        public void ChangeDeco(Image img)
        {
            m_DecoIsSet = true;
            m_Deco.sprite = img.sprite;
        }

        #endregion




        #region 选衣柜

        /// <summary>
        /// Same as CloseSelectDeco, but gated by m_ClothIsSet.
        /// </summary>
        public void CloseSelectCloth()
        {
            if (!m_ClothIsSet) { return; }
            if (!BoxingPageManager.Instance.STEP_1)
            {
                BoxingPageManager.Instance.STEP_1 = true;
                BoxingPageManager.Instance.m_UiController.SetToolEnable(2);
            }
            BoxingPageManager.Instance.quanpingParticle.Play();

            BoxingPageManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            BoxingUIController.Instance.HideSecondBar();
        }

        /// <param name="clothIndex">衣服编号</param>
        public void ChangeCloth(int clothIndex)
        {
            m_ClothIsSet = true;
            AudioManager.Instance.PlaySoundEffect("Common/stars");
            // For clothIndex 3 the paths are "JALTARIO/Level_Boxing/y3_0.png" for the upper cloth
            // and "…/y3_1.png" for the lower one.
            string upperImg = "JALTARIO/Level_Boxing/y" + clothIndex + "_0.png";
            string bottomImg = "JALTARIO/Level_Boxing/y" + clothIndex + "_1.png";
            GamePageManager.gamePageInstance.SetSounds(new string[] { "Common/lovely", "Level_Party/amazing", "Common/perfect" });
            GamePageManager.gamePageInstance.PlayRandomSound("default");

            // Both halves are given sorting order 0.
            SetDecorateInfo(m_ClothUp, upperImg, 0);
            SetDecorateInfo(m_ClothDown, bottomImg, 0);
        }

        /// <summary>
        /// The sorting order is set at once, but the sprite is replaced by a coroutine started on
        /// this object. The child particle, if there is one, is started without waiting for that
        /// load.
        /// </summary>
        public void SetDecorateInfo(SpriteRenderer decorate, string imagePath, int sortingOrder)
        {
            decorate.sortingOrder = sortingOrder;
            StartCoroutine(LoadSpriteAndReplace(imagePath, decorate, (obj) =>
            {
            }));

            ParticleSystem particle = decorate.GetComponentInChildren<ParticleSystem>();
            if (particle != null)
            {
                particle.Play();
            }
        }

        #endregion

        #region 结局动画

        /// <summary>
        /// The white flash runs as a coroutine on the UI controller, while PlayEndStory runs on
        /// this object, so StopAllCoroutines in OnClickSkip cancels the story but not the flash.
        /// </summary>
        public void StartEndStoryInGameView()
        {
            BlockLayer.Show("BlockLayer2");
            BoxingPageManager.Instance.m_UiController.StartCoroutine(BoxingPageManager.Instance.m_UiController.FlashWhiteScreen(0,0.8f));
            BoxingPageManager.Instance.m_UiController.HideFirstBar();
            BoxingPageManager.Instance.m_UiController.HideBtns();
            StartCoroutine(PlayEndStory());
        }

        /// <summary>
        /// Dialogs 0 to 7 follow a fixed timetable, with index 5 going through ChangeText instead
        /// of ShowDialog. The waits add up to 3.5+3.5+3.8+2.5+4.5+4+6.5+3.5+5 = 36.8 s before
        /// ShowLevelComplete.
        /// </summary>
        IEnumerator PlayEndStory()
        {
            // Places the character at the local origin before the end animation plays.
            Vector3 pos = Vector3.zero;
            pos.x = 0;
            m_MainRoleAnimator.transform.localPosition = pos;
            m_MainRoleAnimator.Play("EndStory");

            BoxingPageManager.Instance.m_UiController.ShowSkip();
            // The block layer is removed right after the animation starts, so Skip can be pressed
            // during the whole sequence.
            BlockLayer.Remove();
            yield return new WaitForSeconds(3.5f);

            DialogManager.Instance.SetActive(true);
            DialogManager.Instance.ShowDialog(0);
            yield return new WaitForSeconds(3.5f);

            DialogManager.Instance.ShowDialog(1);
            yield return new WaitForSeconds(3.8f);

            DialogManager.Instance.ShowDialog(2);
            yield return new WaitForSeconds(2.5f);

            DialogManager.Instance.ShowDialog(3);
            yield return new WaitForSeconds(4.5f);

            DialogManager.Instance.ShowDialog(4);
            yield return new WaitForSeconds(4f);

            DialogManager.Instance.ChangeText(5);
            yield return new WaitForSeconds(6.5f);

            DialogManager.Instance.ShowDialog(6);
            yield return new WaitForSeconds(3.5f);

            DialogManager.Instance.ShowDialog(7);
            yield return new WaitForSeconds(5f);

            BoxingPageManager.Instance.m_UiController.HideSkip();
            DialogManager.GetInstance().SetActive(false);
            DialogManager.GetInstance().HideAll();
            BoxingPageManager.Instance.ShowLevelComplete();
        }

        public void OnClickSkip()
        {
            // Stops every coroutine on this object, including any sprite load or tool-5 sequence
            // still running. The animator is frozen at speed 0 rather than finished, and the same
            // hide-and-complete steps as the timed path follow.
            StopAllCoroutines();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/button_common");
            BoxingPageManager.Instance.m_UiController.HideSkip();
            m_MainRoleAnimator.speed = 0;
            DialogManager.GetInstance().SetActive(false);
            DialogManager.GetInstance().HideAll();
            BoxingPageManager.Instance.ShowLevelComplete();
        }
        #endregion

        /// <summary>
        /// 贴在沙包上的标志
        /// </summary>

        #region 鼠标悬停沙包上的装饰
        public void OnShaBaoDecoHover(CollisionTriggerTool tool)
        {

            // Second stage of tool 4: the plate item tweens onto the bag, the sticker shows,
            // Tool4Complete counts the step and the first bar replaces the plate. The dragged item
            // is then hidden.
            tool.SetDragEnable(false);
            tool.enabled = false;

            Sequence seq = DOTween.Sequence();

            Transform col = tool.currentCollider.transform;
            seq.Append(tool.drager.dragTarget.DOMove(col.position, 0.2f)).Play();
            tool.HideDraggingTip();

            seq.OnComplete(() =>
            {
                ShowShaBaoDeco();
                Tool4Complete();
                BoxingPageManager.Instance.m_UiController.ShowFirstBar();
                BoxingPageManager.Instance.m_UiController.HidePlate();
                tool.drager.BackPosition();
                tool.drager.dragTarget.gameObject.SetActive(false);
            });
        }
        #endregion
    }

}
