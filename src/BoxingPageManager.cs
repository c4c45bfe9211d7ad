/*
 * Runs the boxing level page. Init prepares the story, UI and game controllers and the level's
 * dialog file, and swaps material textures that OnDestroy restores. After loading, a scene-lock
 * callback starts the intro, and closing the intro starts the opening story. StartGame then
 * switches from story to game and shows the UI once preloading ends. The controllers report
 * progress through CheckLevelComplete, which reads the five STEP flags, and ShowLevelComplete
 * raises the saved map level and opens the present popup.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace JALTARIO
{
    public class BoxingPageManager : GamePageManager
    {
        /// <summary>
        /// Set in Awake; the game controller reaches STEP flags and helpers through it.
        /// </summary>
        public static BoxingPageManager Instance;

        [Space]

        public AudioClip m_NextAppBgm;

        public BoxingUIController m_UiController;
        public BoxingGameController m_GameController;

        public BoxingStoryController m_StoryController;
        public RectTransform m_NextStory;

        [Space]
        public CustomMaterialInfo[] m_CustomMaterialInfoList;

        protected override void Init()
        {
            m_StoryController.Init();
            m_UiController.Init();
            m_GameController.Init();
            DialogManager.GetInstance().InitDialog("dialog/Dialog_Level_Boxing.xml");

            // Every TextureName must already be in loadedTexture2D; SetCatchedTex runs before
            // SetTexture for each entry, as in BoxingGameController.Init.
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
                // Textures are restored before the base class's OnDestroy runs.
                m_CustomMaterialInfoList[i].ResetTex();
            }
            base.OnDestroy();
        }

        void Awake()
        {
            Instance = this;
        }

        protected override void OnLoadingRemoved()
        {
            ModuleManager.Instance.EnterModule("comb1.0_noncore_boxing",false);
            string[] introText = { "Day 6\n\nHarry's girlfriend is Karlie, the top model Karlie. I am so jealous of her. I feel I can't focus on my job now, I need to let it go!", "JALTARIO/Level_Boxing/o40", "9.2" };
            IntroPopup intro = IntroPopup.CreateIntro(introText);
            // The intro starts only after the scene-lock callback fires. The opening story starts
            // when the intro closes, and gameplay when the story ends or is skipped.
            ShowSceneLock(UnlockManager.LEVEL_NAME_LIST[UnlockManager.LEVEL_6], () =>
                 {
                     intro.StartIntro();
                     intro.onCloseEvent.AddListener(() => { m_StoryController.PlayStartStory(); });
                 });
        }

        protected override void OnUnlockContents()
        {
            m_UiController.UnlockToolsAndDecoras();
        }

        protected override void OnUnlockLevels()
        {
            m_UiController.UnlockLevels();
        }

        /// <summary>
        /// The story's coroutines are stopped before it is disabled. The preload handler is
        /// attached before StartPreLoad, so it is in place when preloading finishes.
        /// </summary>
        public void StartGame()
        {
            m_StoryController.StopAllCoroutines();
            m_StoryController.gameObject.SetActive(false);
            m_GameController.gameObject.SetActive(true);
            AudioManager.Instance.PlayBgMusic(m_GameController.m_BackgroundMusic);
            m_GameController.OnPreloaded += () => { m_UiController.StartCoroutine(m_UiController.ShowUI()); };
            m_GameController.StartPreLoad();
        }

        /// <summary>
        /// With STEP_1 to STEP_4 true and STEP_5 false, tool 5 is enabled; once all five are true,
        /// only the completion button is shown. Any other mix only plays the progress animation,
        /// and only when showChangeAnim is true.
        /// </summary>
        public void CheckLevelComplete(bool showChangeAnim = true)
        {
            if (showChangeAnim)
            {
                m_UiController.ShowProgressChangeAnim();
            }

            if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && !STEP_5)
            {
                m_UiController.SetToolEnable(5);
            }

            if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5)
            {
                ShowLevelCompleteButton();
            }
        }

        public void ShowLevelCompleteButton()
        {
            BoxingUIController.Instance.ShowLevelCompleteBtn();
        }

        public void ShowLevelComplete()
        {
            BoxingUIController.Instance.HideLevelCompleteBtn();
            StartCoroutine(PlayLevelCompleteAnim());
        }

        IEnumerator PlayLevelCompleteAnim()
        {
            // Only raises the saved map level: at 7 or above, sharedData and the map level are
            // left unchanged. The completion count is saved on every run.
            if (UnlockManager.instance.GetUnlockMapLevel() < 7)
            {
                sharedData["UnlockedMap"] = 7;
                UnlockManager.instance.SetMapLevel(7);
            }
            UnlockManager.instance.SaveLvCompleteCount();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/MagicWand");
            levelfinishParticle.Play();
            BlockLayer.Show("BlockLayer2");
            yield return new WaitForSeconds(2f);
            BlockLayer.Remove();

            BasePopUp.Show<PresentPopupController>("PresentPopup");
        }

        public void ShowEndStory()
        {
            StartCoroutine(StartEndAnim());
        }

        /// <summary>
        /// Hides the bars and buttons and blocks input for 2 s before the story controller shows
        /// the end story.
        /// </summary>
        public IEnumerator StartEndAnim()
        {
            BlockLayer.Show("BlockLayer2");
            m_UiController.HideFirstBar();
            m_UiController.HideBtns();
            m_UiController.HideLevelCompleteBtn();
            yield return new WaitForSeconds(2f);
            BlockLayer.Remove();
            m_StoryController.gameObject.SetActive(true);
            m_StoryController.PlayEndStory();
        }

        IEnumerator ShowNextStory()
        {
            m_NextStory.gameObject.SetActive(true);
            m_NextStory.SetAsLastSibling();

            m_NextStory.Find("Bg").GetComponent<Image>().sprite = loadedSprite["Level_School/comic.png"];
            yield return m_NextStory.Find("Bg").GetComponent<Image>().DOFade(1, 0.5f).WaitForCompletion();
            Text text = m_NextStory.Find("Text").GetComponent<Text>();

            yield return new WaitForSeconds(0.5f);
            AudioManager.Instance.PlaySoundEffect("nextapp/hannah27");
            // Each row of NextAppConfig.Data holds the text in column 0 and its seconds in column
            // 2; Length / 3 gives the row count, for example 12 cells give 4 rows. float.Parse
            // uses the current culture.
            for (int i = 0; i < NextAppConfig.Data.Length / 3; i++)
            {
                string displayText = NextAppConfig.Data[i, 0];
                float displayTime = float.Parse(NextAppConfig.Data[i, 2]);
                text.text = displayText;
                yield return new WaitForSeconds(displayTime);
            }

            m_NextStory.Find("Text").gameObject.SetActive(false);

            m_NextStory.Find("Bg").GetComponent<Image>().DOColor(new Color(0, 0, 0), 0.5f).WaitForCompletion();
            m_NextStory.Find("Text2").gameObject.SetActive(true);
            AudioManager.Instance.PlayMusic("UI/Type");
            m_NextStory.Find("Text2").GetComponent<Text>().DOText("The End!", 1f).OnComplete(()=> { AudioManager.Instance.StopMusicByPath("UI/Type"); });
            yield return new WaitForSeconds(6f);
            // After the 6 s typing pause, the map page is loaded.
            Loading.Create(UnlockManager.LEVEL_NAME_MAPPAGE, true);
        }
    }
}
