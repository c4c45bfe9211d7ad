using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static full-screen overlay that fades or snaps in and is destroyed on removal.
/// </summary>
public class IOSResumeBlockLayer : MonoBehaviour {
    static IOSResumeBlockLayer m_instance;

    [SerializeField]
    UnityEngine.UI.Image mask;
    [SerializeField]
    UnityEngine.UI.Image image;

    void Awake() {
        // Instantiate runs Awake before returning, so Show can use m_instance right after loading
        // the prefab.
        m_instance = this;
    }
    /// <summary>  
    /// 显示  
    /// </summary>  
    /// <param name="isFade">淡入</param>  
    public static void Show(bool isFade = false, System.Action callBack = null) {
        if (!m_instance)
            Instantiate(Resources.Load<IOSResumeBlockLayer>("JALTARIO/IOSResumeBlockLayer"));
        // A Remove still waiting out its delay would otherwise destroy the layer shown now.
        m_instance.StopAllCoroutines();

        if (isFade) {
            // Stops any running fade-out first, so it cannot finish after this fade-in and destroy
            // the layer.
            m_instance.image.DOKill();
            m_instance.image.color = new Color(1, 1, 1, 0);
            m_instance.image.DOFade(1, 0.5f);

            m_instance.mask.DOKill();
            m_instance.mask.color = new Color(1, 1, 1, 0);
            m_instance.mask.DOFade(1, 0.5f).OnComplete(() => {
                if (callBack != null) {
                    callBack();
                }
            });
        }
        else {
            // Without a fade only the mask is set, to opaque black, and the callback runs at once.
            // A running fade-out is stopped first, as its end would destroy the layer.
            m_instance.image.DOKill();
            m_instance.mask.DOKill();
            m_instance.mask.color = Color.black;
            if (callBack != null) {
                callBack();
            }
        }
    }

    /// <summary>  
    /// 移除  
    /// </summary>  
    /// <param name="delay">延时</param>  
    /// <param name="isFade">淡出消失</param>  
    public static void Remove(float delay = 0, bool isFade = false, System.Action callBack = null) {
        // Does nothing when no layer exists; the coroutine runs on the layer itself.
        if (m_instance) {
            m_instance.StartCoroutine(m_instance.Dispose(delay, isFade, callBack));
            Debug.Log("Remove IOSBlockLayer success");
        }
    }

    /// <summary>
    /// The callback runs before the layer is destroyed.
    /// </summary>
    IEnumerator Dispose(float delay, bool isFade, System.Action callBack) {
        yield return new WaitForSeconds(delay);

        if (isFade) {
            m_instance.image.DOKill();
            m_instance.image.DOFade(0, 0.5f);

            m_instance.mask.DOKill();
            m_instance.mask.DOFade(0, 0.5f)
            .OnComplete(() => {
                if (callBack != null) {
                    callBack();
                }
                Destroy(m_instance.gameObject);
                // Cleared at once because Destroy takes effect at frame end; a Show before then
                // creates a fresh layer.
                m_instance = null;
            });
        }
        else {
            if (callBack != null) {
                callBack();
            }
            Destroy(gameObject);
            m_instance = null;
        }
    }
}
