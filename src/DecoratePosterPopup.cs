/*
 * Runs a poster-decorating popup. Three icon bars take turns in one shared slot: poster, paster
 * and border. Picking an icon loads a numbered image from Level_Party/DecoratePoster into the
 * matching Image, and AddSticker spawns draggable sprite stickers into a container. Awake hides
 * all three bars, OnStart sets the background and loads poster_1, and OnShow slides in the poster
 * bar. OnClose hands the results to the notebook view controller: the poster sprite, plus the
 * paster and border sprites only while their Images are active.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALTARIO
{
    public class DecoratePosterPopup : BasePopUp
    {
        [Space] public Transform m_NoteBook;
        public RectTransform secondContent;
        public RectTransform m_PosterIcons;
        public RectTransform m_PasterIcons;
        public RectTransform m_BorderIcons;

        /// <summary>
        /// Parent of every sticker AddSticker creates; its child count is what caps stickers at 20.
        /// </summary>
        public Transform m_StickersContainer; // 存储Diamond容器.

        public Image m_Bg; // 贴纸背景.

        public Image m_PosterBg; // 海报背景.

        public Image m_PosterPaster; // 海报贴纸.

        public Image m_PosterBorder; // 海报边框.

        public Material diamodSpriteMat; // Diamod贴纸材质.

        public RectTransform handTip;

        /// <summary>
        /// Local z given to the next sticker. It drops by 0.01 per sticker, so stickers get -0.1,
        /// -0.11, -0.12 in creation order and each new one sits at a more negative z than the last.
        /// </summary>
        private float m_DiamodZOffset = -0.1f;

        /// <summary>
        /// All bars start hidden; ShowSecondBar activates whichever one is moved into the slot.
        /// </summary>
        private void Awake()
        {
            m_PosterIcons.gameObject.SetActive(false);
            m_PasterIcons.gameObject.SetActive(false);
            m_BorderIcons.gameObject.SetActive(false);
        }

        protected override void OnUnlockContents()
        {
            UnlockToolIcons(m_PosterIcons);
            UnlockToolIcons(m_PasterIcons);
            UnlockToolIcons(m_BorderIcons);
        }

        protected override IEnumerator Start()
        {
            return base.Start();
        }

        protected override void OnStart()
        {
            base.OnStart();

            // The background comes from the already loaded sprite table, keyed by its asset path,
            // so no coroutine is needed here, unlike the poster images.
            m_Bg.sprite = loadedSprite["Level_Party/DecoratePoster/bg.png"];

            InitPost();
            GamePageManager.gamePageInstance.ResetSoundRandCount("default");
        }

        protected override void OnShow()
        {
            base.OnShow();

            // The poster bar is the first one shown, so picking a poster is the opening step.
            ShowSecondBar(m_PosterIcons);
        }

        /// <summary>
        /// Swaps the shared slot to the given bar. The slot is resized to the bar's width, and the
        /// bar slides in from the right.
        /// </summary>
        public void ShowSecondBar(RectTransform bar)
        {
            // Takes the current bar out of the slot first, so the slot only ever holds one bar as
            // child 0.
            ClearSecondBarContent();

            bar.gameObject.SetActive(true);
            bar.SetParent(secondContent);
            bar.localScale = Vector3.one;
            // The slide starts 30% of the bar's width to the right; a 600-wide bar starts at x =
            // 180 and tweens to 0 over one second after a 0.1 s delay, overshooting slightly with
            // OutBack.
            bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0);
            secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
            secondContent.anchoredPosition = Vector2.zero;
            // Stops any slide still running on this bar so a quick re-selection does not stack two
            // tweens.
            bar.DOKill();
            bar.DOAnchorPosX(0, 1).SetDelay(0.1f).SetEase(Ease.OutBack);

            // 启用海报的碰撞体.
            foreach (var col in m_NoteBook.GetComponentsInChildren<Collider2D>(true))
            {
                col.enabled = true;
            }

            // Unity's object test turns false once the hint is destroyed, so the hint is removed
            // on the first bar switch and skipped after that.
            if (handTip)
            {
                Destroy(handTip.gameObject);
            }
        }

        /// <summary>
        /// Parks the bar in the slot back under the popup, far off-screen at (2000, 2000), and
        /// hides it. Only child 0 is handled, matching the one-bar rule kept by ShowSecondBar.
        /// </summary>
        private void ClearSecondBarContent()
        {
            if (secondContent.childCount > 0)
            {
                var child = secondContent.GetChild(0) as RectTransform;
                child.SetParent(transform);
                child.anchoredPosition = new Vector2(2000, 2000);
                child.gameObject.SetActive(false);
            }
        }

        void Update()
        {
        }

        public void AddSticker(GameObject go)
        {
            // At 20 or more stickers nothing is created and the error sound plays instead.
            if (m_StickersContainer.childCount < 20)
            {
                GamePageManager.gamePageInstance.SetSounds(new[] {
                    "Common/great", "Common/nice", "Common/good_job", "Common/perfect", "Common/satisfying", "Common/stunning"
                });
                GamePageManager.gamePageInstance.PlayRandomSound("default");

                var image = go.transform.Find("Icon").GetComponent<Image>();
                
                // The sticker takes the name of the icon's sprite and copies that sprite from the
                // button's Icon child.
                var sticker = new GameObject(image.sprite.name);

                sticker.transform.parent = m_StickersContainer;
                sticker.transform.localPosition = new Vector3(0, 0.6f, m_DiamodZOffset);
                // New stickers appear 0.6 units above the container origin, tilted 14 degrees.
                sticker.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 14));

                m_DiamodZOffset -= 0.01f;

                sticker.transform.localScale = Vector3.one;

                var spriteRenderer = sticker.AddComponent<SpriteRenderer>();
                spriteRenderer.material = diamodSpriteMat;
                spriteRenderer.sprite = image.sprite;
                spriteRenderer.sortingLayerName = "UI";
                spriteRenderer.sortingOrder = 5;

                var col = sticker.AddComponent<BoxCollider2D>();
                col.isTrigger = true;

                var drager = sticker.AddComponent<SpriteDrag>();

                drager.dragCheckUGUI = false;

                drager.dragOffsetZ = -1;
                drager.isDragOriginPoint = true;
                drager.dragOffset = new Vector2(-0.25f, 0.25f);


                // When a drag ends, the sticker shrinks to half size. It is destroyed if no
                // UI-layer collider lies under its position, so stickers dropped off the poster
                // disappear.
                drager.OnEndDragAction += (obj) =>
                {
                    obj.transform.localScale = Vector3.one * 0.5f;
                    var cols = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("UI"));
                    if (cols == null || cols.Length == 0)
                    {
                        var stickerTransform = obj.transform;
                        Destroy(obj);
                        stickerTransform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
                        {
                            Destroy(stickerTransform.gameObject);
                        });
                    }
                };

                drager.OnDragAction += obj =>
                {
                    var cols = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("UI"));
                    if (cols == null || cols.Length == 0)
                    {
                        // Off the poster, the scale wobbles with the sine of the frame count,
                        // between 0.9 and 1.1, as a cue that it will be removed; over a UI
                        // collider it returns to 1.
                        float wobble = Mathf.Sin(Time.frameCount) * 0.1f;
                        drager.transform.localScale = Vector3.one + new Vector3(wobble, wobble, 0);
                    }
                    else
                    {
                        obj.transform.localScale = Vector3.one;
                    }
                };
            }
            else
            {
                AudioManager.Instance.PlaySoundEffect("UI/Error", 1f, 0.2f, true);
            }
        }

        /// <summary>
        /// Loads poster_1 into the poster Image and resizes it to the sprite's native size once
        /// loading finishes; ClearAll reuses this as the reset.
        /// </summary>
        public void InitPost()
        {
            var path = "Level_Party/DecoratePoster/poster_1.png";
            StartCoroutine(LoadSpriteAndReplace(path, m_PosterBg, sprite =>
            {
                m_PosterBg.SetNativeSize();
            }));
        }

        public void ChangePoster(int index)
        {
            GamePageManager.gamePageInstance.SetSounds(new[] {
                "Common/nice", "Common/cool", "Common/sparkling", "Common/stunning"
            });
            GamePageManager.gamePageInstance.PlayRandomSound("default");

            // The index picks the file directly: index 3 loads poster_3.png.
            var path = "Level_Party/DecoratePoster/poster_" + index + ".png";
            StartCoroutine(LoadSpriteAndReplace(path, m_PosterBg, sprite =>
            {
                m_PosterBg.SetNativeSize();
            }));
        }

        public void ChangeBorder(int index)
        {
            GamePageManager.gamePageInstance.SetSounds(new[] {
                "Common/nice", "Common/cool", "Common/sparkling", "Common/stunning"
            });
            GamePageManager.gamePageInstance.PlayRandomSound("default");

            var path = "Level_Party/DecoratePoster/border_" + index + ".png";
            StartCoroutine(LoadSpriteAndReplace(path, m_PosterBorder, sprite =>
            {
                m_PosterBorder.SetNativeSize();
                // The border Image is switched on only after its sprite loads, since it may have
                // been hidden by ClearAll.
                m_PosterBorder.gameObject.SetActive(true);
            }));
        }

        public void ChangePaster(int index)
        {
            GamePageManager.gamePageInstance.SetSounds(new[] {
                "Common/nice", "Common/cool", "Common/sparkling", "Common/stunning"
            });
            GamePageManager.gamePageInstance.PlayRandomSound("default");

            var path = "Level_Party/DecoratePoster/tags_" + index + ".png";
            StartCoroutine(LoadSpriteAndReplace(path, m_PosterPaster, sprite =>
            {
                m_PosterPaster.SetNativeSize();
                m_PosterPaster.gameObject.SetActive(true);
            }));
        }

        protected override void OnClose()
        {
            base.OnClose();

            // A hidden paster or border is reported as null, so after ClearAll only the poster
            // sprite is passed on.
            DecoNotebookPageManager.Instance.viewController.OnTool2Complete(
                m_PosterBg.sprite,
                m_PosterPaster.gameObject.activeSelf ? m_PosterPaster.sprite : null,
                m_PosterBorder.gameObject.activeSelf ? m_PosterBorder.sprite : null);
        }

        /// <summary>
        /// Returns to the starting state: poster_1 again and no paster or border. Existing stickers
        /// are left in place.
        /// </summary>
        public void ClearAll()
        {
            InitPost();
            m_PosterBorder.gameObject.SetActive(false);
            m_PosterPaster.gameObject.SetActive(false);
        }
    }
}
