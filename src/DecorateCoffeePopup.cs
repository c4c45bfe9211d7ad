/*
 * Runs a coffee-decorating popup: the player picks cream, sprinkle and straw images by index and
 * can add up to 20 draggable sprite stickers. The category bars in m_DecorateIcons start hidden,
 * and ShowSecondBar moves one at a time into secondContent with a slide-in. Each Change method
 * loads its picture by path and shows the Image once the sprite arrives, while m_CurrentCream
 * records whether a cream has been picked. OnOkPressed closes the popup and hands the visible
 * cream, the visible sprinkle and the straw sprite to the game view controller when the close
 * event fires. ClearAll hides the layers and turns off the toggles again.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JALTARIO
{
    /// <summary>
    /// 装扮咖啡游戏
    /// </summary>
    public class DecorateCoffeePopup : BasePopUp
    {
        /// <summary>
        /// The close and OK buttons are always switched together by ShowCloseBtn and HideCloseBtn,
        /// so exactly one of them is visible after either call.
        /// </summary>
        [Space]
        public Transform m_CloseBtn;
        [Space]
        public Transform m_OkBtn;
        public RectTransform secondContent;
        /// <summary>
        /// These are the category bars. ClearAll reads a ToggleGroup from every entry, so each bar
        /// needs one.
        /// </summary>
        public RectTransform[] m_DecorateIcons;
        public Image m_Cream;
        public Image m_Sprinkle;
        public Image m_Straw;
        public Transform m_StickersContainer;
        /// <summary>
        /// OnStart looks up each entry's sprite in loadedSprite by ImageName, so every ImageName
        /// must be a key there.
        /// </summary>
        public ImageInfo[] m_ImageList;
        public Material diamodSpriteMat;
        public RectTransform handTip;
        /// <summary>
        /// This is the z for the next sticker. Each sticker lowers it by 0.01, giving -0.1, -0.11,
        /// -0.12 and so on, so every sticker gets its own depth.
        /// </summary>
        private float m_DiamodZOffset = -0.1f;
        /// <summary>
        /// A value of -1 means no cream has been chosen. ChangeSprinkle checks for it, and ClearAll
        /// restores it.
        /// </summary>
        private int m_CurrentCream = -1;
        /// <summary>
        /// Once set, OnOkPressed returns at once, so repeated presses neither close again nor add
        /// more close listeners.
        /// </summary>
        private bool okIsPress = false;

        /// <summary>
        /// All bars are hidden here, and OnShow then reveals only the first.
        /// </summary>
        private void Awake()
        {
            for (var i = 0; i < m_DecorateIcons.Length; i++)
            {
                m_DecorateIcons[i].gameObject.SetActive(false);
            }
        }

        protected override void OnUnlockContents()
        {
            for (var i = 0; i < m_DecorateIcons.Length; i++)
            {
                UnlockToolIcons(m_DecorateIcons[i]);
            }
        }

        protected override IEnumerator Start()
        {
            return base.Start();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // This resets the "default" random-sound counter that the Change methods and
            // AddSticker use through PlayRandomSound.
            GamePageManager.gamePageInstance.ResetSoundRandCount("default");

            for (var i = 0; i < m_ImageList.Length; i++)
            {
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].ImageName];
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Because this calls ShowSecondBar, the hand tip is destroyed as soon as the popup
            // shows.
            ShowSecondBar(m_DecorateIcons[0]);
        }


        /// <summary>
        /// 展开二级分栏
        /// </summary>
        public void ShowSecondBar(RectTransform bar)
        {
            // The bar currently in secondContent is parked first, so secondContent holds at most
            // one bar. Reopening the same bar moves it out and straight back in.
            ClearSecondBarContent();

            bar.gameObject.SetActive(true);
            bar.SetParent(secondContent);
            bar.localScale = Vector3.one;

            // The bar starts shifted right by 30% of its width, so a 600-wide bar starts at x=180.
            // After a 0.1 s delay it slides to 0 over 1 s with an OutBack overshoot, and
            // secondContent takes the bar's width.
            bar.anchoredPosition = new Vector2(bar.sizeDelta.x * .3f, 0);
            secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
            secondContent.anchoredPosition = Vector2.zero;

            // Killing any running tween stops an earlier slide on this bar from fighting the new
            // one when a bar is reopened quickly.
            bar.DOKill();
            bar.DOAnchorPosX(0, 1).SetDelay(0.1f).SetEase(Ease.OutBack);

            // Unity's null check fails once the object is destroyed, so later calls skip this.
            if (handTip)
            {
                Destroy(handTip.gameObject);
            }
        }

        /// <summary>
        /// The old bar stays active. It is reparented to the popup and parked at (2000,2000), off
        /// view. Only child 0 is handled.
        /// </summary>
        private void ClearSecondBarContent()
        {
            if (secondContent.childCount > 0)
            {
                var oldChild = secondContent.GetChild(0) as RectTransform;
                oldChild.SetParent(transform);
                oldChild.anchoredPosition = new Vector2(2000, 2000);
            }
        }


        // Update is called once per frame
        void Update()
        {
            
        }

        /// <summary>
        /// go must have a child named "Icon" with an Image, and its sprite and sprite name become
        /// the sticker's. Once the container holds 20 children, only the error sound plays.
        /// </summary>
        public void AddSticker(GameObject go)
        {
            if (m_StickersContainer.childCount < 20)
            {
                GamePageManager.gamePageInstance.SetSounds(new string[]
                {
                    "Common/great",
                    "Common/nice",
                    "Common/good_job",
                    "Common/perfect",
                    "Common/satisfying",
                    "Common/stunning"
                });
                GamePageManager.gamePageInstance.PlayRandomSound("default");
            

                var icon = go.transform.Find("Icon").GetComponent<Image>();
                var sticker = new GameObject(icon.sprite.name);
                sticker.transform.parent = m_StickersContainer;
                // Each new sticker appears at local (0, 0.6) tilted 14 degrees, at the current z
                // offset.
                sticker.transform.localPosition = new Vector3(0, .6f, m_DiamodZOffset);
                sticker.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 14));
                m_DiamodZOffset += -0.01f;
                sticker.transform.localScale = Vector3.one;
                var spRender = sticker.AddComponent<SpriteRenderer>();
                spRender.material = diamodSpriteMat;
                spRender.sprite = icon.sprite;
                spRender.sortingLayerName = "UI";
                spRender.sortingOrder = 5;
                // The SpriteRenderer is added before the collider, so Unity fits the BoxCollider2D
                // to the sprite's bounds.
                var col = sticker.AddComponent<BoxCollider2D>();
                col.isTrigger = true;
                var drager = sticker.AddComponent<SpriteDrag>();
                drager.dragCheckUGUI = false;
                drager.dragOffsetZ = -1;
                drager.isDragOriginPoint = true;
                drager.dragOffset = new Vector2(-.25f, .25f);
                // On release the sticker is halved in scale. If its position overlaps no 2D
                // collider on the "UI" layer, it is destroyed with a shrink-to-zero tween.
                drager.OnEndDragAction += (obj) =>
                {
                    obj.transform.localScale = Vector3.one * .5f;
                    var rets = Physics2D.OverlapPointAll(obj.transform.position,
                        1 << LayerMask.NameToLayer("UI"));
                    if (rets == null || rets.Length == 0)
                    {
                        Transform droppedSticker = obj.transform;
                        Destroy(obj);
                        droppedSticker.DOScale(Vector3.zero, .5f).SetEase(Ease.InBack).OnComplete(() =>
                        {
                            Destroy(droppedSticker.gameObject);
                        });
                    }
                };
                // While dragging, the same UI-layer overlap test drives the scale feedback below.
                drager.OnDragAction += (obj) =>
                {
                    var rets = Physics2D.OverlapPointAll(obj.transform.position,
                        1 << LayerMask.NameToLayer("UI"));
                    if (rets == null || rets.Length == 0)
                    {
                        // Away from any UI-layer collider, the x and y scale wobble within ±0.1 of
                        // 1, following the sine of the frame count. Over such a collider, the scale
                        // returns to 1.
                        var f = Mathf.Sin(Time.frameCount) * .1f;
                        drager.transform.localScale = Vector3.one + new Vector3(f, f, 0);
                    }
                    else
                    {
                        obj.transform.localScale = Vector3.one;
                    }
                };
            }
            else
            {
                AudioManager.Instance.PlaySoundEffect("UI/Error", 1, 0.2f);
            }
        }

        /// <summary>
        /// The praise sound plays, and the picture loads from "c" + index, so index 2 reads
        /// ".../DecorateCoffeePopup/c2.png". The Image is resized and shown only in the load
        /// callback, but m_CurrentCream is set at once.
        /// </summary>
        public void ChangeCream(int index)
        {
            GamePageManager.gamePageInstance.SetSounds(new string[]
            {
                "Common/great",
                "Common/nice",
                "Common/good_job",
                "Common/perfect",
                "Common/satisfying",
                "Common/stunning"
            });
            GamePageManager.gamePageInstance.PlayRandomSound("default");
            var path = GamePageManager.S_ProjectCode + "/Level_Makeup/DecorateCoffeePopup/c" + index + ".png";
            StartCoroutine(LoadSpriteAndReplace(path, m_Cream, ((Sprite sp) =>
            {
                m_Cream.SetNativeSize();
                m_Cream.gameObject.SetActive(true);
            })));

            m_CurrentCream = index;
        }

        public void ChangeSprinkle(int index)
        {
            GamePageManager.gamePageInstance.SetSounds(new string[]
            {
                "Common/great",
                "Common/nice",
                "Common/good_job",
                "Common/perfect",
                "Common/satisfying",
                "Common/stunning"
            });
            GamePageManager.gamePageInstance.PlayRandomSound("default");
            var path = GamePageManager.S_ProjectCode + "/Level_Makeup/DecorateCoffeePopup/sprinkle" + index + ".png";
            StartCoroutine(LoadSpriteAndReplace(path, m_Sprinkle, ((Sprite sp) =>
            {
                m_Sprinkle.SetNativeSize();
                m_Sprinkle.gameObject.SetActive(true);
            })));
            // A sprinkle is never left without cream. If none has been chosen, cream 1 is loaded
            // too, and this plays a second random sound.
            if (m_CurrentCream == -1)
            {
                ChangeCream(1);
            }
        }

        public void ChangeStraw(int index)
        {
            // Picking a straw swaps the close button for the OK button.
            HideCloseBtn();
            GamePageManager.gamePageInstance.SetSounds(new string[]
            {
                "Common/great",
                "Common/nice",
                "Common/good_job",
                "Common/perfect",
                "Common/satisfying",
                "Common/stunning"
            });
            GamePageManager.gamePageInstance.PlayRandomSound("default");
            var path = GamePageManager.S_ProjectCode + "/Level_Makeup/DecorateCoffeePopup/straw" + index + ".png";
            StartCoroutine(LoadSpriteAndReplace(path, m_Straw, ((Sprite sp) =>
            {
                m_Straw.SetNativeSize();
                m_Straw.gameObject.SetActive(true);
            })));
        }

        public void ShowCloseBtn()
        {
            
            m_CloseBtn.gameObject.SetActive(true);
            m_OkBtn.gameObject.SetActive(false);
        }

        public void HideCloseBtn()
        {
            m_CloseBtn.gameObject.SetActive(false);
            m_OkBtn.gameObject.SetActive(true);
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        /// <summary>
        /// Close runs first, then the listener is registered on onCloseEvent.
        /// </summary>
        public void OnOkPressed()
        {
            if (okIsPress)
            {
                return;
            }

            okIsPress = true;
            Close();

            onCloseEvent.AddListener(() =>
            {
                // The sprites are read when the close event fires; a cleared (hidden) cream or
                // sprinkle passes none.
                MakeupPageManager.Instance.gameViewController.Tool1Complete(m_Cream.gameObject.activeSelf ? m_Cream.sprite : null, m_Sprinkle.gameObject.activeSelf ? m_Sprinkle.sprite : null, m_Straw.sprite);
            });
        }

        public void ClearAll()
        {
            // The popup returns to showing the close button. Sprites stay assigned and only the
            // layers are hidden, and stickers in m_StickersContainer are left as they are.
            ShowCloseBtn();
            for (var i = 0; i < m_DecorateIcons.Length; i++)
            {
                m_DecorateIcons[i].GetComponent<ToggleGroup>().SetAllTogglesOff();
            }

            m_Cream.gameObject.SetActive(false);
            m_Sprinkle.gameObject.SetActive(false);
            m_Straw.gameObject.SetActive(false);

            m_CurrentCream = -1;
        }

        /// <summary>
        /// This closes without registering Tool1Complete, unlike OnOkPressed.
        /// </summary>
        public void ClosePopup()
        {
            Close();
        }
    }
}
