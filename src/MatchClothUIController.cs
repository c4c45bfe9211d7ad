using UnityEngine;
using System.Collections;

namespace JALTARIO
{
    /// <summary>
    /// The buttons and bars of the MatchCloth level.
    /// </summary>
    public class MatchClothUIController : MonoBehaviour
    {
        public void Init()
        {
        }

        public void UnlockToolsAndDecoras()
        {
        }

        public IEnumerator FlashWhiteScreen(float fadeInTime = 0.8f, float fadeOutTime = 0.8f)
        {
            yield break;
        }

        public void HideBtns()
        {
        }

        public void ShowMatchClothPopup()
        {
        }
    }
}
