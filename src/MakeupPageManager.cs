using UnityEngine;
using System.Collections;

namespace JALTARIO
{
    /// <summary>
    /// Day 3, the makeover. After the intro she walks in and the tool bar comes in. Hair done opens
    /// the lipstick; steps 1 to 4 done bring the photo; the photo starts the end story, after which
    /// she cries and the tissue bar comes in. Wiping the tears (or skipping the story) completes
    /// the level and raises the map to day 4.
    /// </summary>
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

        protected override void Init()
        {
            gameViewController.Init();
            uiController.Init();
            DialogManager.GetInstance().InitDialog("dialog/Dialog_Level_Makeup.xml");
        }

        /// <summary>
        /// Day 3 is not a paid day, so the intro starts at once; play starts when it closes.
        /// </summary>
        protected override void OnLoadingRemoved()
        {
            string[] introContent = { "Day 3\n\nA big day at the studio! Time for coffee, a little snack and a brand new look.", "JALTARIO/Level_Makeup/intro", "5" };
            IntroPopup intro = IntroPopup.CreateIntro(introContent);
            intro.StartIntro();
            intro.onCloseEvent.AddListener(() =>
            {
                StartMakeup();
            });
        }

        public void StartMakeup()
        {
            // Input stays blocked until the game view reports it has preloaded.
            BlockLayer.Show("BlockLayer2");
            AudioManager.Instance.PlayBgMusic(gameViewController.bgm, true);
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove();
                gameViewController.ShowMainRole();
                uiController.StartCoroutine(uiController.ShowUI());
            };
            gameViewController.StartPreLoad();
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
        /// Called once per finished step. The lipstick (tool 4) opens with the hair and stays as
        /// its own step left it; steps 1 to 4 bring the photo; all five start the end story. The
        /// level itself completes later, from the tears or the story's skip.
        /// </summary>
        public bool CheckLevelComplete(bool showChangeAnim = true)
        {
            if (showChangeAnim)
            {
                uiController.ShowProgressChangeAnim();
            }

            if (STEP_3 && !STEP_4)
            {
                uiController.SetToolEnable(4);
            }

            if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && !STEP_5)
            {
                // The photo takes the whole screen; PlayTakePhotoAnim brings the bar, the buttons
                // and the zoom back.
                uiController.HideFirstBar();
                uiController.HideBtns();
                gameViewController.ZoomIn(1.3f, new Vector3(0, -1.5f, 0), 0.5f);
                uiController.ShowTakePhotoBtn();
            }

            if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5)
            {
                uiController.HideFirstBar();
                uiController.HideBtns();
                gameViewController.StartEndStory();
                return true;
            }
            return false;
        }

        public IEnumerator ShowLevelComplete()
        {
            BlockLayer.Show("BlockLayer2");

            yield return new WaitForSeconds(1);

            // The map level is only raised to 4, never lowered.
            if (UnlockManager.instance.GetUnlockMapLevel() < 4)
            {
                sharedData["UnlockedMap"] = 4;
                UnlockManager.instance.SetMapLevel(4);
            }
            UnlockManager.instance.SaveLvCompleteCount();

            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/MagicWand", 1, 0, true);
            levelfinishParticle.Play();
            yield return new WaitForSeconds(2);
            BlockLayer.Remove();
            BasePopUp.Show<PresentPopupController>("PresentPopup");
        }

        /// <summary>
        /// The end story is over: she cries, and the tissue on the second bar wipes the tears.
        /// </summary>
        public void StartMakeup2()
        {
            uiController.HideSkipBtn();
            DialogManager.GetInstance().HideAll();
            gameViewController.ShowMainRole("cry");
            uiController.ShowFristBar2();
        }
    }
}
