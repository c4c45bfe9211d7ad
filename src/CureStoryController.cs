using UnityEngine;
using System.Collections;

namespace JALTARIO
{
    /// <summary>
    /// The opening and closing stories of the Cure level. The cartoon has no animation events
    /// here, so the calls its events would make go through the animator's AnimatorEventTool from
    /// this code. The opening stops the cartoon until the two cups are handed over
    /// (CureViewController.OnCupHover sets the animator's speed back to 1), then starts the game;
    /// the closing ends with the level complete.
    /// </summary>
    public class CureStoryController : BaseView
    {
        public Animator m_StoryAnimator;
        // The two cups, shown when the girls ask for them.
        public Transform m_Cups;

        private AnimatorEventTool m_EventTool;

        public void Init()
        {
            DialogManager.GetInstance().InitDialog("dialog/Dialog_Level_Cure.xml");
            m_EventTool = m_StoryAnimator.GetComponent<AnimatorEventTool>();
            m_Cups.gameObject.SetActive(false);
        }

        public IEnumerator StartLevelStartStoryAnim()
        {
            m_StoryAnimator.Play("story_start");
            m_EventTool.PlaySkeletonAnimation("Vanessa|1-talk|1");
            m_EventTool.PlaySkeletonAnimation("Kimberty|1-talk|1");
            m_EventTool.ShowDialog("0|0");
            yield return new WaitForSeconds(3f);
            m_EventTool.ShowDialog("1|0");
            yield return new WaitForSeconds(3f);
            m_EventTool.ShowDialog("2|0");
            // The cartoon waits until both cups have been handed over.
            m_EventTool.SetAnimSpeed(0);
            m_Cups.gameObject.SetActive(true);
            m_StoryAnimator.transform.Find("DragCupTips").gameObject.SetActive(true);
            while (m_StoryAnimator.speed == 0)
            {
                yield return null;
            }
            m_EventTool.ShowDialog("3|0");
            yield return new WaitForSeconds(3f);
            DialogManager.Instance.HideAll();
            DialogManager.Instance.SetActive(false);
            CurePageManager.Instance.viewController.StartGame(false);
        }

        public IEnumerator StartLevelEndStoryAnim()
        {
            m_StoryAnimator.speed = 1;
            m_StoryAnimator.Play("story_end");
            m_EventTool.ShowDialog("4|0");
            yield return new WaitForSeconds(3f);
            m_EventTool.ShowDialog("5|1");
            yield return new WaitForSeconds(3f);
            DialogManager.Instance.HideAll();
            DialogManager.Instance.SetActive(false);
            // Started on the page, so it goes on when the story is hidden.
            CurePageManager.Instance.StartCoroutine(CurePageManager.Instance.ShowLevelComplete());
        }
    }
}
