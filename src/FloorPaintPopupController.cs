/*
 * Runs a floor-painting popup whose four tool bars (pen, sticker, background color, desk mesh)
 * take turns in one shared slot. While the pen bar is shown, Update feeds the mouse into the
 * RenderTexturePainter. While the sticker bar is shown, sticker colliders and multitouch are on,
 * and the selected sticker follows the pointer or is pinch-scaled and rotated with two fingers.
 * Close renders screenShotCamera into a screen-sized texture and crops the area marked by rect's
 * first two children. OnClose then passes that crop, the background color and the chosen mesh
 * index to the notebook view controller. Clear resets canvas, stickers, mesh and background.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JALTARIO
{
    public class FloorPaintPopupController : BasePopUp
    {
        [Space] public RectTransform secondContent;
        public RectTransform penIcons;
        public RectTransform stickerIcons;
        public RectTransform bgColorIcons;
        public RectTransform m_DeskMeshIcons;

        public Image bg;
        public RenderTexturePainter paintCanvas;
        public Transform stickerContainer;
        public Camera screenShotCamera;
        public Transform rect;

        private GameObject m_SelectedSticker;
        private Texture2D m_ScreenTexture;

        /// <summary>
        /// Random praise clips; OnShow registers them, so the PlayRandomSound("default") calls in
        /// this class draw from this list.
        /// </summary>
        private string[] m_Sounds = new[] {
            "Common/satisfying2", "Common/nice", "Common/perfect", "Common/stunning",
            "Common/great", "Common/good_job"
        };

        public Material maskMat;

        public RectTransform handTip;

        public Image m_Mesh;
        /// <summary>
        /// Desk mesh index reported on close; -1 means no mesh was chosen or it was cleared.
        /// </summary>
        private int m_CurrentDeskMeshIndex = -1;

        private void Awake()
        {
            penIcons.gameObject.SetActive(false);
            stickerIcons.gameObject.SetActive(false);
            bgColorIcons.gameObject.SetActive(false);
            m_DeskMeshIcons.gameObject.SetActive(false);
        }

        protected override void OnUnlockContents()
        {
            UnlockToolIcons(penIcons);
            UnlockToolIcons(stickerIcons);
            UnlockToolIcons(bgColorIcons);
            UnlockToolIcons(m_DeskMeshIcons);
        }

        /// <summary>
        /// OnShow sets up the sounds, shows the pen bar and initializes the canvas, so drawing is
        /// ready as soon as the popup appears.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            GamePageManager.gamePageInstance.ResetSoundRandCount("default");
            GamePageManager.gamePageInstance.SetSounds(m_Sounds);
            ShowSecondBar(penIcons);
            paintCanvas.Init();
            paintCanvas.canvasMat.SetFloat("_BlendSrc", 1);
        }

        /// <summary>
        /// Same slot swap as in the poster popup: the old bar is parked, the new one slides in from
        /// 30% of its width. It also toggles sticker interaction to match the bar.
        /// </summary>
        public void ShowSecondBar(RectTransform bar)
        {
            ClearSecondBarContent();

            bar.gameObject.SetActive(true);
            bar.SetParent(secondContent);
            bar.localScale = Vector3.one;
            bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0);
            secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
            secondContent.anchoredPosition = Vector2.zero;
            bar.DOKill();
            bar.DOAnchorPosX(0, 1).SetDelay(0.1f).SetEase(Ease.OutBack);

            // Only the sticker bar lets stickers be hit and allows multitouch, so painting with
            // another bar cannot grab or pinch a sticker.
            if (bar == stickerIcons)
            {
                // 开启碰撞体.
                foreach (var col in stickerContainer.GetComponentsInChildren<Collider2D>(true))
                {
                    col.enabled = true;
                }

                Input.multiTouchEnabled = true;
            }
            else
            {
                // 禁用碰撞体.
                foreach (var col in stickerContainer.GetComponentsInChildren<Collider2D>(true))
                {
                    col.enabled = false;
                }

                Input.multiTouchEnabled = false;
            }
        }

        /// <summary>
        /// Parks the bar occupying child 0 off-screen at (2000, 2000) under the popup and hides it.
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
            // Every frame is skipped while an IapPopUp instance exists, so painting and sticker
            // moves pause behind the purchase popup.
            if (IapPopUp.Instance != null)
            {
                return;
            }

            // Drawing runs only while the pen bar is the one in the slot. Holding the button
            // draws, and releasing it ends the stroke.
            if (secondContent.childCount > 0 && secondContent.GetChild(0) == penIcons)
            {
                if (Input.GetMouseButton(0))
                {
                    paintCanvas.Drawing(Input.mousePosition, null, false);
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    paintCanvas.EndDraw();
                }
            }

            if (m_SelectedSticker) // 双指时不会放下
            {
                if (Input.touchCount < 2)
                {
                    // After a pinch, one-pointer dragging resumes only once isTwoFinger is
                    // cleared, which happens below when all touches lift on Android or iPhone.
                    if (!isTwoFinger)
                    {
                        var worldpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        // The sticker keeps its own z so moving it does not change its stacking
                        // depth.
                        worldpos.z = m_SelectedSticker.transform.position.z;
                        m_SelectedSticker.transform.position = worldpos;
                    }
                }
                else
                {
                    Touch touch1 = Input.touches[0];
                    Touch touch2 = Input.touches[1];

                    float deltaX = touch1.position.x - touch2.position.x;
                    float deltaY = touch1.position.y - touch2.position.y;
                    float distance = Mathf.Sqrt(deltaX * deltaX + deltaY * deltaY);

                    // On the first two-finger frame the current distance seeds lastDistance, so
                    // scaling starts from zero change instead of jumping.
                    if (!isTwoFinger)
                    {
                        lastDistance = distance;
                    }

                    // Scale follows the finger distance, a hundredth per pixel. Fingers moving 20
                    // px apart add 0.2 to x and y, and the result is kept between 0.7 and 3.
                    float scaleChangeValue = (distance - lastDistance) * 0.01f;
                    m_SelectedSticker.transform.localScale +=
                        new Vector3(scaleChangeValue, scaleChangeValue, 0);

                    // The bound is tested on x alone and then applied to both x and y, with z set
                    // to 1.
                    if (m_SelectedSticker.transform.localScale.x < 0.7f)
                    {
                        m_SelectedSticker.transform.localScale = new Vector3(0.7f, 0.7f, 1);
                    }
                    else if (m_SelectedSticker.transform.localScale.x > 3)
                    {
                        m_SelectedSticker.transform.localScale = new Vector3(3, 3, 1);
                    }

                    lastDistance = distance;

                    // 旋转角度
                    float radian = Mathf.Atan2(touch1.position.y - touch2.position.y,
                        touch1.position.x - touch2.position.x);
                    if (!isTwoFinger)
                    {
                        preRadian = radian;
                    }

                    m_SelectedSticker.transform.Rotate(0, 0, Mathf.Rad2Deg * (radian - preRadian));
                    preRadian = radian;
                    isTwoFinger = true;
                }
            }

            // Two-finger mode is cleared only on Android and iPhone builds, once every finger is
            // lifted.
            if (Application.platform == RuntimePlatform.Android ||
                Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (Input.touchCount == 0)
                {
                    isTwoFinger = false;
                }
            }
        }

        /// <summary>
        /// Creates a draggable sticker from a button's Icon sprite at the container origin, capped
        /// at 20 stickers; past the cap, the error sound plays.
        /// </summary>
        public void AddSticker(GameObject go)
        {
            if (stickerContainer.childCount < 20)
            {
                var sticker = new GameObject(go.name);

                var spriteRenderer = sticker.AddComponent<SpriteRenderer>();
                spriteRenderer.material = maskMat;
                spriteRenderer.sortingLayerName = "UI";
                spriteRenderer.sortingOrder = 10;

                spriteRenderer.sprite = go.transform.Find("Icon").GetComponent<Image>().sprite;

                sticker.transform.parent = stickerContainer;
                // The sticker copies the container's layer so it is found in the same layer as the
                // other stickers.
                sticker.layer = stickerContainer.gameObject.layer;
                sticker.transform.localScale = Vector3.one;
                sticker.transform.localPosition = Vector3.zero;

                var col = sticker.AddComponent<BoxCollider2D>();
                col.isTrigger = true;

                var drager = sticker.AddComponent<SpriteDrag>();

                drager.dragCheckUGUI = false;

                drager.dragOffsetZ = -1;
                drager.isDragOriginPoint = true;
                drager.dragOffset = new Vector2(-0.25f, 0.25f);

                string[] layer = {"DropLayer"};
                var layerMask = LayerMask.GetMask(layer);
                // Drag raycasts for this sticker look only at DropLayer.
                drager.dragRayCastMask = LayerMask.GetMask(layer);

                drager.OnEndDragAction += (obj) =>
                {
                    // When a drag ends, the scale returns to 1. The sticker is destroyed if no
                    // UI-layer collider is under its position.
                    obj.transform.localScale = Vector3.one;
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
                        // Off the drop area the scale wobbles between 0.9 and 1.1 with the frame
                        // count; over a UI collider it stays at 1.
                        float wobble = Mathf.Sin(Time.frameCount) * 0.1f;
                        drager.transform.localScale = Vector3.one + new Vector3(wobble, wobble, 0);
                    }
                    else
                    {
                        obj.transform.localScale = Vector3.one;
                    }
                };

                GamePageManager.gamePageInstance.PlayRandomSound("default");
            }
            else
            {
                AudioManager.Instance.PlaySoundEffect("UI/Error", 1f, 0.2f, true);
            }
        }

        /// <summary>
        /// Selects the pressed object only when nothing is selected yet and the object is a direct
        /// child of the sticker container. It then moves it to the end of the sibling order.
        /// </summary>
        private void OnDown(SpriteLayerInputManager.TouchEvent evt)
        {
            if (m_SelectedSticker == null && m_SelectedSticker != evt.pressObject &&
                evt.pressObject.transform.parent == stickerContainer)
            {
                m_SelectedSticker = evt.pressObject;

                m_SelectedSticker.transform.SetAsLastSibling();
                // Depth follows sibling order: with three stickers, z becomes 0, -0.001 and
                // -0.002, so the selected sticker, now last, gets the most negative z.
                for (int i = 0; i < stickerContainer.childCount; i++)
                {
                    var child = stickerContainer.GetChild(i);
                    var localPos = child.localPosition;
                    localPos.z = -i * 0.001f;
                    child.localPosition = localPos;
                }
            }
        }

        private void OnUp(SpriteLayerInputManager.TouchEvent evt)
        {
        }

        public void ChangePenColor(GameObject go)
        {
            // The button named Item_0 switches to colorful lines. Any other button sets a plain
            // line in the color of its Color child.
            if (go.name == "Item_0")
            {
                paintCanvas.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
            }
            else
            {
                paintCanvas.paintType = RenderTexturePainter.PaintType.DrawLine;
                paintCanvas.penColor = go.transform.Find("Color").GetComponent<Image>().color;
            }

            GamePageManager.gamePageInstance.PlayRandomSound("default");
        }

        public void ChangeBgColor(GameObject go)
        {
            bg.DOKill();
            // Killing the running tween first lets a new pick take over mid-fade; the color tweens
            // over 0.5 s.
            bg.DOColor(go.transform.Find("Color").GetComponent<Image>().color, 0.5f);

            GamePageManager.gamePageInstance.PlayRandomSound("default");
        }

        public void ChangeDeskMesh(int index)
        {
            m_CurrentDeskMeshIndex = index;
            // The index is stored at once, before loading finishes. The mesh Image is shown and
            // the sound played only after the sprite arrives.
            StartCoroutine(LoadSpriteAndReplace("Level_Party/DeskPaint/Mesh/" + index + ".png", m_Mesh, (obj) =>
            {
                m_Mesh.gameObject.SetActive(true);

                GamePageManager.gamePageInstance.PlayRandomSound("default");
            }));
        }

        public void Clear()
        {
            paintCanvas.ClearCanvas();

            // Children are gathered first and then destroyed in a second pass.
            List<GameObject> stickers = new List<GameObject>();
            for (int i = 0; i < stickerContainer.childCount; i++)
            {
                stickers.Add(stickerContainer.GetChild(i).gameObject);
            }

            foreach (var obj in stickers)
            {
                Destroy(obj);
            }

            // The loaded mesh sprite and its texture are destroyed at once, and the Image is
            // hidden, but only when a sprite with a texture is present.
            if (m_Mesh.sprite && m_Mesh.sprite.texture)
            {
                DestroyImmediate(m_Mesh.sprite.texture, false);
                DestroyImmediate(m_Mesh.sprite, false);
                m_Mesh.gameObject.SetActive(false);
            }
            
            bg.DOKill();
            // Fades the background back to the pink (248, 121, 167) over 0.5 s.
            bg.DOColor(new Color32(248, 121, 167, 255), 0.5f);

            // 取消颜色选中状态
            foreach (var toggle in bgColorIcons.GetComponentsInChildren<Toggle>(true))
            {
                // Only the first toggle found on is turned off and its graphic reset to white; the
                // loop stops there.
                if (toggle.isOn)
                {
                    toggle.isOn = false;
                    toggle.graphic.color = Color.white;
                    break;
                }
            }

            m_CurrentDeskMeshIndex = -1;
        }

        /// <summary>
        /// Takes the screenshot that OnClose passes on, so the capture is stored in m_ScreenTexture
        /// before base.Close runs.
        /// </summary>
        public override void Close()
        {
            var antialiasing = QualitySettings.antiAliasing;
            // Antialiasing is turned off for the capture and restored from the saved value
            // afterwards.
            QualitySettings.antiAliasing = 0;
            var rt = new RenderTexture(Screen.width, Screen.height, 0);

            Graphics.SetRenderTarget(rt);
            // The target is cleared to transparent white, so screen areas the camera does not draw
            // have zero alpha.
            GL.Clear(true, true, new Color(1, 1, 1, 0));
            RenderTexture.active = null;

            var leftBottomPos = rect.GetChild(0).position;
            var rightTopPos = rect.GetChild(1).position;

            Rect screenRect = new Rect();

            // The two marker children of rect are projected to screen space to give the crop area.
            leftBottomPos = Camera.main.WorldToScreenPoint(leftBottomPos);
            rightTopPos = Camera.main.WorldToScreenPoint(rightTopPos);

            // The crop's x comes from child 0 and its y from child 1. Width is child 1's x minus
            // child 0's x, and height is child 0's y minus child 1's y.
            screenRect.x = leftBottomPos.x;
            screenRect.y = rightTopPos.y;
            screenRect.width = rightTopPos.x - leftBottomPos.x;
            screenRect.height = leftBottomPos.y - rightTopPos.y;


            screenShotCamera.gameObject.SetActive(true);
            screenShotCamera.targetTexture = rt;
            screenShotCamera.Render();

            // ReadPixels copies from the active render texture, so rt is made active for the copy
            // and unset after it. Then rt is released and destroyed.
            RenderTexture.active = rt;
            m_ScreenTexture = new Texture2D((int) screenRect.width, (int) screenRect.height, TextureFormat.ARGB32, false);
            m_ScreenTexture.ReadPixels(screenRect, 0, 0, false);
            m_ScreenTexture.Apply();
            RenderTexture.active = null;
            rt.Release();
            Destroy(rt);

            // The capture camera is destroyed once used.
            Destroy(screenShotCamera.gameObject);
            QualitySettings.antiAliasing = antialiasing;
            base.Close();
        }

        protected override void OnClose()
        {
            // The stored capture, the background color and the mesh index (-1 when none) go to the
            // notebook view before base.OnClose.
            DecoNotebookPageManager.Instance.viewController.ShowFloorPaint(bg.color, m_ScreenTexture,
                m_CurrentDeskMeshIndex);

            base.OnClose();
        }

        /// <summary>
        /// Turns multitouch off again on destroy, since the sticker bar may have left it on.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            GamePageManager.gamePageInstance.ResetSoundRandCount("default");

            Input.multiTouchEnabled = false;
        }

        float lastDistance; // 上一次缩放中的两个手指的距离
        float preRadian; // 上一个角度

        bool isTwoFinger = false; // 双指操作；
    }
}
