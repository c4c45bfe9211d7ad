/*
 * Keeps one persistent manager that applies frame rate and multi-touch settings and, when the app
 * returns to the foreground, raises onAppResume and may show an interstitial ad. Instance creates
 * the object on demand, and Awake keeps the first copy across scene loads while destroying later
 * ones. Start subscribes to the plugin's ad-removal event so that the block layer shown before an
 * interstitial is taken down when that ad goes away.
 */
using UnityEngine;
using UnityEngine.Events;
using JALTARIO;
using UnityEngine.SceneManagement;

namespace ADFix
{ 
    public class GlobalManager : MonoBehaviour {
        
        private static GlobalManager m_instance;
        public int frameRate = 60;
        public bool multiTouchEnabled;

        public UnityEvent onAppResume;
        bool m_IsFocus;
        /// <summary>
        /// When no instance exists, AddComponent runs Awake at once, and Awake stores the new
        /// component in m_instance, so the component returned here is the registered one.
        /// </summary>
        public static GlobalManager Instance {
            get {
                if (m_instance == null) {
                    GameObject o = new GameObject("[GlobalManager]");
                    return o.AddComponent<GlobalManager>();
                }
                return m_instance;
            }
        }

        void Awake() {
            // A second manager, such as one placed in a later scene, destroys itself here, and the
            // first one's settings stay in force.
            if (m_instance)
            {
                Destroy(gameObject);
                return;
            }
            gameObject.name = "[GlobalManager]";

                m_instance = this;
                m_IsFocus = false;
                DontDestroyOnLoad(gameObject);
                Application.targetFrameRate = frameRate;
                Input.multiTouchEnabled = multiTouchEnabled;


        }

        void Start()
        {
            PluginManager.Instance.OnAdsWillRemoveHandler += OnAdsRemoveHandler;
        }

        void OnApplicationWillEnterForeground() {
            if(onAppResume != null){
                onAppResume.Invoke();
            }

            if (!PluginManager.Instance.IsAdRemovedByIAP) {
                // The scene test means buildIndex is at least showBannerSceneIdx; with an index of
                // 2, scenes 0 and 1 never get the resume interstitial.
                if (SceneManager.GetActiveScene().buildIndex > PluginManager.Instance.showBannerSceneIdx - 1 && !PluginManager.Instance.isIap && !PluginManager.Instance.CheckScreenAdIsShowed()) {

                    Debug.Log("ADFix OnApplicationWillEnterForeground: will show interstitial.");
                    BlockLayer.Show("BlockLayer2");
                    RemoveNativeBlack();
                    // If the plugin reports that the ad was not shown, the block layer is removed
                    // here, since OnAdsRemoveHandler is otherwise what removes it.
                    if (!PluginManager.Instance.adsPlugin.ShowAd(AdType.Interstitial)) {
                        BlockLayer.Remove();
                    }
                }
                else {
                    RemoveNativeBlack();
                }
            }
            else {
                RemoveNativeBlack();
            }
        }

        void OnAdsRemoveHandler(AdType type) {
            if (type == AdType.Interstitial || type == AdType.RewardedVideo) {
                Debug.Log("ADFix OnAdsRemoveHandler.");
                BlockLayer.Remove();
                RemoveNativeBlack();
            }
        }

        public void SendEnterGame() {

            if (Application.platform == RuntimePlatform.Android) {
                using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                    using (AndroidJavaObject jo = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
                        jo.Call("sendEnterGame");
                    }
                }

            }
        }

        public void RemoveNativeBlack() {
        }
    }
}
