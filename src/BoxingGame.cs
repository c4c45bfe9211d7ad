using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALTARIO
{
    /// <summary>
    /// The punching mini-game of step 5: the bag comes up and the player punches it
    /// m_PunchCount times; the last punch hands over to the game view's punching finale.
    /// </summary>
    public class BoxingGame : MonoBehaviour
    {
        public BoxingGameController m_GameController;
        /// <summary> 沙包，点击出拳 </summary>
        public RectTransform m_Bag;
        public Text m_Count;
        public int m_PunchCount = 6;

        int m_Punches;

        public void StartGame()
        {
            m_Punches = 0;
            m_Count.text = m_Punches + " / " + m_PunchCount;
            gameObject.SetActive(true);
            m_Bag.localScale = Vector3.zero;
            m_Bag.DOScale(1, 0.4f).SetEase(Ease.OutBack);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1, 0, true);
        }

        /// <summary>
        /// Each punch shakes the bag; the game closes on the last one, so no punch counts twice.
        /// </summary>
        public void OnBagClick()
        {
            m_Punches++;
            m_Count.text = m_Punches + " / " + m_PunchCount;
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Boxing/Punching", 1, 0, true);
            m_Bag.DOKill(true);
            m_Bag.DOPunchScale(Vector3.one * 0.2f, 0.3f);
            if (m_Punches >= m_PunchCount)
            {
                gameObject.SetActive(false);
                m_GameController.Tool5Complete();
            }
        }
    }
}
