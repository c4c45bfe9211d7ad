using UnityEngine;
using System.Collections;

namespace JALTARIO
{
    /// <summary>
    /// The buttons and bars of the Boxing level.
    /// </summary>
    public class BoxingUIController : MonoBehaviour
    {
        public static BoxingUIController Instance;

        void Awake()
        {
            Instance = this;
        }

        public void Init() { }
        public void UnlockToolsAndDecoras() { }
        public void UnlockLevels() { }
        public IEnumerator ShowUI() { yield break; }
        public void ShowProgressChangeAnim() { }
        public void SetToolEnable(int toolIndex) { }
        public void ShowLevelCompleteBtn() { }
        public void HideLevelCompleteBtn() { }
        public void ShowFirstBar() { }
        public void HideFirstBar() { }
        public void HideBtns() { }
        public void ShowSecondBar(int type) { }
        public void HideSecondBar() { }
        public void ShowPlate() { }
        public void HidePlate() { }
        public void ShowSkip() { }
        public void HideSkip() { }
        public IEnumerator FlashWhiteScreen(float fadeInTime = 0.8f, float fadeOutTime = 0.8f) { yield break; }
    }
}
