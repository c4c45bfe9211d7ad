using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Globalization;

namespace JALTARIO
{
    /// <summary>
    /// The diary page that opens a day: { text, voice, seconds }. It is made hidden and shows on
    /// StartIntro; it plays the voice and closes by itself after the seconds.
    /// </summary>
    public class IntroPopup : BasePopUp
    {
        [Space]
        public Text m_Text;

        string[] m_Content;

        public static IntroPopup CreateIntro(string[] content)
        {
            IntroPopup intro = Show<IntroPopup>("IntroPopup");
            intro.m_Content = content;
            intro.gameObject.SetActive(false);
            return intro;
        }

        public void StartIntro()
        {
            gameObject.SetActive(true);
        }

        protected override void OnStart()
        {
            base.OnStart();
            m_Text.text = m_Content[0];
        }

        protected override void OnShow()
        {
            base.OnShow();
            AudioManager.Instance.PlaySoundEffect(m_Content[1]);
            StartCoroutine(CloseLater(float.Parse(m_Content[2], CultureInfo.InvariantCulture)));
        }

        IEnumerator CloseLater(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Close();
        }
    }
}
