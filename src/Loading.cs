using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using DG.Tweening;

namespace JALTARIO
{
    /// <summary>
    /// Every scene change: after the delay a loading screen covers the game (with an
    /// interstitial on the way when asked for and ads were not bought away), the scene loads, and
    /// the screen stays until the new page has loaded its pictures and calls Remove.
    /// </summary>
    public class Loading : MonoBehaviour
    {
        static Loading s_Instance;

        public Image m_Mask;

        /// <summary>
        /// A second call while a load is under way is ignored.
        /// </summary>
        public static void Create(string sceneName, bool showAd, float delay = 0f)
        {
            if (s_Instance)
            {
                return;
            }
            s_Instance = Instantiate(Resources.Load<Loading>("Loading"));
            DontDestroyOnLoad(s_Instance.gameObject);
            s_Instance.StartCoroutine(s_Instance.Load(sceneName, showAd, delay));
        }

        IEnumerator Load(string sceneName, bool showAd, float delay)
        {
            m_Mask.gameObject.SetActive(false);
            yield return new WaitForSeconds(delay);
            m_Mask.gameObject.SetActive(true);
            m_Mask.color = new Color(1, 1, 1, 0);
            yield return m_Mask.DOFade(1, 0.3f).WaitForCompletion();
            if (showAd && !PluginManager.Instance.IsAdRemovedByIAP && PluginManager.Instance.adsPlugin.ShowAd(AdType.Interstitial))
            {
                while (PluginManager.Instance.CheckScreenAdIsShowed())
                {
                    yield return null;
                }
            }
            SceneManager.LoadScene(sceneName);
        }

        /// <summary>
        /// The new page is ready: the screen fades away, then onRemoved runs. Without a loading
        /// screen onRemoved runs at once.
        /// </summary>
        public static void Remove(Action onRemoved)
        {
            if (!s_Instance)
            {
                onRemoved();
                return;
            }
            s_Instance.StartCoroutine(s_Instance.Hide(onRemoved));
        }

        IEnumerator Hide(Action onRemoved)
        {
            yield return m_Mask.DOFade(0, 0.3f).WaitForCompletion();
            Destroy(gameObject);
            s_Instance = null;
            onRemoved();
        }
    }
}
