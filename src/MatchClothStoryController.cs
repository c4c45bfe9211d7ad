using UnityEngine;
using System.Collections;

namespace JALTARIO
{
    /// <summary>
    /// The opening and closing stories of the MatchCloth level, told with the dialogs of
    /// Dialog_Level_MatchCloth.xml: 0 and 1 open the day, 2 and 3 close it and lead to the level's
    /// end.
    /// </summary>
    public class MatchClothStoryController : BaseView
    {
        public Animator m_StoryAnimator;
        public SpriteRendererInfo[] m_SpriteRendererList;

        public void Init()
        {
            for (int i = 0; i < m_SpriteRendererList.Length; i++)
            {
                m_SpriteRendererList[i].m_SpriteRenderer.sprite = loadedSprite[m_SpriteRendererList[i].ImageName];
            }
        }

        /// <summary>
        /// About 8 s: the two opening lines, then a white flash hands over to the level's view and its
        /// match-cloth game.
        /// </summary>
        public IEnumerator StartLevelStartStoryAnim()
        {
            m_StoryAnimator.Play("Story");
            yield return PlayDialogs(0, 1);
            MatchClothPageManager page = MatchClothPageManager.Instance;
            page.StartCoroutine(page.uiController.FlashWhiteScreen(0, 1));
            page.ShowMatchClothPopup();
            // Last, because it stops this coroutine.
            gameObject.SetActive(false);
        }

        public IEnumerator StartLevelEndStoryAnim()
        {
            m_StoryAnimator.Play("EndStory");
            yield return PlayDialogs(2, 3);
            MatchClothPageManager page = MatchClothPageManager.Instance;
            page.StartCoroutine(page.ShowLevelComplete());
        }

        /// <summary>
        /// The first line opens the bubble and the second replaces it, 4 s each.
        /// </summary>
        IEnumerator PlayDialogs(int first, int second)
        {
            yield return new WaitForSeconds(1f);
            DialogManager.Instance.SetActive(true);
            DialogManager.Instance.ShowDialog(first);
            yield return new WaitForSeconds(4f);
            DialogManager.Instance.ChangeText(second);
            yield return new WaitForSeconds(4f);
            DialogManager.Instance.SetActive(false);
            DialogManager.Instance.HideAll();
        }
    }
}
