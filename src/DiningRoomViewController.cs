/*
 * Drives the dining-room scene. It swaps in preloaded sprites and slides the scene in from the
 * story view. It also reacts to drag-and-drop tools, whose hover callbacks tween the dragged image
 * onto a target, open a popup or change a decoration, and then send the tool back. Each finished
 * task sets a STEP flag on a page manager and calls CheckLevelComplete only when that flag was
 * still false. Input is blocked during animations with BlockLayer.Show and released by
 * BlockLayer.Remove in a later callback, often a one-shot handler added to the drager's
 * OnTweenOverAction. StartEndAnimation runs a scripted serving sequence that waits on
 * m_EndStepFinish flags set by OnItemHover, then shows timed dialogs and the level-complete
 * screen, which OnClickSkip reaches directly.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;

namespace JALTARIO
{
    public class DiningRoomViewController : BaseView
    {
        /// <summary>
        /// Root of the scene content. StartGame and StartGameAnim bring its local X to 0, and
        /// ZoomIn and ZoomOut scale and move it.
        /// </summary>
        public Transform m_Container;
        public Transform btnSkip;
        public AudioClip m_BgMusic;

        /// <summary>
        /// Fills every entry of m_SpriteRendererList from BasePageManager.loadedSprite, keyed by
        /// ImageName, so those sprites must be loaded before this runs. The three food items start
        /// with dragging off, and EndStoryAnim enables salad, pizza and cupcake one at a time.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < m_SpriteRendererList.Length; i++)
            {
                m_SpriteRendererList[i].m_SpriteRenderer.sprite = BasePageManager.loadedSprite[m_SpriteRendererList[i].ImageName];
            }

            m_Pizza.GetComponent<SpriteDrag>().enabled = false;
            m_Saland.GetComponent<SpriteDrag>().enabled = false;
            m_Cupcake.GetComponent<SpriteDrag>().enabled = false;
        }

        /// <summary>
        /// With isFromSkip, the story view is hidden and the container snapped to the origin at
        /// once. Otherwise StartGameAnim slides both views over 0.8 s. Both paths then show the UI,
        /// start m_BgMusic and play the same sound effect.
        /// </summary>
        public void StartGame(bool isFromSkip)
        {
            if (isFromSkip)
            {
                DiningRoomPageManager.Instance.storyController.gameObject.SetActive(false);
                DiningRoomPageManager.Instance.viewController.gameObject.SetActive(true);
                DiningRoomPageManager.Instance.viewController.m_Container.localPosition = Vector3.zero;
                DiningRoomPageManager.Instance.uiController.StartCoroutine(DiningRoomPageManager.Instance.uiController.ShowUI());
                AudioManager.Instance.PlayBgMusic(m_BgMusic, true);

                AudioManager.Instance.PlaySoundEffect("Level_Party/decoit", 1, 0, true);
            }
            else
            {
                DiningRoomPageManager.Instance.StartCoroutine(StartGameAnim());
            }
        }

        public IEnumerator StartGameAnim()
        {
            AudioManager.Instance.PlayBgMusic(m_BgMusic, true);
            DiningRoomPageManager.Instance.storyController.gameObject.SetActive(true);
            DiningRoomPageManager.Instance.viewController.gameObject.SetActive(true);
            // Both slides take 0.8 s. The 1.2 s wait below gives them time to finish before the
            // story view is deactivated.
            DiningRoomPageManager.Instance.viewController.m_Container.DOLocalMoveX(0, 0.8f);
            DiningRoomPageManager.Instance.storyController.m_Container.DOLocalMoveX(-7.68f, 0.8f);
            yield return new WaitForSeconds(1.2f);
            DiningRoomPageManager.Instance.storyController.gameObject.SetActive(false);
            DiningRoomPageManager.Instance.uiController.StartCoroutine(DiningRoomPageManager.Instance.uiController.ShowUI());

            AudioManager.Instance.PlaySoundEffect("Level_Party/decoit", 1, 0, true);
        }
        /// <summary>
        /// Counts spots cleaned with tool 1. Reaching seven completes the task.
        /// </summary>
        int m_CleanCount;

        /// <summary>
        /// Called repeatedly while tool 1 overlaps a spot. Each call lowers the spot's alpha by
        /// 0.02, so a spot starting at full alpha vanishes after about fifty-one calls (1 − 51 ×
        /// 0.02 &lt; 0). Once alpha drops below zero, the collider and its parent are disabled, so
        /// the spot stops receiving hovers and is counted once.
        /// </summary>
        public void OnTool1Hover(CollisionTriggerTool tool)
        {
            tool.HideDraggingTip();
            SpriteRenderer sr = tool.currentCollider.transform.parent.GetComponent<SpriteRenderer>();
            var color = sr.color;
            color.a -= 0.02f;
            sr.color = color;
            // Alpha is clamped to 0 here and written back after the block, replacing the negative
            // value assigned above.
            if (color.a < 0)
            {
                color.a = 0;
                tool.currentCollider.gameObject.SetActive(false);
                tool.currentCollider.transform.parent.gameObject.SetActive(false);
                m_CleanCount++;
                // Any count of seven or more calls Tool1Complete, so the seventh cleaned spot ends
                // the task.
                if (m_CleanCount >= 7)
                {
                    Tool1Complete(tool);
                }
            }
            sr.color = color;
        }

        /// <summary>
        /// Plays the reward effects, locks tool 1 and sends it back. STEP_1 on
        /// GamePageManager.gamePageInstance lets CheckLevelComplete run only on the first
        /// completion.
        /// </summary>
        public void Tool1Complete(CollisionTriggerTool tool)
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            GamePageManager.gamePageInstance.quanpingParticle.Play();
            tool.SetDragEnable(false);
            tool.drager.BackPosition();
            AudioManager.Instance.StopMusicByPath("JALTARIO/Common/blusher_use");
            if (!GamePageManager.gamePageInstance.STEP_1)
            {
                GamePageManager.gamePageInstance.STEP_1 = true;
                DiningRoomPageManager.Instance.CheckLevelComplete(true);
            }
        }

        /// <summary>
        /// Disables the tool while its image fades out, scales to 1 and moves onto the collider
        /// over 0.4 s. Only the move is inside the sequence; the fade and the scale run alongside
        /// it. Input stays blocked until OnTool2Back runs after the return.
        /// </summary>
        public void OnTool2Hover(CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.HideDraggingTip();
            Transform target = tool.drager.dragTarget;

            Sequence seq = DOTween.Sequence();
            target.GetComponent<Image>().DOFade(0.0f, 0.4f);
            target.DOScale(Vector3.one, 0.4f);
            seq.Append(target.DOMove(tool.currentCollider.transform.position, 0.4f));
            seq.Play();
            BlockLayer.Show("BlockLayer2");

            seq.OnComplete(() =>
            {
                DiningRoomPageManager.Instance.uiController.ShowMakeNoteBookPopup(tool.transform);
                tool.drager.BackPosition();
                // Added after BackPosition and removed by the handler itself, so it runs for this
                // one return only.
                tool.drager.OnTweenOverAction += OnTool2Back;
                tool.SetDragEnable(true);
                tool.enabled = true;
            });
        }

        /// <summary>
        /// Restores the image alpha that the hover faded to 0 and releases the block taken in
        /// OnTool2Hover.
        /// </summary>
        private void OnTool2Back(UGUIDrag drager)
        {
            drager.OnTweenOverAction -= OnTool2Back;
            drager.dragTarget.transform.GetComponent<Image>().DOFade(1.0f, 0.1f);
            BlockLayer.Remove();
        }

        private void OnTool3Back(UGUIDrag drager)
        {
            Transform target = drager.dragTarget;
            target.GetComponent<Image>().DOFade(1.0f, 0.1f);
            drager.OnTweenOverAction -= OnTool3Back;
            BlockLayer.Remove();
        }

        /// <summary>
        /// Same flow as OnTool2Hover, with a pick-up sound once the move ends and the salad popup
        /// instead. OnTool3Back restores alpha and releases the block.
        /// </summary>
        public void OnTool3Hover(CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.HideDraggingTip();
            Transform target = tool.drager.dragTarget;

            Sequence seq = DOTween.Sequence();
            target.GetComponent<Image>().DOFade(0.0f, 0.4f);
            target.DOScale(Vector3.one, 0.4f);
            seq.Append(target.DOMove(tool.currentCollider.transform.position, 0.4f));
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect("Common/drink_pick");
            });
            seq.Play();
            BlockLayer.Show("BlockLayer2");

            seq.OnComplete(() =>
            {
                DiningRoomPageManager.Instance.uiController.ShowMakeSaladPopup(tool.transform);
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += OnTool3Back;
                tool.SetDragEnable(true);
                tool.enabled = true;
            });
        }

        /// <summary>
        /// Makes the finished salad the only content of m_Saland. Destroy is deferred to the end of
        /// the frame, so indexing children while destroying them still visits each old child. The
        /// new salad is parented afterwards, so it is not removed. Its renderers get sorting order
        /// 6 on Default, the order also used for the pizza and cupcake.
        /// </summary>
        public void OnTool3Complete(Transform salad)
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            GamePageManager.gamePageInstance.quanpingParticle.Play();

            if (!GamePageManager.gamePageInstance.STEP_3)
            {
                GamePageManager.gamePageInstance.STEP_3 = true;
                DiningRoomPageManager.Instance.CheckLevelComplete(true);
            }
            for (int i = 0; i < m_Saland.childCount; i++)
            {
                Destroy(m_Saland.GetChild(i).gameObject);
            }
            salad.SetParent(m_Saland);
            var srs = salad.GetComponentsInChildren<SpriteRenderer>();
            foreach (var sr in srs)
            {
                sr.sortingLayerName = "Default";
                sr.sortingOrder = 6;
            }
            salad.localScale = Vector3.one;
            salad.localPosition = Vector3.zero;
        }

        /// <summary>
        /// True until the first tool 4 drop, which sets the pizza to image 1 once.
        /// </summary>
        bool m_Tool4IsFirstSet = true;

        [Space]
        public SpriteRendererInfo[] m_SpriteRendererList;
        public SpriteRenderer m_BgMask;
        public SpriteRenderer m_Bg;
        int m_RubbishCount = 0;
        public Animator m_EndStoryAnimator;
        public Transform m_Saland;
        public Transform m_Pizza;
        public Transform m_Cupcake;
        public Collider2D m_GirlsCupcakeCollider;
        public Transform m_Plate;
        public SpriteRenderer m_MenuCardPaintSprite;
        /// <summary>
        /// Static, so the value is shared by every instance rather than stored per view.
        /// </summary>
        public static bool s_BasketIsSet = false;
        public Animator m_MainRoleAnimator;
        public TalkUIController talkController;
        public Transform[] m_Grains;
        public Material[] m_GrainMat;
        [Space]
        public SpriteRenderer m_DeskMesh;
        public Animator m_LightAnimator;
        public static bool s_LightIsSet = false;

        CollisionTriggerTool m_CurrentTool;
        int m_CofferCount = 0;
        /// <summary>
        /// End-sequence flags: 0 salad served, 1 pizza served, 2 cupcake first placed, 3 cupcake
        /// given to the second target. EndStoryAnim waits on them in this order.
        /// </summary>
        bool[] m_EndStepFinish = new bool[4];

        /// <summary>
        /// Re-enables the current tool, its drager and its target, then calls BackPosition and
        /// SetDefaultPosition. m_CurrentTool must be set before this is called.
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
        /// Same move as the other tools, but the block is released as soon as the move ends, and
        /// the second bar is shown instead of a popup. OnTool4Back only restores alpha.
        /// </summary>
        public void OnTool4Hover(CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.HideDraggingTip();
            Transform target = tool.drager.dragTarget;

            Sequence seq = DOTween.Sequence();
            target.GetComponent<Image>().DOFade(0.0f, 0.4f);
            target.DOScale(Vector3.one, 0.4f);
            seq.Append(target.DOMove(tool.currentCollider.transform.position, 0.4f));
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect("Common/drink_pick");
            });
            seq.Play();
            BlockLayer.Show("BlockLayer2");

            seq.OnComplete(() =>
            {
                BlockLayer.Remove();
                DiningRoomPageManager.Instance.uiController.ShowSecondBar(0);

                // Only the first drop sets pizza 1. Later drops leave the pizza as it is.
                if (m_Tool4IsFirstSet)
                {
                    ChangePizza(1);
                    m_Tool4IsFirstSet = false;
                }

                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += OnTool4Back;
                tool.SetDragEnable(true);
                tool.enabled = true;
            });
        }

        private void OnTool4Back(UGUIDrag drager)
        {
            drager.OnTweenOverAction -= OnTool4Back;
            Transform target = drager.dragTarget;
            target.GetComponent<Image>().DOFade(1.0f, 0.1f);
        }

        public void OnTool4Complete(Transform coffeeRoot)
        {
        }

        /// <summary>
        /// Waits 2 s, plays the coffee animation, then after 5 s more marks STEP_4 once. It then
        /// sets sub-tools 1 and 2 of tool 4 to true before removing the block.
        /// </summary>
        IEnumerator StartTool4CompleteAnimation()
        {
            yield return new WaitForSeconds(2);
            m_MainRoleAnimator.Play("coffee");
            yield return new WaitForSeconds(5f);
            DiningRoomPageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            if (!DiningRoomPageManager.Instance.STEP_4)
            {
                DiningRoomPageManager.Instance.STEP_4 = true;
                DiningRoomPageManager.Instance.CheckLevelComplete(true);
            }

            DiningRoomPageManager.Instance.uiController.SetTool4SubToolToState(1, true);
            DiningRoomPageManager.Instance.uiController.SetTool4SubToolToState(2, true);
            BlockLayer.Remove();
        }

        /// <summary>
        /// Same flow as OnTool3Hover, but with no sound in the appended callback and the cupcake
        /// popup instead. OnTool5Back releases the block.
        /// </summary>
        public void OnTool5Hover(CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.HideDraggingTip();
            Transform target = tool.drager.dragTarget;

            Sequence seq = DOTween.Sequence();
            target.GetComponent<Image>().DOFade(0.0f, 0.4f);
            target.DOScale(Vector3.one, 0.4f);
            seq.Append(target.DOMove(tool.currentCollider.transform.position, 0.4f));
            seq.AppendCallback(() =>
            {
                
            });
            seq.Play();
            BlockLayer.Show("BlockLayer2");

            seq.OnComplete(() =>
            {
                DiningRoomPageManager.Instance.uiController.ShowDecorateCupcakePopup(tool.transform);
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += OnTool5Back;
                tool.SetDragEnable(true);
                tool.enabled = true;
            });
        }

        private void OnTool5Back(UGUIDrag drager)
        {
            Transform target = drager.dragTarget;
            target.GetComponent<Image>().DOFade(1.0f, 0.1f);
            drager.OnTweenOverAction -= OnTool5Back;
            BlockLayer.Remove();
        }

        /// <summary>
        /// Uses a coroutine instead of a sequence. The block taken here is released by OnTool6Back.
        /// </summary>
        public void OnTool6Hover(CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.HideDraggingTip();
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(PlayTool6HoverAnim(tool));
        }

        /// <summary>
        /// First moves the image to the collider's height in 0.1 s. It then jumps it onto the
        /// collider (power 1, one jump) while shrinking it to 0.4 over 0.4 s. Each wait equals the
        /// tween before it, so completion runs once the image has landed. OnTool6Complete starts
        /// its own block and animation before the tool is sent back.
        /// </summary>
        public IEnumerator PlayTool6HoverAnim(CollisionTriggerTool tool)
        {
            tool.drager.dragTarget.transform.DOMoveY(tool.currentCollider.transform.position.y, 0.1f);
            yield return new WaitForSeconds(0.1f);
            tool.drager.dragTarget.GetComponent<RectTransform>().DOJump(tool.currentCollider.transform.position, 1, 1, 0.4f);
            tool.drager.dragTarget.DOScale(Vector3.one * 0.4f, 0.4f);
            yield return new WaitForSeconds(0.4f);
            OnTool6Complete();
            tool.drager.BackPosition();
            tool.drager.SetDefaultPosition();
            tool.drager.OnTweenOverAction += OnTool6Back;
            tool.SetDragEnable(true);
            tool.enabled = true;
        }

        /// <summary>
        /// After the return, restores alpha, calls ShowTool(2, 6) on the UI and removes the block.
        /// </summary>
        private void OnTool6Back(UGUIDrag drager)
        {
            Transform target = drager.dragTarget;

            target.GetComponent<Image>().DOFade(1.0f, 0.1f);
            drager.OnTweenOverAction -= OnTool6Back;
            DiningRoomPageManager.Instance.uiController.ShowTool(2, 6);
            BlockLayer.Remove();
        }

        public void OnTool6Complete()
        {
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(StartTool6CompleteAnimation());
        }

        /// <summary>
        /// STEP_2 is shared with ShowMenuCardPaint, so whichever sets it first triggers
        /// CheckLevelComplete. Input is held for 1 s while the sandwich animation starts.
        /// </summary>
        IEnumerator StartTool6CompleteAnimation()
        {
            DiningRoomPageManager.Instance.quanpingParticle.Play();
            m_MainRoleAnimator.Play("sandwich");
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            if (!DiningRoomPageManager.Instance.STEP_2)
            {
                DiningRoomPageManager.Instance.STEP_2 = true;
                DiningRoomPageManager.Instance.CheckLevelComplete(true);
            }
            yield return new WaitForSeconds(1);
            BlockLayer.Remove();
        }

        /// <summary>
        /// The block taken here is removed at the end of PlayChangeBgAnim in the same call, so it
        /// does not wait for the sprite to load.
        /// </summary>
        public void ChangeBg(int index)
        {
            BlockLayer.Show("BlockLayer2");
            PlayChangeBgAnim(index);
        }

        public void OnTool2Complete()
        {
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(StartTool2CompleteAnimation());
        }

        /// <summary>
        /// Plays the effect, calls ShowTool(6, 2) and shows a tip on the UI, then holds input for 1
        /// s.
        /// </summary>
        IEnumerator StartTool2CompleteAnimation()
        {
            DiningRoomPageManager.Instance.quanpingParticle.Play();
            DiningRoomPageManager.Instance.uiController.ShowTool(6, 2);
            DiningRoomPageManager.Instance.uiController.ShowTips(new Vector2(-245, 85), new Vector2(33, 63), 2, -1);
            yield return new WaitForSeconds(1);
            BlockLayer.Remove();
        }

        /// <summary>
        /// Adds the decorated cupcake under m_Cupcake at half scale, 0.51 units above its origin.
        /// Unlike OnTool3Complete, existing children are kept. Every renderer under m_Cupcake, old
        /// and new, gets sorting order 6 on Default. STEP_5 is set once.
        /// </summary>
        public void OnTool5Complete(Transform cupcake)
        {
            DiningRoomPageManager.Instance.quanpingParticle.Play();
            cupcake.SetParent(m_Cupcake);

            var srs = m_Cupcake.GetComponentsInChildren<SpriteRenderer>();
            foreach (var sr in srs)
            {
                sr.sortingLayerName = "Default";
                sr.sortingOrder = 6;
            }
            cupcake.localScale = Vector3.one * 0.5f;
            cupcake.localPosition = new Vector3(0, 0.51f, 0);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            if (!DiningRoomPageManager.Instance.STEP_5)
            {
                DiningRoomPageManager.Instance.STEP_5 = true;
                DiningRoomPageManager.Instance.CheckLevelComplete(true);
            }
        }

        /// <summary>
        /// Waits 0.5 s, gives the same reward with the same STEP_5 check, then removes the block.
        /// </summary>
        IEnumerator StartTool5CompleteAnimation()
        {
            yield return new WaitForSeconds(0.5f);
            DiningRoomPageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            if (!DiningRoomPageManager.Instance.STEP_5)
            {
                DiningRoomPageManager.Instance.STEP_5 = true;
                DiningRoomPageManager.Instance.CheckLevelComplete(true);
            }
            BlockLayer.Remove();
        }

        /// <summary>
        /// Builds the path from the index, e.g. 3 gives Level_Party/bg3.jpg, and loads it into m_Bg
        /// with no callback. The praise pool is set before a random sound is played from it.
        /// </summary>
        public void PlayChangeBgAnim(int index)
        {
            AudioManager.Instance.PlaySoundEffect("Common/stars");
            var path = "Level_Party/bg" + index + ".jpg";
            StartCoroutine(LoadSpriteAndReplace(path, m_Bg, null, true));

            GamePageManager.gamePageInstance.SetSounds(new string[] { "Common/lovely", "Level_Party/amazing", "Common/perfect" });
            GamePageManager.gamePageInstance.PlayRandomSound("default");
            BlockLayer.Remove();
        }

        /// <summary>
        /// Position and sorting order change at once, while the new sprite appears when the
        /// coroutine loads it. Any particle system under the renderer plays as feedback.
        /// </summary>
        public void SetDecorateInfo(SpriteRenderer decorate, string imagePath, Vector3 pos, int sortingOrder)
        {
            decorate.transform.localPosition = pos;
            decorate.sortingOrder = sortingOrder;
            StartCoroutine(LoadSpriteAndReplace(imagePath, decorate, (Sprite obj) => { }, true));

            ParticleSystem ps = decorate.GetComponentInChildren<ParticleSystem>();
            if (ps != null)
            {
                ps.Play();
            }
        }

        public void ChangePizza(int index)
        {
            ChangePizza(index, false);
        }

        /// <summary>
        /// isAutoSet only suppresses the random praise voice. The sounds, the small particle moved
        /// to the pizza and the sprite swap always happen. For example, index 2 loads S_ProjectCode
        /// + "/Level_DiningRoom/pizza_2.png" into Pizza_Sp at local (0, 0.319, 0) with sorting
        /// order 6.
        /// </summary>
        public void ChangePizza(int index, bool isAutoSet)
        {
            AudioManager.Instance.PlaySoundEffect("Common/stars");
            if (!isAutoSet)
            {
                GamePageManager.gamePageInstance.SetSounds(new string[] { "Level_DiningRoom/tasty", "Level_DiningRoom/yummy", "Common/great" });
                GamePageManager.gamePageInstance.PlayRandomSound("default");
            }
            DiningRoomPageManager.Instance.quanpingsmallParticle.transform.position = m_Pizza.position;
            DiningRoomPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny");
            string path = GamePageManager.S_ProjectCode + "/Level_DiningRoom/pizza_" + index + ".png";
            SetDecorateInfo(m_Pizza.Find("Pizza_Sp").GetComponent<SpriteRenderer>(), path, new Vector3(0, 0.319f, 0), 6);
        }

        /// <summary>
        /// Plays the child named ParticleSystem under each grain in array order, 0.3 s apart, so
        /// four grains take 1.2 s. Each grain needs such a child, or Find returns null and
        /// GetComponent throws.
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

        /// <summary>
        /// Takes ownership of tex. On the next call, the previous sprite and its texture are
        /// destroyed immediately, so a caller must not keep using a texture it passed earlier. The
        /// new sprite is centred with pivot (0.5, 0.5).
        /// </summary>
        public void ShowMenuCardPaint(Texture2D tex)
        {
            AudioManager.Instance.PlaySoundEffect("lv5/trendystyle");
            if (m_MenuCardPaintSprite)
            {
                if (m_MenuCardPaintSprite.sprite)
                {
                    DestroyImmediate(m_MenuCardPaintSprite.sprite.texture);
                    DestroyImmediate(m_MenuCardPaintSprite.sprite);
                }
                m_MenuCardPaintSprite.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);

                // Scales to a 1136-high design. By default it uses 1136 / screen height, but
                // screens wider than 768:1136 use 768 / screen width. For 1080×1920, rate is 1.78,
                // above the design rate, so the scale is 1136/1920 ≈ 0.59. For 1536×2048, rate is
                // 1.33, below it, so the scale is 768/1536 = 0.5.
                float scaleFactor = 1136.0f / Screen.height;
                float scaleFactorY = 1136.0f / Screen.height;
                float designRate =  1.4791666f;//1069:723 1136:768
                float rate =(float)Screen.height / (float)Screen.width;
                if (rate < designRate)//长度不够横向补满
                {
                    scaleFactor = 768.0f / Screen.width;
                    scaleFactorY = 768.0f / Screen.width;
                }
                m_MenuCardPaintSprite.transform.localScale = new Vector3(scaleFactor, scaleFactorY, 1);
            }

            // STEP_2 is shared with StartTool6CompleteAnimation. The reward and the level check
            // run only if this call sets it first.
            if (!DiningRoomPageManager.Instance.STEP_2)
            {
                DiningRoomPageManager.Instance.quanpingParticle.Play();
                DiningRoomPageManager.Instance.STEP_2 = true;
                DiningRoomPageManager.Instance.CheckLevelComplete(true);
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            }
        }

        private void OnDisable()
        {
        }

        /// <summary>
        /// Scale and position tween together with the same duration and ease. ZoomOut returns to
        /// scale 1 and the origin in 0.4 s.
        /// </summary>
        public void ZoomIn(float scale, Vector3 endPos, float duration)
        {
            m_Container.DOScale(scale, duration).SetEase(Ease.OutQuad);
            m_Container.DOLocalMove(endPos, duration).SetEase(Ease.OutQuad);
        }

        public void ZoomOut()
        {
            m_Container.DOScale(1, 0.4f).SetEase(Ease.OutQuad);
            m_Container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.OutQuad);
        }

        /// <summary>
        /// Clears all four flags before starting, so a rerun waits for every drop again.
        /// </summary>
        public void StartEndAnimation()
        {
            for (int i = 0; i < m_EndStepFinish.Length; i++)
            {
                m_EndStepFinish[i] = false;
            }
            StartCoroutine(EndStoryAnim());
        }

        /// <summary>
        /// stepIndex must be 0 to 3, the length of m_EndStepFinish.
        /// </summary>
        public void SetStepFinish(int stepIndex)
        {
            m_EndStepFinish[stepIndex] = true;
        }

        public void OnItemStartDrag()
        {
            DiningRoomPageManager.Instance.uiController.HideTips();
        }

        /// <summary>
        /// Locks the dragged item and flies it onto its first collider in 0.4 s while scaling it:
        /// 0.7 for Pizza, 0.4 for the others, and the Cupcake only on its first drop. When the move
        /// ends, the item is parented to the collider and its flag is set by GameObject name. This
        /// releases the matching wait in EndStoryAnim.
        /// </summary>
        public void OnItemHover(SpriteCollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.m_drag.enabled = false;
            Transform target = tool.m_drag.dragTarget;

            Sequence seq = DOTween.Sequence();
            if(tool.name == "Cupcake")
            {
                if (!m_EndStepFinish[2])
                {
                    target.DOScale(Vector3.one * 0.4f, 0.3f);
                }
            }
            else if(tool.name == "Pizza")
            {
                target.DOScale(Vector3.one * 0.7f, 0.3f);
            }
            else
            {
                target.DOScale(Vector3.one * 0.4f, 0.3f);
            }
            seq.Append(target.DOMove(tool.cols[0].transform.position, 0.4f));
            seq.AppendCallback(() =>
            {
                tool.m_drag.dragTarget.SetParent(tool.cols[0].transform);
                if (tool.name == "Salad")
                {
                    SetStepFinish(0);
                }
                else if(tool.name == "Pizza")
                {
                    SetStepFinish(1);
                }
                else if (tool.name == "Cupcake")
                {
                    // The first cupcake drop sets flag 2 and re-enables dragging so it can be
                    // moved again. The next drop, after EndStoryAnim has retargeted cols[0], sets
                    // flag 3 and leaves it locked.
                    if (!m_EndStepFinish[2])
                    {
                        SetStepFinish(2);
                        tool.enabled = true;
                        tool.m_drag.enabled = true;
                    }
                    else
                    {
                        SetStepFinish(3);
                    }
                }
            });
        }

        /// <summary>
        /// Steps through the serving scene. Each food item's drag is enabled with a tip, then a
        /// loop yields every frame until OnItemHover sets its flag. Between steps, the ico_cake
        /// slot's display index changes from 2 to 1 to 0.
        /// </summary>
        IEnumerator EndStoryAnim()
        {
            yield return new WaitForSeconds(2);
            DiningRoomPageManager.Instance.uiController.HideFirstBar();
            m_MainRoleAnimator.gameObject.SetActive(true);
            m_MainRoleAnimator.Play("4o-roll in");
            yield return new WaitForEndOfFrame();
            m_MainRoleAnimator.transform.localScale = Vector3.one * 0.5f;
            m_MainRoleAnimator.transform.Find("slots/ico_cake").GetComponent<Bones2D.Slot>().displayIndex = 2;
            m_MainRoleAnimator.transform.Find("slots/ico_cake").GetComponent<Bones2D.Slot>().UpdateCurrentDisplay();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_DiningRoom/o21");
            yield return new WaitForSeconds(1.2f);
            m_Saland.GetComponent<SpriteDrag>().enabled = true;
            DiningRoomPageManager.Instance.uiController.ShowTips(new Vector2(-99, -216), new Vector2(28, 88), 2, -1);
            while (!m_EndStepFinish[0])
            {
                yield return new WaitForEndOfFrame();
            }
            m_MainRoleAnimator.Play("6o-happy");
            yield return new WaitForSeconds(1.2f);
            DiningRoomPageManager.Instance.uiController.FlashWhite(0.5f, 0.8f);
            yield return new WaitForSeconds(0.5f);
            // Destroyed 0.5 s after FlashWhite starts. After this, m_Saland no longer refers to a
            // live object.
            Destroy(m_Saland.gameObject);
            m_MainRoleAnimator.transform.Find("slots/ico_cake").GetComponent<Bones2D.Slot>().displayIndex = 1;
            m_MainRoleAnimator.transform.Find("slots/ico_cake").GetComponent<Bones2D.Slot>().UpdateCurrentDisplay();
            m_MainRoleAnimator.Play("1h-roll in");
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_DiningRoom/h1");
            yield return new WaitForSeconds(1.2f);
            m_Pizza.GetComponent<SpriteDrag>().enabled = true;
            DiningRoomPageManager.Instance.uiController.ShowTips(new Vector2(92, -25), new Vector2(28, 88), 1, -1);
            while (!m_EndStepFinish[1])
            {
                yield return new WaitForEndOfFrame();
            }
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_DiningRoom/h2");
            m_MainRoleAnimator.Play("2h-happy");
            yield return new WaitForSeconds(1.2f);
            DiningRoomPageManager.Instance.uiController.FlashWhite(0.5f, 0.8f);
            yield return new WaitForSeconds(0.5f);
            Destroy(m_Pizza.gameObject);
            m_MainRoleAnimator.transform.Find("slots/ico_cake").GetComponent<Bones2D.Slot>().displayIndex = 0;
            m_MainRoleAnimator.transform.Find("slots/ico_cake").GetComponent<Bones2D.Slot>().UpdateCurrentDisplay();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_DiningRoom/h3");
            m_MainRoleAnimator.Play("1h-roll in");
            yield return new WaitForSeconds(1.2f);
            m_Cupcake.transform.GetComponent<SpriteDrag>().enabled = true;
            DiningRoomPageManager.Instance.uiController.ShowTips(new Vector2(229, -186), new Vector2(28, 88), 2, -1);
            while (!m_EndStepFinish[2])
            {
                yield return new WaitForEndOfFrame();
            }
            m_MainRoleAnimator.Play("2h-happy");
            yield return new WaitForSeconds(1.2f);
            yield return new WaitForSeconds(0.5f);
            m_MainRoleAnimator.transform.Find("slots/ico_cake").GetComponent<Bones2D.Slot>().displayIndex = 0;
            m_MainRoleAnimator.transform.Find("slots/ico_cake").GetComponent<Bones2D.Slot>().UpdateCurrentDisplay();
            m_MainRoleAnimator.Play("70-unhappy");
            yield return new WaitForSeconds(2.2f);
            // Points the cupcake's first collider at the girl's collider before re-enabling it, so
            // the next drop in OnItemHover sets flag 3.
            m_Cupcake.transform.GetComponent<SpriteCollisionTriggerTool>().cols[0] = m_GirlsCupcakeCollider;
            var tool = m_Cupcake.transform.GetComponent<SpriteCollisionTriggerTool>();
            tool.enabled = true;
            tool.m_drag.enabled = true;
            DiningRoomPageManager.Instance.uiController.ShowTips(new Vector2(-100, 83), new Vector2(100, 83), 1.5f, -1);
            while (!m_EndStepFinish[3])
            {
                yield return new WaitForEndOfFrame();
            }
            // Dialogs 0 to 4 are shown on a fixed schedule totalling 15.6 s before the
            // level-complete coroutine starts on the page manager.
            DiningRoomPageManager.Instance.uiController.HideBtns();
            m_MainRoleAnimator.Play("8talk");
            DiningRoomPageManager.Instance.uiController.ShowSkip(1);
            DialogManager.Instance.ShowDialog(0);
            yield return new WaitForSeconds(4.1f);
            DialogManager.Instance.ShowDialog(1);
            yield return new WaitForSeconds(2.8f);
            DialogManager.Instance.ShowDialog(2);
            yield return new WaitForSeconds(4.2f);
            DialogManager.Instance.ShowDialog(3);
            yield return new WaitForSeconds(2.5f);
            DialogManager.Instance.ShowDialog(4);
            yield return new WaitForSeconds(2f);
            DiningRoomPageManager.Instance.uiController.HideSkip();
            DiningRoomPageManager.Instance.StartCoroutine(DiningRoomPageManager.Instance.ShowLevelComplete());
        }

        /// <summary>
        /// StopAllCoroutines stops only coroutines running on this component, such as EndStoryAnim;
        /// those started on the page manager or UI controller keep running. The role is frozen with
        /// animator speed 0 and the dialogs are hidden before the same level-complete screen as the
        /// scripted end.
        /// </summary>
        public void OnClickSkip()
        {
            StopAllCoroutines();
            m_MainRoleAnimator.speed = 0f;
            DiningRoomPageManager.Instance.uiController.HideSkip();
            DialogManager.Instance.SetActive(false);
            DialogManager.Instance.HideAll();
            DiningRoomPageManager.Instance.StartCoroutine(DiningRoomPageManager.Instance.ShowLevelComplete());
        }
    }
}
