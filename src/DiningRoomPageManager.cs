using UnityEngine;
using System.Collections;

namespace JALTARIO
{
    public class DiningRoomPageManager : GamePageManager
    {
        public static DiningRoomPageManager Instance;

        [Space]
        public DiningRoomUIController uiController;
        public DiningRoomViewController viewController;
        public DiningRoomStoryController storyController;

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
    }
}
