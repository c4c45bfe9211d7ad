using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using Billing;

namespace JALTARIO
{
    /// <summary>
    /// The ads and purchases of the game. It passes on the ad plugin's events, shows the banner in
    /// the scenes from showBannerSceneIdx on while ads are not bought away, and tells pages and
    /// popups when a purchase unlocks contents. Made on first use and kept across scenes.
    /// </summary>
    public class PluginManager : MonoBehaviour
    {
        static PluginManager s_Instance;

        public event Action<AdType> OnAdsShowHandler;
        public event Action<AdType> OnAdsRemoveHandler;
        // An interstitial or rewarded video is closing.
        public event Action<AdType> OnAdsWillRemoveHandler;
        public event Action<IapPopUp.IapShopType> OnPurchaseHandler;

        // True while a purchase is being asked for.
        public bool isIap;
        // The first build index that shows ads: the story (0) shows none.
        public int showBannerSceneIdx = 1;
        public AdsPlugin adsPlugin;

        public static PluginManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    GameObject o = new GameObject("[PluginManager]");
                    DontDestroyOnLoad(o);
                    s_Instance = o.AddComponent<PluginManager>();
                }
                return s_Instance;
            }
        }

        public static bool HasInstance
        {
            get { return s_Instance != null; }
        }

        /// <summary>
        /// Buying the full game also takes the ads away.
        /// </summary>
        public bool IsAdRemovedByIAP
        {
            get { return IsPurchased(IapPopUp.IapShopType.Full_Level); }
        }

        void Awake()
        {
            adsPlugin = new AdsPlugin();
            adsPlugin.OnAdShow += (t) => { if (OnAdsShowHandler != null) OnAdsShowHandler(t); };
            adsPlugin.OnAdWillClose += (t) => { if (OnAdsWillRemoveHandler != null) OnAdsWillRemoveHandler(t); };
            adsPlugin.OnAdClose += (t) => { if (OnAdsRemoveHandler != null) OnAdsRemoveHandler(t); };
            Store.OnPurchased += OnStorePurchased;
        }

        void OnDestroy()
        {
            Store.OnPurchased -= OnStorePurchased;
        }

        void Update()
        {
            bool banner = SceneManager.GetActiveScene().buildIndex >= showBannerSceneIdx && !IsAdRemovedByIAP;
            if (banner && !adsPlugin.IsBannerShowing)
            {
                adsPlugin.ShowAd(AdType.Banner);
            }
            else if (!banner && adsPlugin.IsBannerShowing)
            {
                adsPlugin.HideBanner();
            }
        }

        public bool CheckScreenAdIsShowed()
        {
            return adsPlugin.IsScreenAdShowing;
        }

        public bool IsPurchased(IapPopUp.IapShopType type)
        {
            return Store.IsOwned(type.ToString());
        }

        public void Purchase(IapPopUp.IapShopType type, Action<bool> done)
        {
            isIap = true;
            Store.Buy(type.ToString(), (paid) =>
            {
                isIap = false;
                if (done != null)
                {
                    done(paid);
                }
            });
        }

        /// <summary>
        /// The full game opens every day on the map and the paid tools and decorations.
        /// </summary>
        void OnStorePurchased(string productId)
        {
            IapPopUp.IapShopType type;
            if (!Enum.TryParse(productId, out type))
            {
                return;
            }
            if (type == IapPopUp.IapShopType.Full_Level)
            {
                UnlockManager.instance.SetMapLevel(UnlockManager.LEVEL_NAME_LIST.Length);
            }
            if (OnPurchaseHandler != null)
            {
                OnPurchaseHandler(type);
            }
            Messenger.Broadcast("event_unlock_level");
        }
    }
}
