using UnityEngine;
using System.Collections;

namespace JALTARIO
{
    /// <summary>
    /// Day 7, the dining room. After the intro the opening story plays on the story view (the skip
    /// button ends it early), then the room slides in with its tool bar. The five steps together
    /// start the food-serving ending, which ends in the reward. As the last day, its first finish
    /// leaves the closing talk pending for the map.
    /// </summary>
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

        protected override void Init()
        {
            uiController.Init();
            viewController.Init();
            DialogManager.GetInstance().InitDialog("dialog/Dialog_Level_DiningRoom.xml");
        }

        /// <summary>
        /// Day 7 is not a paid day, so the intro starts at once; the opening story follows it.
        /// </summary>
        protected override void OnLoadingRemoved()
        {
            string[] introText = { "Day 7\n\nMy friends are coming for dinner tonight! The last day of my week must be perfect.", "JALTARIO/Level_DiningRoom/intro", "5" };
            IntroPopup intro = IntroPopup.CreateIntro(introText);
            intro.StartIntro();
            intro.onCloseEvent.AddListener(() =>
            {
                // Run on the story, so hiding the story (the skip does) ends it.
                storyController.gameObject.SetActive(true);
                storyController.StartCoroutine(StartStartStory());
            });
        }

        protected override void OnUnlockContents()
        {
            uiController.UnlockToolsAndDecoras();
        }

        protected override void OnUnlockLevels()
        {
            uiController.UnlockLevels();
        }

        /// <summary>
        /// The opening story: two lines of talk with the skip button shown, then the game.
        /// </summary>
        IEnumerator StartStartStory()
        {
            uiController.ShowSkip(0);
            DialogManager.GetInstance().SetActive(true);
            DialogManager.GetInstance().ShowDialog(5);
            yield return new WaitForSeconds(3f);
            DialogManager.GetInstance().ShowDialog(6);
            yield return new WaitForSeconds(3f);
            DialogManager.GetInstance().HideAll();
            DialogManager.GetInstance().SetActive(false);
            uiController.HideSkip();
            viewController.StartGame(false);
        }

        /// <summary>
        /// Called once for each newly set step. When all five are set the ending starts: the food
        /// is served, the girls talk and the level completes.
        /// </summary>
        public bool CheckLevelComplete(bool showChangeAnim = true)
        {
            if (showChangeAnim)
            {
                uiController.ShowProgressChangeAnim();
            }

            if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5)
            {
                // The ending's talk shows only while the dialog is on.
                DialogManager.GetInstance().SetActive(true);
                viewController.StartEndAnimation();
                return true;
            }
            return false;
        }

        public IEnumerator ShowLevelComplete()
        {
            BlockLayer.Show("BlockLayer2");
            yield return new WaitForSeconds(1);
            // The last day: 1 tells the map to play its closing talk, which sets 2 once played.
            if (PlayerPrefs.GetInt("FristCompleteAnimPlay", 0) == 0)
            {
                PlayerPrefs.SetInt("FristCompleteAnimPlay", 1);
            }
            UnlockManager.instance.SaveLvCompleteCount();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/MagicWand", 1, 0, true);
            levelfinishParticle.Play();
            yield return new WaitForSeconds(2);
            // The ending's talk, turned on when the ending started, ends with the level.
            DialogManager.GetInstance().HideAll();
            DialogManager.GetInstance().SetActive(false);
            BlockLayer.Remove();
            BasePopUp.Show<PresentPopupController>("PresentPopup");
        }
    }
}
