/*
 * Runs a notebook decorating popup: finger painting on a masked render texture, tinting one
 * decoration, swapping a figure sprite and placing draggable sticker copies. ShowSecondBar swaps
 * which tool bar sits in secondContent, and Update paints only while the pen bar is the one shown.
 * On Close, a dedicated camera renders the notebook, and the area between two marker children of
 * m_Rect is read into a texture. OnClose then passes that texture to the dining-room view
 * controller.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JALTARIO
{
    public class NoteBookPopup : BasePopUp
    {
        [Space]
        public ImageInfo[] m_ImageList;
        public SpriteRendererInfo[] m_SpriteRendererList;
		public Transform m_DecoContainer;
        /// <summary>
        /// Its child 0 and child 1 mark the top-left and bottom-right corners of the area captured
        /// on Close.
        /// </summary>
        public Transform m_Rect;
		public Camera m_ScreenShotCamera;
		public RectTransform secondContent;
        public RectTransform m_PenIcons;
        public RectTransform m_DecorateIcons1;
        public RectTransform m_DecorateIcons2;
        public RectTransform m_DecorateIcons3;
        public RenderTexturePainter m_Paint;
        public SpriteRenderer m_LightMask;
        public SpriteRenderer m_Decorate1;
        public SpriteRenderer m_Decorate2;
        public SpriteRenderer m_Decorate3;
		public Material diamodSpriteMat;
		public RectTransform handTip;

        /// <summary>
        /// Toggle group of the bar ShowSecondBar showed last; Clear turns all of its toggles off.
        /// </summary>
        private ToggleGroup m_CurrentToolToggleGroup;
        /// <summary>
        /// Z for the next sticker. It drops by 0.00001 with each sticker so that no two stickers
        /// share a depth; Clear does not reset it.
        /// </summary>
        private float m_DiamodZOffset;
        /// <summary>
        /// Filled in Close and read in OnClose.
        /// </summary>
        private Texture2D m_ScreenTexture;
        
        /// <summary>
        /// All four tool bars start hidden; ShowSecondBar activates one at a time.
        /// </summary>
        void Awake()
        {
            m_PenIcons.gameObject.SetActive(false);
            m_DecorateIcons1.gameObject.SetActive(false);
            m_DecorateIcons2.gameObject.SetActive(false);
            m_DecorateIcons3.gameObject.SetActive(false);
        }

        protected override void OnUnlockContents()
        {
            UnlockToolIcons(m_PenIcons);
            UnlockToolIcons(m_DecorateIcons1);
            UnlockToolIcons(m_DecorateIcons2);
            UnlockToolIcons(m_DecorateIcons3);
        }

        protected override IEnumerator Start()
        {
            return base.Start();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The mask texture is set before Init, and _BlendSrc is set on canvasMat after Init.
            m_Paint.maskTexture = loadedTexture2D[GamePageManager.S_ProjectCode + "/Level_DiningRoom/NoteBookPopup/menu_mask.png"];
			m_Paint.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
			m_Paint.Init();
			m_Paint.canvasMat.SetFloat("_BlendSrc",1);
			GamePageManager.gamePageInstance.ResetSoundRandCount("default");
            for (var i = 0; i < m_ImageList.Length; i++)
            {
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].ImageName];
            }
            for (var i = 0; i < m_SpriteRendererList.Length; i++)
            {
                m_SpriteRendererList[i].m_SpriteRenderer.sprite = loadedSprite[m_SpriteRendererList[i].ImageName];
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            ShowSecondBar(m_PenIcons);
        }

        /// <summary>
        /// Parks the current bar and puts the new one in secondContent. The new bar starts 30% of
        /// its width to the right and eases to x = 0 after a 0.1 s delay. secondContent takes the
        /// bar's width. Every 2D collider under m_DecoContainer is enabled again, inactive ones
        /// included.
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
            bar.DOAnchorPosX(0, 1f).SetDelay(0.1f).SetEase(Ease.OutBack);
            m_CurrentToolToggleGroup = bar.GetComponent<ToggleGroup>();
            Collider2D[] colliders = m_DecoContainer.GetComponentsInChildren<Collider2D>(true);
            foreach (var item in colliders)
            {
                item.enabled = true;
            }
            // The hand tip is destroyed on the first bar change, so later calls find it null in
            // Unity's check and skip this.
            if (handTip)
            {
                Destroy(handTip.gameObject);
            }
        }

        /// <summary>
        /// Moves only child 0 back under the popup, off-screen at (2000,2000), and deactivates it;
        /// secondContent is expected to hold one bar at most.
        /// </summary>
        void ClearSecondBarContent()
        {
            if (secondContent.childCount > 0)
            {
                RectTransform bar = secondContent.GetChild(0) as RectTransform;
                bar.SetParent(transform);
                bar.anchoredPosition = new Vector2(2000, 2000);
                bar.gameObject.SetActive(false);
            }
        }

        void Update()
        {
			// Painting runs only while no IapPopUp instance exists and the pen bar is the one in
			// secondContent.
			if(IapPopUp.Instance == null&&secondContent.childCount > 0&&secondContent.GetChild(0)==m_PenIcons)
			{
				if(Input.GetMouseButton(0)) //鼠标左键按下时
				{
					m_Paint.Drawing(Input.mousePosition,null);
				}
				else if(Input.GetMouseButtonUp(0))
				{
					m_Paint.EndDraw();
				}	
			}
        }

        public void ChangePenColor(GameObject item)
        {
            // The index comes from the text after the first underscore of the item name: "Pen_0"
            // selects the colourful line, and "Pen_3" selects a plain line using the colour of the
            // "Color" child. A name without an underscore or a number throws.
            int index = System.Convert.ToInt32(item.name.Split('_')[1]);
            if (index == 0)
            {
                m_Paint.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
            }
            else
            {
                m_Paint.paintType = RenderTexturePainter.PaintType.DrawLine;
                m_Paint.penColor = item.transform.Find("Color").GetComponent<Image>().color;
            }
            GamePageManager.gamePageInstance.SetSounds(new string[]
			{
				"Common/cool",
				"Common/great",
				"Common/lovely",
				"Common/nice",
				"Common/perfect"
			});
			GamePageManager.gamePageInstance.PlayRandomSound("default");
		}

        /// <summary>
        /// Tints m_Decorate1 with the colour of the item's "Color" child image; Clear resets it to
        /// white.
        /// </summary>
        public void ChangeDecorate1(Transform item)
        {
            m_Decorate1.color = item.transform.Find("Color").GetComponent<Image>().color;
			GamePageManager.gamePageInstance.SetSounds(new string[]
			{
				"Common/cool",
				"Common/great",
				"Common/lovely",
				"Common/nice",
				"Common/perfect"
			});
			GamePageManager.gamePageInstance.PlayRandomSound("default");
		}

        public void ChangeDecorate3(int index)
        {
            // For example, index 2 loads ".../NoteBookPopup/figure_2.png" into m_Decorate3.
            string assetName = GamePageManager.S_ProjectCode + "/Level_DiningRoom/NoteBookPopup/figure_" + index + ".png";
            StartCoroutine(LoadSpriteAndReplace(assetName, m_Decorate3, null));
            GamePageManager.gamePageInstance.SetSounds(new string[]
            {
				"Common/cool",
				"Common/great",
				"Common/lovely",
				"Common/nice",
				"Common/perfect"
            });
            GamePageManager.gamePageInstance.PlayRandomSound("default");
        }

        /// <summary>
        /// Adds a sticker to Deco2 using the sprite of the button's "Icon" child. Once Deco2 holds
        /// 20 stickers, only an error sound plays.
        /// </summary>
        public void AddDeco2(GameObject go)
        {
            Transform parent = m_DecoContainer.Find("Deco2");
            if (parent.childCount < 20)
            {
                GamePageManager.gamePageInstance.SetSounds(new string[]
                {
                    "Common/cool",
                    "Common/great",
                    "Common/lovely",
                    "Common/nice",
                    "Common/perfect"
                });
                GamePageManager.gamePageInstance.PlayRandomSound("default");

                Image ima = go.transform.Find("Icon").GetComponent<Image>();
                GameObject new_go = new GameObject(ima.sprite.name);
                new_go.transform.parent = parent;
                // Each sticker starts at local (0,0.6). The z offsets run 0, -0.00001, -0.00002
                // and so on, one step per sticker.
                new_go.transform.localPosition = new Vector3(0, 0.6f, m_DiamodZOffset);
                m_DiamodZOffset -= 0.00001f;
                new_go.transform.localScale = Vector3.one;
                SpriteRenderer sp = new_go.AddComponent<SpriteRenderer>();
				sp.material =diamodSpriteMat;
				sp.sprite = ima.sprite;
                // DragLayer for the sticker itself; the drop tests below check only colliders on
                // DropLayer.
                sp.transform.gameObject.layer = LayerMask.NameToLayer("DragLayer");
                sp.sortingLayerName = "UI";
                sp.sortingOrder = 6;
                BoxCollider2D coll = new_go.AddComponent<BoxCollider2D>();
                coll.isTrigger = true;
                SpriteDrag drager = new_go.AddComponent<SpriteDrag>();
                drager.dragCheckUGUI = false;
                drager.dragOffsetZ = -1;
                drager.isDragOriginPoint = true;
                drager.dragOffset = new Vector2(-0.25f, 0.25f);
                // On release, the sticker is removed unless its position overlaps a DropLayer
                // collider.
                drager.OnEndDragAction += (obj) =>
                {
                    obj.transform.localScale = Vector3.one;
                    Collider2D[] drops = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("DropLayer"));
                    if (drops == null || drops.Length == 0)
                    {
                        Transform sticker = obj.transform;
                        Destroy(obj);
                        sticker.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
                        {
                            Destroy(sticker.gameObject);
                        });
                    }
                };
                drager.OnDragAction += (obj) =>
                {
                    Collider2D[] drops = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("DropLayer"));
                    if (drops == null || drops.Length == 0)
                    {
                        // Outside any drop area the sticker wobbles each frame:
                        // sin(frameCount)*0.1 keeps its x and y scale between 0.9 and 1.1. Inside
                        // a drop area the scale is reset to 1.
                        float scaleValue = Mathf.Sin(Time.frameCount) * 0.1f;
                        drager.transform.localScale = Vector3.one + new Vector3(scaleValue, scaleValue, 0);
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

        public override void Close()
        {
            // Anti-aliasing is turned off for the capture and put back after the screenshot camera
            // is destroyed.
            int aaLevel = QualitySettings.antiAliasing;
            QualitySettings.antiAliasing = 0;
            RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 0);
            Graphics.SetRenderTarget(rt);
            // Clears the screen-sized target to white with zero alpha, so parts the camera leaves
            // unpainted read back as transparent.
            GL.Clear(true, true, new Color(1.0f, 1.0f, 1.0f, 0f));
            RenderTexture.active = null;

            Vector3 topLeft = m_Rect.GetChild(0).position;
            Vector3 bottomRight = m_Rect.GetChild(1).position;
            Rect areaRect = new Rect();
            topLeft = Camera.main.WorldToScreenPoint(topLeft);
            bottomRight = Camera.main.WorldToScreenPoint(bottomRight);
            // Screen y grows upward, so the rect starts at the bottom-right corner's y. For
            // example, topLeft (100,600) and bottomRight (500,200) give x 100, y 200, width 400,
            // height 400.
            areaRect.x = topLeft.x;
            areaRect.y = bottomRight.y;
            areaRect.width = bottomRight.x - topLeft.x;
            areaRect.height = topLeft.y - bottomRight.y;

            m_ScreenShotCamera.gameObject.SetActive(true);
            m_ScreenShotCamera.targetTexture = rt;
            m_ScreenShotCamera.Render();
            RenderTexture.active = rt;
            m_ScreenTexture = new Texture2D((int)areaRect.width, (int)areaRect.height, TextureFormat.ARGB32, false);
            // Copies that rect from the active render texture to the texture origin; the texture
            // is sized to the rect, so it holds only the notebook area.
            m_ScreenTexture.ReadPixels(areaRect, 0, 0, false);
            m_ScreenTexture.Apply();
            RenderTexture.active = null;

            rt.Release();
            Destroy(rt);
            // The screenshot camera is destroyed after this one capture.
            Destroy(m_ScreenShotCamera.gameObject);
            QualitySettings.antiAliasing = aaLevel;

            base.Close();
        }

        protected override void OnClose()
        {
            base.OnClose();
            GamePageManager.gamePageInstance.ResetSoundRandCount("default");
            // Hands the captured texture to the dining-room view controller when the popup closes.
            DiningRoomPageManager.Instance.viewController.ShowMenuCardPaint(m_ScreenTexture);
        }

		public void Clear()
		{
            m_Paint.ClearCanvas();
            // Collects the stickers first and destroys them afterwards, so the loop indexes a
            // child list that stays the same.
            List<GameObject> list = new List<GameObject>();
            m_Decorate1.color = new Color(1, 1, 1, 1);
            Transform parent = m_DecoContainer.Find("Deco2");
            for (int i = 0; i < parent.childCount; i++)
            {
                list.Add(parent.GetChild(i).gameObject);
            }
            foreach (var item in list)
            {
                Destroy(item);
            }
            m_Decorate3.sprite = null;
            // The toggle group comes from ShowSecondBar, which OnShow calls, so it is set before
            // any Clear made after the popup is shown.
            m_CurrentToolToggleGroup.SetAllTogglesOff();
		}
    }
}
