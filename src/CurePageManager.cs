/*
 * Coordinates the cure level. It sets itself as a static instance, sets up the UI, view and story
 * controllers along with custom material textures, and resets those textures on destroy. After
 * loading, an intro popup plays, and closing it starts the opening story. The popups report tool
 * completion through viewController. CheckLevelComplete enables later tools as steps finish; once
 * all five steps are done, it runs the level-complete sequence, which unlocks map level 2 and
 * shows the present popup.
 */
using UnityEngine;
using System.Collections;

namespace JALTARIO
{
    public class CurePageManager : GamePageManager
    {
        /// <summary>
        /// Set in Awake to the most recent instance. The popups use it to reach the view controller
        /// and particles.
        /// </summary>
        public static CurePageManager Instance;

        [Space]
        public CureUIController uiController; //工具栏UI控制器
        public CureViewController viewController; //主界面物体动画控制器
        public CureStoryController storyController;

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
            for (int i = 0; i < m_CustomMaterialInfoList.Length; i++)
            {
                // SetCatchedTex runs before the loaded texture, looked up by TextureName, is
                // applied. OnDestroy calls ResetTex on each entry before the base teardown.
                m_CustomMaterialInfoList[i].SetCatchedTex();
                m_CustomMaterialInfoList[i].SetTexture(loadedTexture2D[m_CustomMaterialInfoList[i].TextureName]);
            }
        }

        protected override void OnDestroy()
        {
            for (int i = 0; i < m_CustomMaterialInfoList.Length; i++)
            {
                m_CustomMaterialInfoList[i].ResetTex();
            }
            base.OnDestroy();
        }

        protected override void OnLoadingRemoved()
        {
            ModuleManager.Instance.EnterModule("comb1.0_core_spa", false);
            // Three entries are passed to CreateIntro: the day text, a resource path and a third
            // value passed as it is.
            string[] _text = { "Day 1 \n\nFinally, I got my dream job! I will conquer the fashion world starting from here!", "JALTARIO/Level_Cure/o3", "6.3" };
            IntroPopup intro = IntroPopup.CreateIntro(_text);
            intro.StartIntro();

            // The opening story starts only after the intro popup closes.
            intro.onCloseEvent.AddListener(() =>
            {
                StartCoroutine(StartStartStory());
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
        /// 检测是否关卡完成
        /// </summary>
        /// <returns></returns>
        public bool CheckLevelComplete(bool showChangeAnim = true)
        {
            // Steps 1 and 2 together enable tools 3 and 4, and step 4 enables tool 5. For example,
            // with only step 1 done nothing is enabled and the method returns false.
            if (STEP_1 && STEP_2)
            {
                uiController.SetToolEnable(3);
                uiController.SetToolEnable(4);
            }
            if (STEP_4)
            {
                uiController.SetToolEnable(5);
            }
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
            // The map level is raised to 2 only if it is lower, so a higher unlocked level is
            // never reduced.
            if (UnlockManager.instance.GetUnlockMapLevel() < 2)
            {
                sharedData["UnlockedMap"] = 2;
                UnlockManager.instance.SetMapLevel(2);
            }
            UnlockManager.instance.SaveLvCompleteCount();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/MagicWand", 1, 0, true);
            levelfinishParticle.Play();
            yield return new WaitForSeconds(2);
            BlockLayer.Remove(0);
            PresentPopupController.Show<PresentPopupController>("PresentPopup", null, null);
        }

        private void OnDisable()
        {

        }

        //=========================================== 剧情

        // 在关卡开始前播放的剧情动画
        public IEnumerator StartStartStory()
        {
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(Instance.uiController.FlashWhiteScreen(0, 1f));
            storyController.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
            // The preload callback is subscribed before StartPreLoad is called, so it is already
            // in place even if preloading finishes at once. It removes the block and starts the
            // opening animation on the story controller.
            storyController.OnPreloaded += () => {
                BlockLayer.Remove(0);
                storyController.StartCoroutine(storyController.StartLevelStartStoryAnim());
            };

            storyController.StartPreLoad();
        }

        // 在关卡结束时播放的剧情动画
        public IEnumerator StartEndStory()
        {
            // Input stays blocked through the two waits, while buttons and bars are hidden, and is
            // released once the story animation starts.
            BlockLayer.Show("BlockLayer2");
            yield return new WaitForSeconds(2);
            uiController.HideBtns();
            uiController.HideFirstBar();
            uiController.HideSecondBar();
            yield return new WaitForSeconds(2);
            // 入场闪烁
            StartCoroutine(Instance.uiController.FlashWhiteScreen(0.05f, 1f));
            storyController.gameObject.SetActive(true);
            // The end animation runs as a coroutine on storyController, so stopping this manager's
            // coroutines does not stop it.
            storyController.StartCoroutine(storyController.StartLevelEndStoryAnim());
            BlockLayer.Remove(0);
        }
    }
}
