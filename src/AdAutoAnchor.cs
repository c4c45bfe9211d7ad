/*
 * Shrinks the attached RectTransform's height by the banner ad's height while a banner is shown,
 * and restores it when the banner is removed. The static flag holds banner state shared by every
 * anchor, so an anchor created later reapplies the current state in Start.
 */
using UnityEngine;

namespace JALTARIO
{
    public class AdAutoAnchor : MonoBehaviour
    {
        /// <summary>
        /// Shared by all anchors; each handler acts only when the flag changes state, so repeated
        /// show or remove events for the banner are ignored.
        /// </summary>
        public static bool s_BannerIsShow = false;

        void Start()
        {
            PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;
            PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemoveHandler;

            // The flag is flipped first, or the handlers would see nothing to change.
            if (s_BannerIsShow)
            {
                s_BannerIsShow = false;
                OnAdsShowHandler(AdType.Banner);
            }
            else
            {
                s_BannerIsShow = true;
                OnAdsRemoveHandler(AdType.Banner);
            }
        }

        void OnDestroy()
        {
            if (PluginManager.HasInstance)
            {
                PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
                PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemoveHandler;
            }
        }

        void OnAdsShowHandler(AdType adType)
        {
            if (adType == AdType.Banner && s_BannerIsShow == false)
            {
                s_BannerIsShow = true;
                Vector2 bannerSize = PluginManager.Instance.adsPlugin.GetBannerSize();
                // Banner pixels are scaled to a 768-wide layout: on a 1536-pixel-wide screen the
                // scale is 2, so a 100-pixel banner gives a sizeDelta of (0, -50).
                float screenScale = UnityEngine.Screen.width / 768.0f;
                transform.GetComponent<RectTransform>().sizeDelta = new Vector2(0, -(bannerSize.y / screenScale));
                Debug.LogError("Banner size is :" + bannerSize.x + "X" + bannerSize.y);
            }
        }

        void OnAdsRemoveHandler(AdType adType)
        {
            if (adType == AdType.Banner && s_BannerIsShow == true)
            {
                s_BannerIsShow = false;
                transform.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
            }
        }

        void OnAdsShowHandlerTest(AdType adType)
        {
            if (adType == AdType.Banner)
            {
                transform.GetComponent<RectTransform>().sizeDelta = new Vector2(0, -50);
            }
        }

    }
}
