using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace JALTARIO
{
    /// <summary>
    /// Base of the view and story controllers: its own preload into the page's tables, and
    /// sprite replacement by asset path. Subclasses declare Awake, OnDisable and OnDestroy.
    /// </summary>
    public class BaseView : MonoBehaviour
    {
        /// <summary>
        /// Raised when the preload ends, also when there was nothing to load.
        /// </summary>
        public event Action OnPreloaded;

        [Space]
        public string[] m_PreloadImageList = new string[0];
        public string[] m_PreloadTextureList = new string[0];

        protected static Dictionary<string, Sprite> loadedSprite { get { return BasePageManager.loadedSprite; } }
        protected static Dictionary<string, Texture2D> loadedTexture2D { get { return BasePageManager.loadedTexture2D; } }

        public void StartPreLoad()
        {
            StartCoroutine(PreLoad());
        }

        IEnumerator PreLoad()
        {
            if (m_PreloadImageList.Length > 0 || m_PreloadTextureList.Length > 0)
            {
                BasePageManager.LoadImages(m_PreloadImageList, m_PreloadTextureList, BasePageManager.loadedSprite, BasePageManager.loadedTexture2D);
                yield return null;
            }
            PreLoadComplete();
        }

        protected virtual void PreLoadComplete()
        {
            if (OnPreloaded != null)
            {
                OnPreloaded();
            }
        }

        /// <summary>
        /// Loads the picture at path into target, then hands the sprite to onLoaded. With
        /// isAsync the load takes a frame.
        /// </summary>
        public IEnumerator LoadSpriteAndReplace(string path, SpriteRenderer target, Action<Sprite> onLoaded = null, bool isAsync = false)
        {
            if (isAsync)
            {
                yield return null;
            }
            Sprite sprite = ResManager.Instance.LoadSprite(path);
            if (target)
            {
                target.sprite = sprite;
            }
            if (onLoaded != null)
            {
                onLoaded(sprite);
            }
        }
    }
}
