using UnityEngine;
using System.Collections;

namespace JALTARIO
{
    /// <summary>
    /// Day 5, the notebook page. After the intro the tool bar comes in; each finished step opens
    /// the next tool, and the five steps together raise the map to day 6 and give the reward.
    /// </summary>
    public class DecoNotebookPageManager : GamePageManager
    {
        public static DecoNotebookPageManager Instance;

        [Space]
        public DecoNotebookUIController uiController;
        public DecoNotebookViewController viewController;
        public DecoNotebookStoryController storyController;

        [Space]
        public CustomMaterialInfo[] m_CustomMaterialInfoList;

        void Awake()
        {
            Instance = this;
        }

        protected override void Init()
        {
            uiController.Init();
            viewController.Init();
            for (int i = 0; i < m_CustomMaterialInfoList.Length; i++)
            {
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

        /// <summary>
        /// Day 5 is not a paid day, so the intro starts at once, as Cure's does.
        /// </summary>
        protected override void OnLoadingRemoved()
        {
            string[] introText = { "Day 5\n\nThe party is coming! I will plan it all in my notebook and make every page pretty.", "JALTARIO/Level_DecoNotebook/intro", "5" };
            IntroPopup intro = IntroPopup.CreateIntro(introText);
            intro.StartIntro();
            intro.onCloseEvent.AddListener(() =>
            {
                StartCoroutine(viewController.StartGameAnim());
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
        /// Each finished step opens the next tool (tools 2 to 5 wait in the bar, greyed), until
        /// that tool's own step is done.
        /// </summary>
        public bool CheckLevelComplete(bool showChangeAnim = true)
        {
            if (showChangeAnim)
            {
                uiController.ShowProgressChangeAnim();
            }

            if (STEP_1 && !STEP_2)
            {
                uiController.SetToolEnable(2);
            }
            if (STEP_2 && !STEP_3)
            {
                uiController.SetToolEnable(3);
            }
            if (STEP_3 && !STEP_4)
            {
                uiController.SetToolEnable(4);
            }
            if (STEP_4 && !STEP_5)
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
            // The map level is only raised to 6, never lowered.
            if (UnlockManager.instance.GetUnlockMapLevel() < 6)
            {
                sharedData["UnlockedMap"] = 6;
                UnlockManager.instance.SetMapLevel(6);
            }
            UnlockManager.instance.SaveLvCompleteCount();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/MagicWand", 1, 0, true);
            levelfinishParticle.Play();
            yield return new WaitForSeconds(2);
            BlockLayer.Remove();
            BasePopUp.Show<PresentPopupController>("PresentPopup");
        }
    }
}
