/*
 * Shows the level-select map. Awake hides every level node and enables the unlocked ones. Init
 * picks weekday sprites, highlights the current level and greys a newly unlocked level passed
 * through sharedData. ShowEnterAnim plays any one-time dialogue, pops the nodes in, reveals that
 * unlocked level and then starts the UI. A tap on a level animates it, saves it as the current
 * level and loads its scene. Camera dragging, clamping and tweened moves share m_Camera and the
 * drag fields, and Init must run before ShowEnterAnim.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace JALTARIO
{
    public class MapPageViewController : MonoBehaviour
    {
        public Transform container;
        /// <summary>
        /// Map width in the pixel units LimitMapToViewport uses, where 113.6 of them equal one
        /// world unit of camera x.
        /// </summary>
        public int m_MapWidth;
        public int m_MapHeight;
        public Transform m_Camera;
        public DragType m_DragType;
        public Collider2D m_DragCollider;

        public Animator m_MainRoleAnimator;
        public SpriteRenderer bg;
        public Transform m_LevelRoot;
        public Material m_SpriteNormalMat;
        public Material m_SpriteGaryMat;
        /// <summary>
        /// Init sets this when sharedData carries an UnlockedMap entry; m_CurrentUnlockMap then
        /// holds that 1-based level number until ShowEnterAnim reveals it.
        /// </summary>
        bool m_HaveUnlockMap;
        int m_CurrentUnlockMap;
        int m_CurrentLv;
        /// <summary>
        /// The 1-based level chosen by the latest tap; its child index is one less.
        /// </summary>
        int m_NextLv;
        /// <summary>
        /// Both sprite arrays are indexed by child position, so m_LevelRoot must have at most seven
        /// children.
        /// </summary>
        Sprite[] m_LevelSpriteNormalList;
        Sprite[] m_LevelSpriteHighlightList;

        public Transform m_PressTips;
        private bool isFirstEnter;
        public bool s_ComletetLevel7;
        void Awake()
        {
            // Every node starts at zero scale so ShowEnterAnim can pop them in one by one.
            for (int i = 0; i < m_LevelRoot.childCount; i++)
            {
                Transform tr = m_LevelRoot.GetChild(i);
                tr.localScale = Vector3.zero;
            }
            // Unlocked levels are the first children in order, and the count must not exceed
            // m_LevelRoot.childCount or GetChild throws.
            int unlockedCount = UnlockManager.instance.GetUnlockMapLevel();
            for (int i = 0; i < unlockedCount; i++)
            {
                Transform tr = m_LevelRoot.GetChild(i);
                tr.GetComponent<SpriteRenderer>().material = m_SpriteNormalMat;
                tr.GetComponent<Collider2D>().enabled = true;
            }
        }

        public void Init()
        {
            // Paired with RemoveListener in OnDestroy; the handler re-applies the unlocked state
            // when an unlock happens while the map is open.
            Messenger.AddListener("event_unlock_level", OnUnlockLevels);

            m_LevelSpriteNormalList = new Sprite[7];
            m_LevelSpriteNormalList[0] = BasePageManager.loadedSprite[GamePageManager.S_ProjectCode + "/MapPage/Mon.png"];
            m_LevelSpriteNormalList[1] = BasePageManager.loadedSprite[GamePageManager.S_ProjectCode + "/MapPage/Tues.png"];
            m_LevelSpriteNormalList[2] = BasePageManager.loadedSprite[GamePageManager.S_ProjectCode + "/MapPage/Wed.png"];
            m_LevelSpriteNormalList[3] = BasePageManager.loadedSprite[GamePageManager.S_ProjectCode + "/MapPage/Thurs.png"];
            m_LevelSpriteNormalList[4] = BasePageManager.loadedSprite[GamePageManager.S_ProjectCode + "/MapPage/Fri.png"];
            m_LevelSpriteNormalList[5] = BasePageManager.loadedSprite[GamePageManager.S_ProjectCode + "/MapPage/Sat.png"];
            m_LevelSpriteNormalList[6] = BasePageManager.loadedSprite[GamePageManager.S_ProjectCode + "/MapPage/Sun.png"];
            m_LevelSpriteHighlightList = new Sprite[7];
            m_LevelSpriteHighlightList[0] = BasePageManager.loadedSprite[GamePageManager.S_ProjectCode + "/MapPage/Mon_s.png"];
            m_LevelSpriteHighlightList[1] = BasePageManager.loadedSprite[GamePageManager.S_ProjectCode + "/MapPage/Tues_s.png"];
            m_LevelSpriteHighlightList[2] = BasePageManager.loadedSprite[GamePageManager.S_ProjectCode + "/MapPage/Wed_s.png"];
            m_LevelSpriteHighlightList[3] = BasePageManager.loadedSprite[GamePageManager.S_ProjectCode + "/MapPage/Thurs_s.png"];
            m_LevelSpriteHighlightList[4] = BasePageManager.loadedSprite[GamePageManager.S_ProjectCode + "/MapPage/Fri_s.png"];
            m_LevelSpriteHighlightList[5] = BasePageManager.loadedSprite[GamePageManager.S_ProjectCode + "/MapPage/Sat_s.png"];
            m_LevelSpriteHighlightList[6] = BasePageManager.loadedSprite[GamePageManager.S_ProjectCode + "/MapPage/Sun_s.png"];
            // UnlockManager.currentLv is 1-based: with currentLv 3, child 2 gets the highlight
            // sprite and every other child the normal one.
            for (int i = 0; i < m_LevelRoot.childCount; i++)
            {
                Transform tr = m_LevelRoot.GetChild(i);
                if (i==UnlockManager.currentLv-1)
                {
                    tr.GetComponent<SpriteRenderer>().sprite = m_LevelSpriteHighlightList[i];
                }
                else
                {
                    tr.GetComponent<SpriteRenderer>().sprite = m_LevelSpriteNormalList[i];
                }
            }
            //地图背景
            bg.sprite = BasePageManager.loadedSprite[GamePageManager.S_ProjectCode + "/MapPage/bg.jpg"];
            // The current level always gets the normal material, even when it lies outside the
            // unlocked range set in Awake.
            m_LevelRoot.GetChild(UnlockManager.currentLv - 1).GetComponent<SpriteRenderer>().material = m_SpriteNormalMat;
            //判断是否解锁了地图
            if (BasePageManager.sharedData.ContainsKey("UnlockedMap"))
            {
                //解锁地图。变灰的
                m_CurrentUnlockMap = (int)BasePageManager.sharedData["UnlockedMap"];
                // Removing the key makes the unlock effect play only on the first map visit after
                // the unlock.
                BasePageManager.sharedData.Remove("UnlockedMap");
                m_HaveUnlockMap = true;
                Transform unlockedLevel = m_LevelRoot.GetChild(m_CurrentUnlockMap - 1);
                // The new level stays grey and untappable until ShowEnterAnim restores it with a
                // particle burst.
                unlockedLevel.GetComponent<SpriteRenderer>().material = m_SpriteGaryMat;
                unlockedLevel.GetComponent<Collider2D>().enabled = false;
            }

            // GetInt returns 0 when the key was never stored, so only the very first visit counts
            // as the first entry.
            isFirstEnter = PlayerPrefs.GetInt("frist_enter_map")==0;
        }

        protected void OnUnlockLevels()
        { 
            // Same pass as in Awake, run again on each unlock event.
            int unlockedCount = UnlockManager.instance.GetUnlockMapLevel();
            for (int i = 0; i < unlockedCount; i++)
            {
                Transform tr = m_LevelRoot.GetChild(i);
                tr.GetComponent<SpriteRenderer>().material = m_SpriteNormalMat;
                tr.GetComponent<Collider2D>().enabled = true;
            }
        }
        
        public IEnumerator ShowEnterAnim()
        {
            // On the first visit this plays animation state 1 and two dialog lines, about nine
            // seconds in all; the preference write keeps it from replaying.
            if (isFirstEnter)
            {
                m_MainRoleAnimator.Play("1");
                PlayerPrefs.SetInt("frist_enter_map",1);
                isFirstEnter=false;
                AudioManager.Instance.PlaySoundEffect("JALTARIO/Map/phonemsg",1f,0f,true);

                yield return new WaitForSeconds(1f);
                DialogManager.GetInstance().SetActive(true);
                DialogManager.GetInstance().ShowDialog(0);
                yield return new WaitForSeconds(4f);
                DialogManager.GetInstance().ChangeText(1);
                yield return new WaitForSeconds(4f);
                DialogManager.GetInstance().SetActive(false);
                DialogManager.GetInstance().HideAll();
            }
            else
            {
                // A stored 1 marks this sequence as pending; writing 2 makes it play once, showing
                // dialog entries 2 to 5 over about 14 seconds.
                bool isLevel7CompleteAnimPending = PlayerPrefs.GetInt("FristCompleteAnimPlay", 0) == 1;
                if (isLevel7CompleteAnimPending)
                {
                    yield return new WaitForSeconds(0.2f);
                    m_MainRoleAnimator.Play("2");
                    PlayerPrefs.SetInt("FristCompleteAnimPlay", 2);

                    DialogManager.GetInstance().SetActive(true);
                    DialogManager.GetInstance().ShowDialog(2);

                    yield return new WaitForSeconds(3f);
                    DialogManager.GetInstance().ChangeText(3);
                    yield return new WaitForSeconds(3.5f);
                    DialogManager.GetInstance().ChangeText(4);
                    yield return new WaitForSeconds(4f);
                    DialogManager.GetInstance().ChangeText(5);
                    yield return new WaitForSeconds(3.2f);
                    DialogManager.GetInstance().SetActive(false);
                    DialogManager.GetInstance().HideAll();
                }
            }
            // Nodes pop in 0.1 seconds apart and each scale tween lasts 0.5 seconds, so with seven
            // nodes the last one finishes about 1.1 seconds after the first starts.
            for (int i = 0; i < m_LevelRoot.childCount; i++)
            {
                Transform node = m_LevelRoot.GetChild(i);
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing", 1f, 0f, true);
                node.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
                yield return new WaitForSeconds(0.1f);
            }
            //play togetherParticle
            if (m_HaveUnlockMap)
            {
                Transform unlockedLevel = m_LevelRoot.GetChild(m_CurrentUnlockMap - 1);
                unlockedLevel.GetComponent<SpriteRenderer>().material = m_SpriteNormalMat;
                unlockedLevel.GetComponent<Collider2D>().enabled = true;
                // The burst is placed at the node's first child, so each unlockable node needs at
                // least one child.
                MapPageManager.Instance.togetherParticle.transform.position = unlockedLevel.GetChild(0).position;
                MapPageManager.Instance.togetherParticle.Play();
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny", 1f, 0f, true);
            }
            yield return new WaitForSeconds(0.8f);
            // The UI entrance runs as a coroutine of the UI controller rather than of this object.
            MapPageManager.Instance.uiController.StartCoroutine(MapPageManager.Instance.uiController.ShowUI());
        }

        /// <summary>
        /// Handles a tap from SpriteLayerInputManager, where evt.pointerOnObject is the tapped
        /// object.
        /// </summary>
        void OnClick(SpriteLayerInputManager.TouchEvent evt)
        {
            m_PressTips.gameObject.SetActive(false);
            // Taps on the drag background are ignored, but the press tip is already hidden by
            // then.
            if (evt.pointerOnObject == m_DragCollider.gameObject)
            {
                return;
            }

            // Input is blocked before loading starts so a second tap cannot begin another load.
            BlockLayer.Show("BlockLayer2");

            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/hd_fx_sys_itemplus",1f,0f,true);
            // The level number comes from the object's name after its first character: a name
            // ending in 4 gives level 4 and child index 3.
            m_NextLv = int.Parse(evt.pointerOnObject.name.Substring(1));
            MapPageManager.Instance.togetherParticle.transform.position = evt.pointerOnObject.transform.GetChild(0).position;
            MapPageManager.Instance.togetherParticle.Play();
            // Squash and stretch: 0.125 s to (1.13, 0.87), then 0.125 s to (0.87, 1.13), then
            // about 0.167 s back to (1, 1), roughly 0.42 s in all, always ending at unit scale.
            Sequence s= DOTween.Sequence();             
            Vector3 originalScale = new Vector3(1,1,1);              
            var extraScale=0.13f;               
            var duration=0.5f;               
            s.Append(evt.pointerOnObject.transform.DOScale(
                new Vector3(originalScale.x + extraScale, originalScale.y - extraScale, 1), duration / 4));               
            s.Append(evt.pointerOnObject.transform.DOScale(new Vector3(originalScale.x - extraScale,
                originalScale.y + extraScale, 1),duration/4));               
            s.Append(evt.pointerOnObject.transform.DOScale(new Vector3(originalScale.x,
                originalScale.y, 1),duration/3));              
            s.Play();
            for (int i = 0; i < m_LevelRoot.childCount; i++)
            {
                Transform tr = m_LevelRoot.GetChild(i);
                if (i == m_NextLv - 1)
                {
                    tr.GetComponent<SpriteRenderer>().sprite = m_LevelSpriteHighlightList[i];
                }
                else
                {
                    tr.GetComponent<SpriteRenderer>().sprite = m_LevelSpriteNormalList[i];
                }
            }
            
            LoadNextLv();
        }
        
        public void Update()
        {
        }

        public void LateUpdate()
        {
        }
 
        void LoadNextLv()
        {
            string nextLvName = UnlockManager.LEVEL_NAME_LIST[0];
            // Levels beyond the name list fall back to the first entry: m_NextLv 9 with eight
            // names loads entry 0.
            if (m_NextLv <= UnlockManager.LEVEL_NAME_LIST.Length)
            {
                nextLvName = UnlockManager.LEVEL_NAME_LIST[m_NextLv - 1];
            }
            // The choice is saved before loading so that Init highlights it on the next map visit.
            UnlockManager.currentLv = m_NextLv;
            UnlockManager.instance.SaveCurrentlv();
            // The container zooms to 1.3 over three seconds while the loading screen comes up.
            container.DOScale(1.3f,3f);
            //缓冲界面
            Loading.Create(nextLvName, false, 1f);
        }

        void OnDestroy()
        {
            Messenger.RemoveListener("event_unlock_level", OnUnlockLevels);
        }

        void OnDisable()
        {

        }

        public void MoveMap()
        {
        }

        public void SetMapState(int state)
        {
            // Only records the state; MoveCameraTo sets MAP_STATE_AUTOMOVE through this.
            m_MapState = state;
        }

        private int m_MapState;
        public const int MAP_STATE_FREE = 0;
        public const int MAP_STATE_AUTOMOVE = 1;
        public const int MAP_STATE_LUCKON = 2;

        /// <summary>
        /// Needs polling every frame, because GetMouseButtonDown and GetMouseButtonUp are true only
        /// in the frame of the press or the release. It always ends by clamping through
        /// LimitMapToViewport.
        /// </summary>
        public void UpdateMapDrag()
        {
            if (m_DragType == DragType.Non || m_DragCollider == null)
            {
                return;
            }
            if (Input.GetMouseButtonDown(0))
            {
                // A drag starts only when the press lands on some 2D collider; presses on empty
                // space are ignored.
                Collider2D[] hits = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                if (hits != null && hits.Length > 0)
                {
                    m_isDown = true;
                    m_LastTouchPos = Input.mousePosition;
                }
            }
            else if (m_isDown && Input.GetMouseButton(0))
            {
                // The offset is the last position minus the current one, so moving the pointer
                // right moves the camera left and the map follows the finger.
                m_MovesV = m_LastTouchPos - Input.mousePosition;
                if (m_DragType == DragType.Horizontal)
                {
                    // The divisor equals Screen.height / 10: on a 1136-pixel-tall screen, 113.6
                    // pixels of drag move the camera one unit.
                    m_Camera.transform.position += new Vector3(m_MovesV.x / (113.6f * Screen.height / 1136), 0, 0);
                }
                else if (m_DragType == DragType.Vertical)
                {
                    m_Camera.transform.position += new Vector3(0, m_MovesV.y / (113.6f * Screen.height / 1136), 0);
                }
                else if (m_DragType == DragType.Free)
                {
                    m_Camera.transform.position += new Vector3(m_MovesV.x / (113.6f * Screen.height / 1136), m_MovesV.y / (113.6f * Screen.height / 1136), 0);
                }
                // Updating the last position every frame makes movement incremental instead of
                // measured from the press point.
                m_LastTouchPos = Input.mousePosition;
            }
            else if (m_isDown && Input.GetMouseButtonUp(0))
            {
                m_isDown = false;
                m_LastTouchPos = Vector3.zero;
            }

            LimitMapToViewport();
        }

        public void LimitMapToViewport()
        {
            // Clamping runs only after the camera has moved. m_LastViewportPos starts at zero, so
            // a camera resting at the origin is not clamped until it moves.
            if (m_Camera.transform.position != m_LastViewportPos)
            {
                // Screens taller in ratio than 1136:768 scale by height and wider ones by width.
                // On 768×1136 the ratio equals the base, so the factor is 1136/1136 = 1.
                float clampFactor = 1136f / Screen.height;
                float clampFactorV = 1136f / Screen.height;
                float base169 = 1136f / 768f;
                float currentScale = (float)Screen.height / (float)Screen.width;
                if (currentScale < base169)
                {
                    clampFactor = 768f / Screen.width;
                    clampFactorV = 768f / Screen.width;
                }

                if (m_DragType == DragType.Horizontal)
                {
                    // Worked case: map width 2000 on a 768-pixel view with factor 1 leaves (2000 -
                    // 768) / 2 = 616 spare, so x stays between -616/113.6 and 616/113.6, about
                    // ±5.42. m_MapWidth / 2 is integer division, so an odd width loses half a unit
                    // on the right bound.
                    if (-m_Camera.transform.position.x * 113.6f - (m_MapWidth - Screen.width * clampFactorV) / 2f >= 0)
                    {
                        m_Camera.transform.position = new Vector3(-((m_MapWidth - Screen.width * clampFactorV) / 2f) / 113.6f, m_Camera.transform.position.y, m_Camera.transform.position.z);
                    }
                    else if (m_Camera.transform.position.x * 113.6f + Screen.width * clampFactorV / 2f > (m_MapWidth / 2))
                    {
                        m_Camera.transform.position = new Vector3(((m_MapWidth / 2) - Screen.width * clampFactorV / 2f) / 113.6f, m_Camera.transform.position.y, m_Camera.transform.position.z);
                    }
                }
                else if (m_DragType == DragType.Vertical)
                {
                }
                else if (m_DragType == DragType.Free)
                {
                }
                // Storing the clamped position keeps the next call from re-clamping a camera that
                // has not moved.
                m_LastViewportPos = m_Camera.transform.position;
            }
        }
        /// <summary>
        /// Tweens the camera's local position, zeroing the axis the drag type locks and keeping the
        /// current z. The state becomes AUTOMOVE at once, not when the tween ends.
        /// </summary>
        public void MoveCameraTo(Vector3 pos, float duration = 0.8f, TweenCallback action = null)
        {
            if (m_DragType == DragType.Horizontal)
            {
                pos.y = 0;
            }
            else if (m_DragType == DragType.Vertical)
            {
                pos.x = 0;
            }
            pos.z = m_Camera.localPosition.z;
            if (action != null)
            {
                m_Camera.transform.DOLocalMove(pos, duration).SetEase(Ease.OutSine).OnComplete(action);
            }
            else
            {
                m_Camera.transform.DOLocalMove(pos, duration).SetEase(Ease.OutSine);
            }
            SetMapState(MAP_STATE_AUTOMOVE);
        }

        /// <summary>
        /// Instant counterpart of MoveCameraTo with the same axis rules; it leaves the map state
        /// unchanged and starts no tween.
        /// </summary>
        public void SetCameraTo(Vector3 pos)
        {
            if (m_DragType == DragType.Horizontal)
            {
                pos.y = 0;
            }
            else if (m_DragType == DragType.Vertical)
            {
                pos.x = 0;
            }
            pos.z = m_Camera.localPosition.z;
            m_Camera.transform.localPosition = pos;
        }

        public void SetCamerLuckOn(Transform obj)
        {
        }

        public enum DragType
        {
            /// <summary>
            /// Non makes UpdateMapDrag return at once; LimitMapToViewport clamps only for
            /// Horizontal.
            /// </summary>
            Non,
            Horizontal,
            Vertical,
            Free,
        }

        private List<Transform> m_PathNodes = new List<Transform>();
        private bool m_isDown;
        private Vector3 m_MovesV;                          //用户触控，移动的方向
        private Vector3 m_LastTouchPos;                        //地图最后一次触控点
        private Vector3 m_LastViewportPos = Vector3.zero;      //地图最后一次在屏幕中的位置，判断是否移动过地图
        private Transform m_LuckOnObject;                      //聚焦目标关卡
    }
}
