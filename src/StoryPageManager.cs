/*
 * Plays the opening story and then hands over to the map page. Init fills each listed sprite
 * renderer and image from preloaded sprites. Once loading ends, it enters the story module and
 * runs Show4CartoonPage. That coroutine starts the story animation and music, shows a pulsing skip
 * button after 14 seconds and loads the map after 25. Skip stops that coroutine and loads the map
 * early, and both routes set the flag that keeps the map from showing interstitial ads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

namespace JALTARIO
{
    public class StoryPageManager : GamePageManager
    {
        [Space]
        public Transform gameView;

        public Text txtInfo;
        public RawImage txtTop;
        public Animator m_StoryAnimator;
        //image
        public SpriteRendererInfo[] m_SpriteRendererList;
        public ImageInfo[] m_ImageList;
        public Image m_Mask;
        public Image btnSkip;

        public SpriteRenderer m_Bg;
        public Text m_TextInfo;

        private int m_Step = 1;

        void Awake()
        {           
            m_TextInfo.gameObject.SetActive(false);
        }

        protected override void Init()
        {
            // The skip button stays invisible at zero scale until ShowSkip pops it in.
            btnSkip.transform.localScale = Vector3.zero;
            for (int i = 0; i < m_SpriteRendererList.Length; i++)
            {
                m_SpriteRendererList[i].m_SpriteRenderer.sprite = loadedSprite[m_SpriteRendererList[i].ImageName];
            }
            for (int i = 0; i < m_ImageList.Length; i++)
            {
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].ImageName];
                // SetNativeSize resizes each image to the pixel size of its new sprite.
                m_ImageList[i].m_Image.SetNativeSize();
            }
        }

        protected override void OnLoadingRemoved()
        {
            ModuleManager.Instance.EnterModule("comb1.0_story", false);
            StartCoroutine(Show4CartoonPage());
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }

        void ShowSkip()
        {
            btnSkip.gameObject.SetActive(true);
            // Killing earlier tweens first keeps a second call from stacking a pulse on top of the
            // pop-in.
            btnSkip.transform.DOKill();
            // The button ignores taps until the 0.5-second pop-in ends; after that it pulses
            // between scale 1 and 1.2 forever, 1.5 s each way.
            btnSkip.raycastTarget = false;
            btnSkip.transform.localScale = Vector3.zero;
            btnSkip.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack).OnComplete(() => {
                btnSkip.transform.DOScale(1.2f, 1.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                btnSkip.raycastTarget = true;
            });
        }

        void HideSkipAndText()
        {
            btnSkip.transform.DOKill();
            btnSkip.transform.localScale = Vector3.zero;
            btnSkip.gameObject.SetActive(false);
            txtTop.gameObject.SetActive(false);
        }

        IEnumerator Show4CartoonPage()
        {
            m_StoryAnimator.Play("Story");
            //BGM Audio name 
            AudioManager.Instance.PlayMusic(S_ProjectCode + "/Story/story", 1f, false, false, true);
            // 14 s plus 11 s: the map loads 25 s after the story starts unless Skip runs first.
            yield return new WaitForSeconds(14f);
            ShowSkip();
            yield return new WaitForSeconds(11f);
            MapPageManager.s_DonotShowInterstitialAds = true;
            Loading.Create(UnlockManager.LEVEL_NAME_MAPPAGE, false, 0f);
        }

        public void OnClickSkip()
        {
            // Turning off raycasts stops repeat taps from queueing more Skip calls during the
            // 0.6-second delay.
            btnSkip.raycastTarget = false;
            // Invoke finds the method by name, so renaming Skip breaks this call.
            Invoke("Skip", 0.6f);
        }

        void Skip()
        {
            // Stops Show4CartoonPage so its own timed Loading.Create does not also fire.
            StopAllCoroutines();
            AudioManager.Instance.StopMusicByPath(S_ProjectCode + "/Story/story");
            MapPageManager.s_DonotShowInterstitialAds = true;
            Loading.Create(UnlockManager.LEVEL_NAME_MAPPAGE, false, 0f);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        void OnDisable()
        {

        }

        /// <summary>
        /// Loads a texture through ResManager into image and destroys the image's previous texture
        /// first. The callback gets the texture, or null when the image or texture is missing. The
        /// coroutine waits only until the end of the frame, not for the load.
        /// </summary>
        protected IEnumerator LoadSpriteAndReplace(string url, RawImage image, Action<Texture2D> callBack = null)
        {

            ResManager.Instance.LoadTexture2DFromStreamingAsset(url, (t) =>
             {
                 if (image && t)
                 {
                     if (image.texture)
                     {
                         DestroyImmediate(image.texture, false);
                     }
                     t.wrapMode = TextureWrapMode.Clamp;
                     image.texture = t;
                     t.name = url;
                     if (callBack != null)
                     {
                         callBack(t);
                     }
                 }
                 else if (callBack != null)
                 {
                     callBack(null);
                 }
             }, true, true, null, true);
            yield return new WaitForEndOfFrame();
        }

        public void ShowTextInfo(string text)
        {
            m_TextInfo.gameObject.SetActive(true);
            m_TextInfo.text = text;
        }

        public void HideTextInfo()
        {
            m_TextInfo.text = string.Empty;
            m_TextInfo.gameObject.SetActive(false);
        }

        /// <summary>
        /// Timed variant: shows the text for duration seconds, then clears and hides it as
        /// HideTextInfo does.
        /// </summary>
        public IEnumerator ShowTextInfo(string text, float duration)
        {
            m_TextInfo.gameObject.SetActive(true);
            m_TextInfo.text = text;
            yield return new WaitForSeconds(duration);
            m_TextInfo.text = string.Empty;
            m_TextInfo.gameObject.SetActive(false);
        }
    }
}
