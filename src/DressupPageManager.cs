/*
 * Page manager for the dressup level that links the story view, the game view and the UI
 * controller through a static Instance. Init sets up the three controllers, loads the level dialog
 * and applies preloaded textures to custom materials, which OnDestroy resets. Once loading is
 * removed, the intro popup starts inside the scene-lock callback, and closing the intro starts the
 * begin story. The story then calls StartDressup, which destroys the story view and preloads the
 * game view. CheckLevelComplete enables tools according to the completed steps and, when all five
 * steps are set, runs the completion sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALTARIO
{
    public class DressupPageManager : GamePageManager
    {
        /// <summary>
        /// Assigned in Awake; the popup and story view reach the controllers through it.
        /// </summary>
        public static DressupPageManager Instance;
        [Space]
        public DressupUIController uiController;
        public DressupGameViewController gameViewController;
        public DressupStoryViewController storyViewController;

        public ParticleSystem ringParticle;

        [Space]
        public CustomMaterialInfo[] m_CustomMaterialInfoList;

        void Awake()
        {
            Instance = this;
        }

        protected override void Init()
        {
            storyViewController.Init();
            gameViewController.Init();
            uiController.Init();
            DialogManager.GetInstance().InitDialog("dialog/Dialog_Level_Dressup.xml");

            // Each entry gets SetCatchedTex before SetTexture; OnDestroy calls ResetTex on the
            // same list. Each TextureName must be a key of loadedTexture2D.
            for (int i = 0; i < m_CustomMaterialInfoList.Length; i++)
            {
                m_CustomMaterialInfoList[i].SetCatchedTex();
                m_CustomMaterialInfoList[i].SetTexture(loadedTexture2D[m_CustomMaterialInfoList[i].TextureName]);
            }
            
        }

        protected void OnDestroy()
        {
            for (int i = 0; i < m_CustomMaterialInfoList.Length; i++)
            {
                m_CustomMaterialInfoList[i].ResetTex();
            }
            base.OnDestroy();
        }

        protected override void OnLoadingRemoved()
        { 
            ModuleManager.Instance.EnterModule("comb1.0_noncore_photo", false);

            string[] introContent = new string[] { "Day 4\n\nFirst time at the cover shoot! I am beyond excited!", "JALTARIO/Level_Dressup/o25", "4" };
            IntroPopup intro = IntroPopup.CreateIntro(introContent);

            // The intro is created first but started only in the scene-lock callback, and the
            // story starts only when the intro closes.
            ShowSceneLock(UnlockManager.LEVEL_NAME_LIST[UnlockManager.LEVEL_4], () => {

                intro.StartIntro();
                intro.onCloseEvent.AddListener(() =>
                {
                    storyViewController.StartBeginStory();
                });
            });
        }

        public void StartDressup()
        {
            // The story view is destroyed before the game view is shown; a block layer covers
            // input until preloading finishes.
            Destroy(storyViewController.gameObject);       
            BlockLayer.Show("BlockLayer2");
            AudioManager.Instance.PlayBgMusic(gameViewController.bgm, true);
            gameViewController.gameObject.SetActive(true);
            // The handler is subscribed before StartPreLoad so that a completion raised during
            // that call is still handled; because it uses +=, each call adds another handler.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove();
                gameViewController.ShowMainRole();
                uiController.StartCoroutine(uiController.ShowUI());
            };
            gameViewController.StartPreLoad();
        }

        public void StartEndStoryInGameView()
        {
            uiController.HideFirstBar();
            uiController.HideBtns();
            gameViewController.StartEndStory();
        }

        protected override void OnUnlockContents()
        {
            uiController.UnlockToolsAndDecoras();
        }

        protected override void OnUnlockLevels()
        {
            uiController.UnlockLevels();
        }

        public bool CheckLevelComplete(bool showChangeAnim = true)
        {

            if (showChangeAnim)
            {
                uiController.ShowProgressChangeAnim();
            }

            // These checks are independent rather than else-if, so any completed step enables the
            // next tool; for example, STEP_1 and STEP_3 both set enable tools 2 and 4.
            if (STEP_1)
            {
                Instance.uiController.SetToolEnable(2);
            }

            if (STEP_2)
            {
                Instance.uiController.SetToolEnable(3);
            }
            if (STEP_3)
            {
                Instance.uiController.SetToolEnable(4);
            }
            if (STEP_4)
            {
                Instance.uiController.SetToolEnable(5);
            }

            // Returns true and starts the completion coroutine only when all five steps are set.
            if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5)
            {
                StartCoroutine(ShowLevelComplete());
                return true;
            }
            return false;
        }

        public IEnumerator ShowLevelComplete()
        {
            BlockLayer.Show("BlockLayer2");

            yield return new WaitForSeconds(1);

            // Raises the unlocked map level to 5 only if it is lower, so a higher level is kept.
            if (UnlockManager.instance.GetUnlockMapLevel() < 5)
            {
                sharedData["UnlockedMap"] = 5;
                UnlockManager.instance.SetMapLevel(5);
            }
            UnlockManager.instance.SaveLvCompleteCount();

            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/MagicWand", 1, 0, true);
            levelfinishParticle.Play();
            // Input stays blocked for about 3 seconds in total (1 + 2) before the present popup
            // opens.
            yield return new WaitForSeconds(2);
            BlockLayer.Remove();
            BasePopUp.Show<PresentPopupController>("PresentPopup"); 
        }
    }
}
