/*
 * Drives the MatchCloth level's UI. It hides and flashes a white mask, shrinks the top buttons
 * away, unlocks every ToolIconButton under the canvas, and opens the MatchClothPopup prefab by
 * name. The fields are filled in when the scene is built.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

namespace JALTARIO
{
    /// <summary>
    /// The buttons and the white flash of the MatchCloth level.
    /// </summary>
    public class MatchClothUIController : MonoBehaviour
    {
        public RectTransform btnHome;
        public RectTransform btnMoregame;
        public RectTransform btnStore;
        public Image m_WhiteMask;

        public void Init()
        {
            m_WhiteMask.gameObject.SetActive(false);
        }

        public void UnlockToolsAndDecoras()
        {
            // Inactive icons are included, so hidden bars are unlocked too.
            foreach (ToolIconButton button in GetComponentsInChildren<ToolIconButton>(true))
            {
                // Passes false to every icon's Unlock.
                button.Unlock(false);
            }
        }

        /// <summary>
        /// Meant to run as a coroutine. It waits as long as each tween lasts rather than waiting on
        /// the tween itself. With the defaults the flash takes 0.8 + 0.8 = 1.6 seconds and ends
        /// with the mask hidden.
        /// </summary>
        public IEnumerator FlashWhiteScreen(float fadeInTime = 0.8f, float fadeOutTime = 0.8f)
        {
            m_WhiteMask.gameObject.SetActive(true);
            // A zero fade-in makes the mask fully white at once.
            if (fadeInTime == 0f)
            {
                m_WhiteMask.color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                m_WhiteMask.DOFade(1f, fadeInTime);
                yield return new WaitForSeconds(fadeInTime);
            }
            // With a zero fade-in, the fade-out starts from full white in the same frame.
            m_WhiteMask.DOFade(0f, fadeOutTime);
            yield return new WaitForSeconds(fadeOutTime);
            m_WhiteMask.gameObject.SetActive(false);
        }

        public void HideBtns()
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0f, true);
            // All three buttons shrink at once, each over 0.2 seconds.
            btnStore.DOScale(Vector3.zero, 0.2f);
            btnMoregame.DOScale(Vector3.zero, 0.2f);
            btnHome.DOScale(Vector3.zero, 0.2f);
        }

        public void ShowMatchClothPopup()
        {
            // The name matches the prefab that MatchClothScene registers.
            BasePopUp.Show<MatchClothPopup>("MatchClothPopup", null, null);
        }
    }
}
