/*
 * Runs the notebook-decorating level's scene view: Init fills sprite renderers from already-loaded
 * sprites, and the public handlers react to drag-and-drop tool events by tweening the dragged item
 * onto the hit collider and then applying a decoration (uncovering written words, placing word
 * stickers, a seal, a bowknot, a cut-out paper, floor paint). Each hover handler disables its tool
 * and raises a block layer. A coroutine or DOTween sequence then finishes the move, sends the
 * dragger back with BackPosition, and removes the block layer, either directly or from an
 * OnTweenOverAction handler that unsubscribes itself. Progress goes into
 * DecoNotebookPageManager.Instance's STEP flags, and CheckLevelComplete is called only when a flag
 * turns true. ZoomIn and ZoomOut scale and shift m_Container around drags.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace JALTARIO
{
    /// <summary>
    /// Scene-side view for the level; the UI controller, story controller and step flags it talks
    /// to are all reached through DecoNotebookPageManager.Instance.
    /// </summary>
    public class DecoNotebookViewController : BaseView
    {
        public Transform m_Container;   //==原page缩放用的父级容器
        public Transform btnSkip;
        public AudioClip m_BgMusic;
        [Space]
        public SpriteRendererInfo[] m_SpriteRendererList;
        public SpriteRenderer m_BgMask;
        public SpriteRenderer m_Bg;
        public static bool s_BasketIsSet = false;
        public static bool s_LightIsSet = false;
        private int m_RubbishCount;
        public Animator m_EndStoryAnimator;
        /// <summary>
        /// Indexed by word number minus one; ClearWordMase widens each entry's maskSize up to 0.8
        /// to reveal that word.
        /// </summary>
        public SpriteMask2[] m_WordMask;

        public SpriteRenderer m_Seal;
        public SpriteRenderer m_DecoFlow;
        public Transform m_NewspaperCut;

        public SpriteRenderer bgColorSprite;
        public SpriteRenderer bgPaintSprite;

        /// <summary>
        /// Counts finished word-writing animations; reaching 7 completes step 1. Nothing in this
        /// class resets it.
        /// </summary>
        private int m_WriteWordCount;
        /// <summary>
        /// Counts placed word decorations; reaching 7 completes step 2. Nothing in this class
        /// resets it.
        /// </summary>
        private int m_WordDecoCount;

        public Animator m_MainAnimator;
        public TalkUIController talkController;

        public Transform[] m_Grains;
        public Material[] m_GrainMat;

        [Space]
        public SpriteRenderer m_DeskMesh;
        public Animator m_LightAnimator;
        /// <summary>
        /// Set by OnTool5Hover and read by OnTool5Complete, so the cut popup must have been opened
        /// through OnTool5Hover before it completes, or this is still null.
        /// </summary>
        private CollisionTriggerTool m_CurrentTool;

        /// <summary>
        /// Each entry's ImageName must already be a key in BasePageManager.loadedSprite, so the
        /// loading step has to run before this.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < m_SpriteRendererList.Length; i++)
            {
                m_SpriteRendererList[i].m_SpriteRenderer.sprite = BasePageManager.loadedSprite[m_SpriteRendererList[i].ImageName];
            }
        }

        public void StartGame()
        {
            // Only the position is reset to the origin, which undoes a ZoomIn offset; the
            // container's scale is left as it is.
            DecoNotebookPageManager.Instance.viewController.m_Container.localPosition = Vector3.zero;
            // ShowUI runs as a coroutine owned by the UI controller, so its lifetime follows that
            // object rather than this view.
            DecoNotebookPageManager.Instance.uiController.StartCoroutine(DecoNotebookPageManager.Instance.uiController.ShowUI());
            AudioManager.Instance.PlaySoundEffect("Level_Party/decoit", 1, 0, true);
        }

        /// <summary>
        /// Music starts first; after 0.2 s the story object is hidden and this view is shown before
        /// the UI is brought in.
        /// </summary>
        public IEnumerator StartGameAnim()
        {
            AudioManager.Instance.PlayBgMusic(m_BgMusic, true);
            yield return new WaitForSeconds(0.2f);
            DecoNotebookPageManager.Instance.storyController.gameObject.SetActive(false);
            DecoNotebookPageManager.Instance.viewController.gameObject.SetActive(true);
            DecoNotebookPageManager.Instance.uiController.StartCoroutine(DecoNotebookPageManager.Instance.uiController.ShowUI());
        }

        /// <summary>
        /// The tool and its dragging are switched off and input is blocked so a second drop can't
        /// start while PlayWordHoverAnim runs; the coroutine removes the block layer when it ends.
        /// </summary>
        public void OnWordHover(CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.HideDraggingTip();
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(PlayWordHoverAnim(tool));
        }

        public IEnumerator PlayWordHoverAnim(CollisionTriggerTool tool)
        {
            // Skips the first four characters of the tool object's name and parses the rest, so a
            // name such as "Tool12" gives 12; a non-numeric remainder throws FormatException.
            int index = int.Parse(tool.gameObject.name.Substring(4));
            // The collider's parent name must have a number after its first '_'; that number is
            // 1-based, so wordNumber - 1 selects the entry in m_WordMask.
            int wordNumber = int.Parse(tool.currentCollider.transform.parent.name.Split('_')[1]);
            Transform target = tool.currentCollider.transform;
            // The mask reveal runs alongside the pen trace. Both step every 0.1 s and the mask
            // grows by 0.8 / childCount per step, so with 8 points it widens by 0.1 per step and
            // reaches 0.8 after about 8 steps. Float rounding may add one more step.
            StartCoroutine(ClearWordMase(wordNumber - 1, target.childCount));
            AudioManager.Instance.PlayMusic("JALTARIO/UI/pencil", 1, true,false,true);
            // The pen visits each child of the collider in order as a waypoint, 0.1 s per point,
            // so a trace lasts childCount × 0.1 s.
            for (int i = 0; i < target.childCount; i++)
            {
                Transform point = target.GetChild(i);
                tool.drager.dragTarget.DOMove(point.position, 0.1f);
                yield return new WaitForSeconds(0.1f);
            }
            AudioManager.Instance.StopMusicByPath("JALTARIO/UI/pencil");
            tool.drager.BackPosition();
            m_WriteWordCount++;
            // From the seventh word on, the particle and sound play on every finish, but the
            // STEP_1 check makes CheckLevelComplete run only once; in this branch the pen is left
            // disabled, so writing stops.
            if (m_WriteWordCount >= 7)
            {
                DecoNotebookPageManager.Instance.quanpingParticle.Play();
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic", 1, 0, true);
                if (!DecoNotebookPageManager.Instance.STEP_1)
                {
                    DecoNotebookPageManager.Instance.STEP_1 = true;
                    DecoNotebookPageManager.Instance.CheckLevelComplete();
                }
            }
            else
            {
                // Hands over to the next tool: index 1 maps to 6, any other index to index + 1
                // (index 3 gives ShowTool(4, 3)). The pen is then re-enabled.
                DecoNotebookPageManager.Instance.uiController.ShowTool(index == 1 ? 6 : index + 1, index);
                tool.SetDragEnable(true);
                tool.enabled = true;
            }
            // Reached on both branches, so input is unblocked whether or not the step completed.
            BlockLayer.Remove();
        }

        /// <summary>
        /// Widens the chosen mask by 0.8 / totalStep every 0.1 s until its width is at least 0.8. A
        /// mask already at 0.8 or wider finishes at once; a totalStep of 0 makes delta infinite, so
        /// the loop ends after one step.
        /// </summary>
        public IEnumerator ClearWordMase(int index, int totalStep)
        {
            float delta = 0.8f / totalStep;
            while(m_WordMask[index].maskSize.width < 0.8f)
            {
                m_WordMask[index].maskSize.width += delta;
                yield return new WaitForSeconds(0.1f);
            }
        }

        public void OnWordDecoStartDrag(CollisionTriggerTool tool)
        {
            // Removing before adding keeps exactly one subscription even when the same piece is
            // dragged many times.
            tool.drager.OnEndDragAction -= OnWordDecoEndDrag;
            tool.drager.OnEndDragAction += OnWordDecoEndDrag;
            int index = int.Parse(tool.gameObject.name.Substring(4));
            // Only these indices zoom the page toward the area their targets sit in; other pieces
            // drag at normal scale, and end-drag still calls ZoomOut, which just returns the
            // container to scale 1 at the origin.
            switch (index)
            {
                case 2:
                case 15:
                    ZoomIn(1.2f, new Vector3(0.7f, 1.3f), 0.5f);
                    break;
                case 12:
                case 16:
                    ZoomIn(1.2f, new Vector3(-0.45f, 1.3f), 0.5f);
                    break;
                case 13:
                case 14:
                case 17:
                    ZoomIn(1.2f, new Vector3(-0.7f, 1.3f), 0.5f);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fires on every drag end, hit or miss, so the page always zooms back out;
        /// PlayWordDecoHoverAnim zooms out again after its own animation.
        /// </summary>
        void OnWordDecoEndDrag(UGUIDrag tool, PointerEventData pointData)
        {
            ZoomOut();
        }

        /// <summary>
        /// Same locking as OnWordHover; the tool is not re-enabled afterwards, so each decoration
        /// piece is placed only once.
        /// </summary>
        public void OnWordDecoHover(CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.HideDraggingTip();
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(PlayWordDecoHoverAnim(tool));
        }

        public IEnumerator PlayWordDecoHoverAnim(CollisionTriggerTool tool)
        {
            int index = int.Parse(tool.gameObject.name.Substring(4));
            int wordNumber = int.Parse(tool.currentCollider.transform.parent.name.Split('_')[1]);
            Transform target = tool.currentCollider.transform;
            // Position, rotation and scale all tween to match the target over the same 0.5 s so
            // the piece lands lined up with its slot.
            tool.drager.dragTarget.transform.DOMove(target.position, 0.5f);
            tool.drager.dragTarget.transform.DOLocalRotate(target.localEulerAngles, 0.5f);
            tool.drager.dragTarget.transform.DOScale(target.localScale, 0.5f);
            yield return new WaitForSeconds(0.5f);
            tool.drager.dragTarget.gameObject.SetActive(false);
            // The collider's parent must have a child named "Sprite" with a SpriteRenderer, and
            // the dragged item must have an Image; the scene sprite takes over the image's sprite
            // while the dragged copy stays hidden.
            target.parent.Find("Sprite").GetComponent<SpriteRenderer>().sprite = tool.drager.dragTarget.transform.GetComponent<Image>().sprite;
            m_WordDecoCount++;
            // Particle and sound play on every placement from the seventh on; STEP_2 makes
            // CheckLevelComplete run only once.
            if (m_WordDecoCount >= 7)
            {
                DecoNotebookPageManager.Instance.quanpingParticle.Play();
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic", 1, 0, true);
                if (!DecoNotebookPageManager.Instance.STEP_2)
                {
                    DecoNotebookPageManager.Instance.STEP_2 = true;
                    DecoNotebookPageManager.Instance.CheckLevelComplete();
                }
                // Both branches show the same next tool: index 2 maps to 12, any other index to
                // index + 1 (15 gives ShowTool(16, 15)).
                DecoNotebookPageManager.Instance.uiController.ShowTool(index == 2 ? 12 : index + 1, index);
            }
            else
            {
                DecoNotebookPageManager.Instance.uiController.ShowTool(index == 2 ? 12 : index + 1, index);
            }
            ZoomOut();
            BlockLayer.Remove();
        }

        /// <summary>
        /// Step 2 can also be finished here; the first call plays the effects and sets STEP_2, and
        /// every call plays the praise line.
        /// </summary>
        public void OnTool2Complete(Sprite poster, Sprite paster, Sprite border)
        {
            if (!DecoNotebookPageManager.Instance.STEP_2)
            {
                DecoNotebookPageManager.Instance.quanpingParticle.Play();
                DecoNotebookPageManager.Instance.STEP_2 = true;
                DecoNotebookPageManager.Instance.CheckLevelComplete();
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic", 1, 0, true);
            }
            AudioManager.Instance.PlaySoundEffect("Level_Party/looksamazing", 1, 0, true);
        }

        /// <summary>
        /// Moves the dragged item onto the collider over 0.4 s, then sends it back and re-enables
        /// the tool. OnTool2Back is hooked to the return tween, which opens the poster popup.
        /// </summary>
        public IEnumerator PlayLightFlashAnim (CollisionTriggerTool tool)
        {
            Transform col = tool.currentCollider.transform;
            UGUIDrag drager = tool.drager;
            drager.dragTarget.transform.DOMove (col.position, 0.4f);
            yield return new WaitForSeconds (0.4f);
            drager.OnTweenOverAction -= OnTool2Back;
            drager.OnTweenOverAction += OnTool2Back;
            drager.BackPosition ();
            tool.SetDragEnable (true);
            tool.enabled = true;
        }

        /// <summary>
        /// Unsubscribes first, so later returns of the same dragger don't reopen the popup.
        /// </summary>
        void OnTool2Back (UGUIDrag drager)
        {
            drager.OnTweenOverAction -= OnTool2Back;
            drager.dragTarget.transform.GetComponent<Image> ().DOFade (1, 0.1f);
            BlockLayer.Remove ();

			DecoNotebookPageManager.Instance.uiController.ShowDecoratePosterPopup(drager.transform);
        }

        void OnTool3Back (UGUIDrag drager)
        {
            drager.OnTweenOverAction -= OnTool3Back;
            BlockLayer.Remove ();
        }

        public void OnTool3Hover (CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable (false);
            tool.HideDraggingTip ();
            StartCoroutine (PlayTool3HoverAnim (tool));
        }

        /// <summary>
        /// Here the block layer is raised only after the 0.4 s move and the second bar is shown;
        /// OnTool3Back drops it once the return tween finishes.
        /// </summary>
        IEnumerator PlayTool3HoverAnim (CollisionTriggerTool tool)
        {
            Transform target = tool.drager.dragTarget;
            target.DOScale (Vector3.one, 0.4f);
            target.DOMove (tool.currentCollider.transform.position, 0.4f);
            yield return new WaitForSeconds (0.4f);
            BlockLayer.Show ("BlockLayer2");
            DecoNotebookPageManager.Instance.uiController.ShowSecondBar (0);
            tool.drager.BackPosition ();
            tool.drager.OnTweenOverAction += OnTool3Back;
            tool.SetDragEnable (true);
            tool.enabled = true;
        }

        /// <summary>
        /// Plays a fixed praise line plus one picked at random from the four set sounds; step 4's
        /// effects and CheckLevelComplete happen only on the first completion.
        /// </summary>
        public void SetTool4Completed()
        {
            AudioManager.Instance.PlaySoundEffect ("JALTARIO/Common/fantastic", 1, 0, true);
            GamePageManager.gamePageInstance.SetSounds (new string[] { "Common/cool", "Common/fantastic", "Common/good_Job", "Common/amazing" });
            GamePageManager.gamePageInstance.PlayRandomSound ();
            if (!DecoNotebookPageManager.Instance.STEP_4)
            {
                DecoNotebookPageManager.Instance.quanpingParticle.Play();
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic", 1, 0, true);
                DecoNotebookPageManager.Instance.STEP_4 = true;
                DecoNotebookPageManager.Instance.CheckLevelComplete();
            }
        }

        public void ChangeSeal(int index)
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Common/stars", 1, 0, true);
            m_Seal.transform.GetComponentInChildren<ParticleSystem>().Play();
            GamePageManager.gamePageInstance.SetSounds(new string[] { "Common/nice", "Common/perfect", "Common/good_Job" });
            GamePageManager.gamePageInstance.PlayRandomSound();
            // Builds a path under the project code, e.g. index 3 gives
            // ".../Level_DecoNotebook/seal_3.png"; the seal is placed at a fixed local position
            // with sorting order 0.
            string path = GamePageManager.S_ProjectCode + "/Level_DecoNotebook/seal_" + index + ".png";
            SetDecorateInfo(m_Seal, path, new Vector3(-1.14f, -0.5f, 0), 0);
        }

        public void OnTool4Hover (CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable (false);
            tool.HideDraggingTip ();
            Transform target = tool.drager.dragTarget;
            // Only the move is in the sequence; the fade to 0 and the scale run as separate 0.4 s
            // tweens, so all three end together and OnComplete fires after the move.
            Sequence sequence = DOTween.Sequence ();
            target.GetComponent<Image> ().DOFade (0, 0.4f);
            target.DOScale (Vector3.one, 0.4f);
            sequence.Append (target.DOMove (tool.currentCollider.transform.position, 0.4f));
            sequence.Play ();
            BlockLayer.Show ("BlockLayer2");
            sequence.OnComplete (delegate
                {
                    AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/Click", 1, 0, true);
                    AudioManager.Instance.PlaySoundEffect("JALTARIO/Common/socute", 1, 0, true);
                    string path = GamePageManager.S_ProjectCode + "/Level_DecoNotebook/bowknot.png";
                    // The bowknot goes at a fixed position with sorting order 2. The tool is
                    // returned but not re-enabled in this handler, so this decoration is applied
                    // once.
                    SetDecorateInfo(m_DecoFlow, path, new Vector3(0.91f, 2.22f, 0), 2);
                tool.drager.BackPosition ();
                tool.drager.OnTweenOverAction += OnTool4Back;
                    if (!DecoNotebookPageManager.Instance.STEP_4)
                    {
                        DecoNotebookPageManager.Instance.quanpingParticle.Play();
                        DecoNotebookPageManager.Instance.STEP_4 = true;
                        DecoNotebookPageManager.Instance.CheckLevelComplete();
                        AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic", 1, 0, true);
                    }
                });
        }

        /// <summary>
        /// Restores the image alpha that OnTool4Hover faded to 0, detaches itself and unblocks
        /// input after the return tween.
        /// </summary>
        void OnTool4Back (UGUIDrag drager)
        {
            Transform target = drager.dragTarget;
            target.GetComponent<Image> ().DOFade (1, 0.1f);
            drager.OnTweenOverAction -= OnTool4Back;
            BlockLayer.Remove ();
        }

        public void OnTool5Hover(CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.HideDraggingTip();
            // Kept so OnTool5Complete can lock this tool after the cut popup finishes.
            m_CurrentTool = tool;
            Transform target = tool.drager.dragTarget;
            Sequence sequence = DOTween.Sequence();
            target.GetComponent<Image>().DOFade(0, 0.4f);
            target.DOScale(Vector3.one, 0.4f);
            sequence.Append(target.DOMove(tool.currentCollider.transform.position, 0.4f));
            sequence.Play();
            BlockLayer.Show("BlockLayer2");
            sequence.OnComplete(delegate
            {
                // The popup gets the tool's own transform; the tool is returned and re-enabled
                // right away while the popup stays open.
                DecoNotebookPageManager.Instance.uiController.ShowCutPopup(tool.transform);
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += OnTool5Back;
                tool.SetDragEnable(true);
                tool.enabled = true;
            });
        }

        void OnTool5Back(UGUIDrag drager)
        {
            Transform target = drager.dragTarget;
            target.GetComponent<Image>().DOFade(1, 0.1f);
            drager.OnTweenOverAction -= OnTool5Back;
            BlockLayer.Remove();
        }

        public void OnTool5Complete(Transform cutPaper)
        {
            // Moves every renderer and painter of the cut-out to the Default layer at order 1 so
            // it draws as part of the page instead of on the popup's layer.
            SpriteRenderer[] rdrs = cutPaper.GetComponentsInChildren<SpriteRenderer>();
            foreach (var sprRender in rdrs)
            {
                sprRender.sortingLayerName = "Default";
                sprRender.sortingOrder = 1;
            }
            RenderTexturePainter[] rtps = cutPaper.GetComponentsInChildren<RenderTexturePainter>();
            foreach (var rtp in rtps)
            {
                rtp.sortingLayerName = "Default";
                rtp.sortingOrder = 1;
            }
            // Reparents under m_NewspaperCut and resets the local transform: origin, scale 0.008
            // and a 12.92° tilt on z.
            cutPaper.SetParent(m_NewspaperCut);
            cutPaper.localPosition = Vector3.zero;
            cutPaper.localScale = Vector3.one * 0.008f;
            cutPaper.localEulerAngles = new Vector3(0, 0, 12.92f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Common/glue", 1, 0, true);
            DecoNotebookPageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic", 1, 0, true);
            if (!DecoNotebookPageManager.Instance.STEP_5)
            {
                DecoNotebookPageManager.Instance.STEP_5 = true;
                DecoNotebookPageManager.Instance.CheckLevelComplete();
            }
            // Dragging is turned off while the component stays enabled, so the scissors no longer
            // move after a cut is pasted.
            m_CurrentTool.SetDragEnable(false);
            m_CurrentTool.enabled = true;
        }

        /// <summary>
        /// Position and sorting order change at once, but the sprite is replaced by the
        /// LoadSpriteAndReplace coroutine, so the particle plays before the new image may have
        /// appeared.
        /// </summary>
        public void SetDecorateInfo(SpriteRenderer decorate, string imagePath, Vector3 pos, int sortingOrder)
        {
            decorate.transform.localPosition = pos;
            decorate.sortingOrder = sortingOrder;
            StartCoroutine(LoadSpriteAndReplace(imagePath, decorate, obj =>
            {
            }));
            ParticleSystem particle = decorate.GetComponentInChildren<ParticleSystem>();
            if (particle != null) particle.Play();
        }

        public void ShowFloorPaint(Color bgColor, Texture2D tex, int deskMeshIndex)
        {
            AudioManager.Instance.PlaySoundEffect("lv5/trendystyle", 1, 0, true);
            if (bgPaintSprite)
            {
                // The previous sprite and its texture are destroyed before a new one is built, so
                // a texture passed in an earlier call is gone after the next call.
                if (bgPaintSprite.sprite)
                {
                    DestroyImmediate(bgPaintSprite.sprite.texture);
                    DestroyImmediate(bgPaintSprite.sprite);
                }
                bgPaintSprite.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
                // Scales against a 1136-pixel reference height. Where height/width is below
                // 1.4791666 (1136/768), the 768-pixel width is used instead. Example: a 2048×1536
                // screen (ratio 1.333) gives scaleX = 768/1536/0.94 ≈ 0.532 and scaleY = 0.5/1.4 ≈
                // 0.357; a 2436×1125 screen gives scaleX ≈ 0.496 and scaleY ≈ 0.333.
                float scaleX = 1136f / Screen.height / 0.94f;
                float scaleY = 1136f / Screen.height / 1.4f;
                float portrait = 1.4791666f;
                float ratio = (float)Screen.height / (float)Screen.width;
                if (ratio < portrait)
                {
                    scaleX = 768f / Screen.width / 0.94f;
                    scaleY = 768f / Screen.width / 1.4f;
                }
                bgPaintSprite.transform.localScale = new Vector3(scaleX, scaleY, 1);
            }
            if (bgColorSprite)
            {
                bgColorSprite.color = bgColor;
                bgColorSprite.GetComponentInChildren<ParticleSystem>().Play();
            }
            // -1 means no desk mesh, so it is hidden; any other index loads
            // "Level_Party/DeskPaint/Mesh/<index>.png" and shows the mesh only once the load
            // callback runs.
            if (deskMeshIndex != -1)
            {
                StartCoroutine(LoadSpriteAndReplace("Level_Party/DeskPaint/Mesh/" + deskMeshIndex + ".png", m_DeskMesh, obj =>
                {
                    m_DeskMesh.gameObject.SetActive(true);
                }));
            }
            else
            {
                m_DeskMesh.gameObject.SetActive(false);
            }
            // Step 4 can be finished by this, SetTool4Completed or OnTool4Hover; whichever comes
            // first sets the flag and calls CheckLevelComplete.
            if (!DecoNotebookPageManager.Instance.STEP_4)
            {
                DecoNotebookPageManager.Instance.quanpingParticle.Play();
                DecoNotebookPageManager.Instance.STEP_4 = true;
                DecoNotebookPageManager.Instance.CheckLevelComplete();
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic", 1, 0, true);
            }
        }

        private void OnDisable()
        {
        }

        /// <summary>
        /// Scale and local position tween in parallel with the same OutQuart ease; endPos is a
        /// local offset of the container, e.g. (0.7, 1.3) with scale 1.2 for pieces 2 and 15.
        /// </summary>
        public void ZoomIn(float scale, Vector3 endPos, float duration)
        {
            m_Container.DOScale(scale, duration).SetEase(Ease.OutQuart);
            m_Container.DOLocalMove(endPos, duration).SetEase(Ease.OutQuart);
        }

        /// <summary>
        /// Undoes ZoomIn: back to scale 1 at the origin over a fixed 0.4 s.
        /// </summary>
        public void ZoomOut()
        {
            m_Container.DOScale(1, 0.4f).SetEase(Ease.OutQuart);
            m_Container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.OutQuart);
        }
    }
}
