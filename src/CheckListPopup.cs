using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// The level's check-list: a tick for each of the page's five steps that is done.
    /// </summary>
    public class CheckListPopup : BasePopUp
    {
        [Space]
        public Transform[] m_StepMarks;

        protected override void OnStart()
        {
            base.OnStart();
            GamePageManager page = GamePageManager.gamePageInstance;
            bool[] steps = { page.STEP_1, page.STEP_2, page.STEP_3, page.STEP_4, page.STEP_5 };
            for (int i = 0; i < m_StepMarks.Length && i < steps.Length; i++)
            {
                m_StepMarks[i].gameObject.SetActive(steps[i]);
            }
        }
    }
}
