/*
 * Slides the map page's buttons into place and keeps the sound toggle in step with the stored
 * audio preference, where a checked toggle means muted.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
namespace JALTARIO
{
    public class MapUIController : MonoBehaviour
    {
        public Toggle btnSound;
        public RectTransform btnHome;
        public RectTransform btnMoregame;
        public RectTransform btnStore;

        public void Init()
        {
            
        }

        /// <summary>
        /// The entrance is staggered after a 0.1 s wait: home at 0 s, more-games at 0.1 s, sound at
        /// 0.2 s and store at 0.4 s, each with a matching swing sound.
        /// </summary>
        public IEnumerator ShowUI()
        {            
            yield return new WaitForSeconds(0.1f);
            btnHome.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0f, true);
            btnMoregame.DOAnchorPosY(-170f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
            (btnSound.transform as RectTransform).DOAnchorPosY(-50, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.2f, true);
            btnStore.DOAnchorPosX(70f, 0.3f).SetEase(Ease.OutBack).SetDelay(0.4f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0.4f, true);
            int audio = PlayerPrefs.GetInt("audio", 1);
            // The default 1 means sound on and leaves the toggle unchecked; the listener is added
            // afterwards, so this assignment does not call OnAudioChange.
            btnSound.isOn = audio == 0;
            btnSound.onValueChanged.AddListener(OnAudioChange);
        }

        private void OnAudioChange(bool mute)
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/button_common", 1f, 0f, true);
            btnSound.isOn = mute;
            // A stored 0 means muted, and AudioListener.volume applies it globally at once; Save
            // writes the preference out immediately.
            PlayerPrefs.SetInt("audio", mute ? 0 : 1);
            AudioListener.volume = (mute ? 0 : 1);
            PlayerPrefs.Save();
        }
        
    }
}
