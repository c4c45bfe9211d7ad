using UnityEngine;
using System.Collections;

namespace JALTARIO
{
    public class DecoNotebookPageManager : GamePageManager
    {
        public static DecoNotebookPageManager Instance;

        [Space]
        public DecoNotebookUIController uiController;
        public DecoNotebookViewController viewController;
        public DecoNotebookStoryController storyController;

        void Awake()
        {
            Instance = this;
        }

        public bool CheckLevelComplete(bool showChangeAnim = true)
        {
            return false;
        }
    }
}
