using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace JALTARIO
{
    /// <summary>
    /// Base of the popups. Show puts the prefab under the scene's UI; Start loads the popup's
    /// pictures, calls OnStart, scales the container in and calls OnShow. Close calls OnClose,
    /// scales the container out, then raises onCloseEvent once and destroys the popup, so a
    /// listener added right after Close still runs. Subclasses declare their own Awake and Update.
    /// </summary>
    public class BasePopUp : MonoBehaviour
    {
        public Transform container;
        public UnityEvent onCloseEvent = new UnityEvent();

        [Space]
        // This popup's own pictures, loaded into its own tables before OnStart.
        public string[] m_PreloadImageList = new string[0];
        public string[] m_PreloadTextureList = new string[0];

        public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
        public Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();

        // The button that opened the popup, and the extra value given to Show.
        protected Transform m_FromButton;
        protected object m_Param;
        bool m_Closing;

        /// <summary>
        /// Opens the popup prefab under the scene's UI. The prefab's own popup opens even when T
        /// is another popup type; the result is then null.
        /// </summary>
        public static T Show<T>(string prefabName, Transform fromButton = null, object param = null) where T : BasePopUp
        {
            BasePopUp popup = Instantiate(Resources.Load<BasePopUp>(prefabName));
            GameObject canvas = GameObject.FindGameObjectWithTag("Canvas");
            if (canvas != null)
            {
                popup.transform.SetParent(canvas.transform);
                popup.transform.localScale = Vector3.one;
                popup.transform.localPosition = Vector3.zero;
            }
            popup.m_FromButton = fromButton;
            popup.m_Param = param;
            return popup as T;
        }

        Transform AnimTarget
        {
            get { return container != null ? container : transform; }
        }

        protected virtual IEnumerator Start()
        {
            PluginManager.Instance.OnPurchaseHandler += OnPurchase;
            BasePageManager.LoadImages(m_PreloadImageList, m_PreloadTextureList, loadedSprite, loadedTexture2D);
            OnStart();
            AnimTarget.localScale = Vector3.zero;
            yield return AnimTarget.DOScale(1f, 0.3f).SetEase(Ease.OutBack).WaitForCompletion();
            // A KillAll during the show leaves the scale where it was.
            AnimTarget.localScale = Vector3.one;
            OnShow();
        }

        /// <summary>
        /// The pictures are loaded; the popup is not shown yet.
        /// </summary>
        protected virtual void OnStart()
        {
        }

        protected virtual void OnShow()
        {
        }

        public virtual void Close()
        {
            if (m_Closing)
            {
                return;
            }
            m_Closing = true;
            OnClose();
            StartCoroutine(Closing());
        }

        IEnumerator Closing()
        {
            yield return AnimTarget.DOScale(0f, 0.25f).SetEase(Ease.InBack).WaitForCompletion();
            onCloseEvent.Invoke();
            Destroy(gameObject);
        }

        protected virtual void OnClose()
        {
        }

        protected virtual void OnDestroy()
        {
            if (PluginManager.HasInstance)
            {
                PluginManager.Instance.OnPurchaseHandler -= OnPurchase;
            }
        }

        void OnPurchase(IapPopUp.IapShopType type)
        {
            OnUnlockContents();
        }

        /// <summary>
        /// A purchase has unlocked the paid contents.
        /// </summary>
        protected virtual void OnUnlockContents()
        {
        }

        protected void UnlockToolIcons(Transform icons)
        {
            if (icons)
            {
                // Inactive icons are included, so hidden bars are unlocked too.
                ToolIconButton[] buttons = icons.GetComponentsInChildren<ToolIconButton>(true);
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].Unlock(false);
                }
            }
        }

        protected IEnumerator LoadSpriteAndReplace(string path, Image target, Action<Sprite> onLoaded = null)
        {
            Sprite sprite = ResManager.Instance.LoadSprite(path);
            if (target)
            {
                target.sprite = sprite;
            }
            if (onLoaded != null)
            {
                onLoaded(sprite);
            }
            yield break;
        }

        protected IEnumerator LoadSpriteAndReplace(string path, SpriteRenderer target, Action<Sprite> onLoaded = null)
        {
            Sprite sprite = ResManager.Instance.LoadSprite(path);
            if (target)
            {
                target.sprite = sprite;
            }
            if (onLoaded != null)
            {
                onLoaded(sprite);
            }
            yield break;
        }
    }
}
