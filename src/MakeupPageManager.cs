using UnityEngine;
using System.Collections;

namespace JALTARIO
{
    public class MakeupPageManager : GamePageManager
    {
        public static MakeupPageManager Instance;

        [Space]
        public MakeupUIController uiController;
        public MakeupGameViewController gameViewController;

        void Awake()
        {
            Instance = this;
        }

        public bool CheckLevelComplete(bool showChangeAnim = true)
        {
            return false;
        }

        public IEnumerator ShowLevelComplete()
        {
            yield break;
        }

        public void StartMakeup2()
        {
        }
    }
}
