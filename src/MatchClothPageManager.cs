/*
 * Page manager for the match-cloth level. It publishes itself as a static Instance in Awake. Init
 * initializes the UI, view and story controllers, loads the level dialog, and applies loaded
 * textures to custom materials, which OnDestroy resets. Once loading is removed it enters a
 * module, shows a scene lock, then an intro, and closing the intro starts the opening story.
 * CheckLevelComplete runs the completion sequence once all five step flags are set, and
 * StartEndStory swaps the view for the story.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace JALTARIO
{
    public class MatchClothPageManager : GamePageManager
    {
        /// <summary>
        /// Assigned in Awake, so it is available before Init and to the other controllers; the last
        /// awakened instance wins.
        /// </summary>
        public static MatchClothPageManager Instance;

        [Space]
        public MatchClothUIController uiController;
        public MatchClothViewController viewController;
        public MatchClothStoryController storyController;

        [Space]
        public CustomMaterialInfo[] m_CustomMaterialInfoList;

        private void Awake()
        {
            Instance = this;
        }

        protected override void Init()
        { 
            uiController.Init();
            viewController.Init();
            storyController.Init();

            DialogManager.GetInstance().InitDialog("dialog/Dialog_Level_MatchCloth.xml");


            for (int i = 0; i < m_CustomMaterialInfoList.Length; ++i)
            {
                // SetCatchedTex is called before SetTexture on each entry, and OnDestroy later
                // calls ResetTex on every entry.
                m_CustomMaterialInfoList[i].SetCatchedTex();
                // Texture lookup uses each entry's TextureName in the loaded-texture table.
                m_CustomMaterialInfoList[i].SetTexture(BasePageManager.loadedTexture2D[m_CustomMaterialInfoList[i].TextureName]);
            }
        }

        protected override void OnDestroy()
        {
            for (int i = 0; i < m_CustomMaterialInfoList.Length; ++i)
            {
                m_CustomMaterialInfoList[i].ResetTex();
            }
            base.OnDestroy();
        }

        protected override void OnLoadingRemoved()
        {
            ModuleManager.Instance.EnterModule("comb1.0_minigame_match");

            string[] introInfo = new string[3] { "Day 2\n\nIt's my first fashion meeting, I hope my work will impress my boss!", "JALTARIO/" + "Level_MatchCloth/o13", "4.8" };
            IntroPopup intro = IntroPopup.CreateIntro(introInfo);

            // The intro starts only in the scene-lock callback; the close listener then starts the
            // opening story.
            ShowSceneLock(UnlockManager.LEVEL_NAME_LIST[UnlockManager.LEVEL_2], delegate ()
            {
                intro.StartIntro();
                intro.onCloseEvent.AddListener(delegate ()
                {
                    StartCoroutine(StartStartStory());
                });
            });
        }

        protected override void OnUnlockContents()
        {
            uiController.UnlockToolsAndDecoras();
        }

        protected override void OnUnlockLevels()
        {
          
        }

        public bool CheckLevelComplete(bool showChangeAnim = true)
        {
            // All five flags must be true; otherwise this returns false and nothing is started.
            if (STEP_1 &&
                STEP_2 &&
                STEP_3 &&
                STEP_4 &&
                STEP_5)
            {
                StartCoroutine(ShowLevelComplete());
                return true;
            }
            return false;
        }

        public IEnumerator ShowLevelComplete()
        {
            BlockLayer.Show("BlockLayer2");

            yield return new WaitForSeconds(1f);

            // Raises the map level to 3 only when it is lower, so it is never lowered, and mirrors
            // the value in shared data.
            if (UnlockManager.instance.GetUnlockMapLevel() < 3)
            {
                BasePageManager.sharedData["UnlockedMap"] = 3;
                UnlockManager.instance.SetMapLevel(3);
            }

            UnlockManager.instance.SaveLvCompleteCount();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/MagicWand");

            // Input stays blocked for 3s in total, covering the wait and the particle effect,
            // before the present popup opens.
            levelfinishParticle.Play();
            yield return new WaitForSeconds(2f);

            BlockLayer.Remove();

            BasePopUp.Show<PresentPopupController>("PresentPopup", null, null);
        }


        private void OnDisable()
        {
        }

        public IEnumerator StartStartStory()
        {
            BlockLayer.Show("BlockLayer2");

            // With fade-in 0, the screen goes white at once and fades out over 1s; the coroutine
            // runs on this manager.
            StartCoroutine(Instance.uiController.FlashWhiteScreen(0, 1));
            storyController.gameObject.SetActive(true);

            yield return new WaitForEndOfFrame();

            // The handler is added before StartPreLoad, so the preload-finished event reaches it,
            // releases the block and starts the opening animation.
            storyController.OnPreloaded += delegate ()
            {
                BlockLayer.Remove();
                // The story coroutine runs on the story controller, so it is tied to that object's
                // lifetime.
                storyController.StartCoroutine(storyController.StartLevelStartStoryAnim());
            };
            storyController.StartPreLoad();
        }

        /// <summary>
        /// Timeline: block, wait 1s, hide buttons, wait 2s, then flash, swap the view for the story
        /// and start the end animation. The block is removed right after the animation starts.
        /// </summary>
        public IEnumerator StartEndStory()
        {
            BlockLayer.Show("BlockLayer2");

            yield return new WaitForSeconds(1f);

            uiController.HideBtns();

            yield return new WaitForSeconds(2f);

            StartCoroutine(Instance.uiController.FlashWhiteScreen(0.05f, 1));
            viewController.gameObject.SetActive(false);
            storyController.gameObject.SetActive(true);
            storyController.StartCoroutine(storyController.StartLevelEndStoryAnim());

            BlockLayer.Remove();
        }

        public void ShowMatchClothPopup()
        {
            uiController.ShowMatchClothPopup();
        }
    }
}
