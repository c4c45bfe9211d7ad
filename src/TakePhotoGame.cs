/*
 * Runs a timed photo minigame as a state machine driven from Update. After StartGame, the Ready-Go
 * animation plays, and when it ends the PLAY state spawns falling buttons at a shrinking interval.
 * A tap raises m_CurrentButtonCount, and a button reaching the bottom lowers it, never below zero.
 * A count of 20 completes the game, while 60 seconds of play fails it, and both outcomes clear the
 * buttons and fall back to STATE_DISABLE. CheckLight maps the count to UI lights 1 to 5.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace JALTARIO
{
    public class TakePhotoGame : MonoBehaviour
    {
        /// <summary>
        /// 不使用
        /// </summary>
        public const int STATE_DISABLE = -1;

        /// <summary>
        /// m_State starts at STATE_DISABLE, which no Update case handles, so nothing runs until
        /// StartGame.
        /// </summary>
        public const int STATE_WAIT_START = 0;
        public const int STATE_PLAY = 1;
        public const int STATE_COMPLETE = 2;
        public const int STATE_FAIL = 3;

        public Sprite[] m_ButtonSpriteList;
        public Transform m_TakePhotoButton;
        public SpriteRenderer m_FlashLight;
        /// <summary>
        /// StartGame resets this to 2 s, and each spawned button lowers it by 0.1 s down to 0.5 s.
        /// </summary>
        public float m_BlankTime = 2f;
        public float m_TotalTime = 60f;
        public SpriteFrameAnim m_ReadGoAnim;
        public string[] m_MainRolePoseAnimList;
        public Animator m_MainRoleAnim;

        [HideInInspector]
        public int m_PressedTakePhotoButtonCount = 0;

        [HideInInspector]
        public int m_MissedTakePhotoButtonCount = 0;

        /// <summary>
        /// This is a net score: +1 per tap and -1 per miss, never below 0.
        /// </summary>
        [HideInInspector]
        public int m_CurrentButtonCount = 0;

        [HideInInspector]
        public int m_CurrentLightLevel = 0;

        private int m_State = STATE_DISABLE;

        private float m_Timer = 0;
        private float m_PlayedTime = 0;

        private List<Transform> m_TakePhotoButtonList = new List<Transform>();

        // Use this for initialization
        void Start()
        {
        }

        /// <summary>
        /// 开始游戏
        /// </summary>
        public void StartGame()
        {
            SetState(STATE_WAIT_START);
            DressupPageManager.Instance.uiController.SetLightAllOff();
        }

        /// <summary>
        /// 设置状态
        /// </summary>
        /// <param name="state"></param>
        public void SetState(int state)
        {
            // Entry actions run before m_State is stored. COMPLETE and FAIL therefore act once,
            // and the next Update moves them on to DISABLE.
            switch (state)
            {
                case STATE_WAIT_START:
                    m_ReadGoAnim.gameObject.SetActive(true);
                    m_ReadGoAnim.Play();
                    m_PlayedTime = 0;
                    m_PressedTakePhotoButtonCount = 0;
                    m_CurrentButtonCount = 0;
                    m_CurrentLightLevel = 1;
                    m_MissedTakePhotoButtonCount = 0;

                    AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Dressup/o32");
                    AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Dressup/o33", 1,1.2f);
                    m_BlankTime = 2f;
                    // The timer starts full, so the first button spawns on the first PLAY frame.
                    m_Timer = m_BlankTime;
                    break;
                case STATE_PLAY:
                    DressupPageManager.Instance.uiController.ShowTakePhotoGameProgressBar();
                    break;
                case STATE_COMPLETE:
                    ClearAll();
                    DressupPageManager.Instance.uiController.ShowChoosePhotoPopup();
                    DressupPageManager.Instance.uiController.HideTakePhotoGameProgressBar();
                    break;
                case STATE_FAIL:
                    ClearAll();
                    DressupPageManager.Instance.uiController.ShowTryAgainBtn();
                    DressupPageManager.Instance.uiController.HideTakePhotoGameProgressBar();
                    break;
            }

            m_State = state;
        }

        /// <summary>
        /// 清楚所有的拍照按钮
        /// </summary>
        public void ClearAll()
        {
            StopAllCoroutines();
            foreach (var item in m_TakePhotoButtonList)
            {
                Destroy(item.gameObject);
            }

            m_TakePhotoButtonList.Clear();
        }

        /// <summary>
        /// 点击再试一次按钮
        /// </summary>
        public void OnClickTryAgain()
        {
            DressupPageManager.Instance.uiController.HideTryAgainBtn();
            StartGame();
        }


        // Update is called once per frame
        void Update()
        {
            switch (m_State)
            {
                case STATE_WAIT_START:
                    if (m_ReadGoAnim.IsOver())
                    {
                        SetState(STATE_PLAY);
                        m_ReadGoAnim.gameObject.SetActive(false);
                    }

                    break;
                case STATE_PLAY:
                    var deltaTime = Time.deltaTime;
                    m_PlayedTime += deltaTime;
                    m_Timer += deltaTime;
                    // The win test comes before the time limit, so reaching 20 on the frame time
                    // runs out still completes.
                    if (m_CurrentButtonCount >= 20)
                    {
                        Debug.LogError("game complete!");
                        SetState(STATE_COMPLETE);
                        return;
                    }

                    if (m_PlayedTime >= 60f)
                    {
                        SetState(STATE_FAIL);
                        return;
                    }

                    // Intervals run 2.0, 1.9, 1.8 and so on, reaching the 0.5 floor after 15
                    // buttons.
                    if (m_Timer >= m_BlankTime)
                    {
                        CreateTakePhotoButton();
                        m_Timer = 0;
                    }

                    break;
                case STATE_COMPLETE:
                    SetState(STATE_DISABLE);
                    break;
                case STATE_FAIL:
                    SetState(STATE_DISABLE);
                    break;
            }
        }

        /// <summary>
        /// 检查亮度
        /// </summary>
        public void CheckLight()
        {
            // Counts 0–3 give level 1, 4–7 give 2, and 16 or more are clamped to 5.
            var level = m_CurrentButtonCount / 4 + 1;
            if (level > 5)
            {
                level = 5;
            }

            m_CurrentLightLevel = level;
            // Lights 1 through level are switched on and the rest off.
            for (int i = 0; i < 5; i++)
            {
                if (i < level)
                {
                    DressupPageManager.Instance.uiController.SetLightOn(i + 1);
                }
                else
                {
                    DressupPageManager.Instance.uiController.SetLightOff(i + 1);
                }
            }
        }

        /// <summary>
        /// 拍照按钮被点击时
        /// </summary>
        public void OnTakePhotoButtonClick()
        {
            m_PressedTakePhotoButtonCount++;
            m_CurrentButtonCount++;
            CheckLight();
            DressupPageManager.Instance.uiController.FlashScreen(0f, 0.2f);
            // The flash sprite is set to opaque white and fades out over 0.5 s.
            m_FlashLight.color = Vector4.one;
            m_FlashLight.DOFade(0, 0.5f);
        }

        /// <summary>
        /// 播放替身动画
        /// </summary>
        /// <param name="animIndex"></param>
        public void PlayPosAnim(int animIndex)
        {
            m_MainRoleAnim.Play(m_MainRolePoseAnimList[animIndex]);
            // Any pose other than index 0 hides both sock slots, while pose 0 shows them.
            if (animIndex != 0)
            {
                m_MainRoleAnim.transform.Find("slots/socks_2/socks_2").gameObject.SetActive(false);
                m_MainRoleAnim.transform.Find("slots/socks_4/socks_4").gameObject.SetActive(false);
            }
            else
            {
                m_MainRoleAnim.transform.Find("slots/socks_2/socks_2").gameObject.SetActive(true);
                m_MainRoleAnim.transform.Find("slots/socks_4/socks_4").gameObject.SetActive(true);
            }
        }

        private int m_LastAnimIndex = -1;

        /// <summary>
        /// 创建拍照按钮
        /// </summary>
        public void CreateTakePhotoButton()
        {
            var btn = Instantiate(m_TakePhotoButton);
            btn.SetParent(transform);
            m_TakePhotoButtonList.Add(btn);

            // The integer Random.Range excludes its upper bound, so x spans -2.5 to 2.99.
            var offset = Random.Range(-250, 300);
            var xPos = offset / 100f;
            btn.localPosition = new Vector3(xPos, 6.5f, 0);
            UnityAction action = OnTakePhotoButtonClick;
            var index = Random.Range(0, m_MainRolePoseAnimList.Length);
            // The index is rerolled until it differs from the last, so two consecutive buttons
            // never share a pose. This needs at least two pose entries.
            while (index == m_LastAnimIndex)
            {
                index = Random.Range(0, m_MainRolePoseAnimList.Length);
            }

            m_LastAnimIndex = index;
            btn.GetComponent<TakePhotoButton>().SetBtnSprite(index, m_ButtonSpriteList[index]);
            btn.GetComponent<SpriteTouch>().onDown.AddListener(action);
            // The button falls from y 6.5 to -6.35 over 4 s. Reaching the bottom counts as a miss,
            // though the button stays in the list until ClearAll.
            btn.DOLocalMoveY(-6.35f, 4).OnComplete(() =>
            {
                m_MissedTakePhotoButtonCount++;
                m_CurrentButtonCount--;
                if (m_CurrentButtonCount < 0)
                {
                    m_CurrentButtonCount = 0;
                }

                CheckLight();
                AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Dressup/Oops 1_mp3");
            });

            m_BlankTime -= 0.1f;
            if (m_BlankTime <= 0.5f)
            {
                m_BlankTime = 0.5f;
            }
        }
    }
}
