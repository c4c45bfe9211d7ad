/*
 * Runs a wire-connecting popup in which each draggable line on the left is pulled to its matching
 * hole. Update draws each line from a per-line state. State 0 hides its LineRenderer. State 1
 * stretches it from the line to the pointer while the mouse button is held. State 2 draws it once
 * from the line to its first collider and then moves to 3, which leaves it fixed. OnLineHove and
 * OnWireHoverHole add to one shared counter. The seventh connection blocks input and runs
 * Complete, which plays effects, registers the tool-5 completion, hides the drawn lines and
 * closes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

namespace JALTARIO
{
    /// <summary>
    /// 连线
    /// </summary>
    public class ConnectLinePopup : BasePopUp
    {
        /// <summary>
        /// Connections made so far by either drop handler. In OnWireHoverHole a count of 4 plays a
        /// cheer sound, and in both handlers 7 ends the game.
        /// </summary>
        private int m_count;
        public RectTransform handTip;

        [Space]
        public ImageInfo[] m_ImageList;
        public CollisionTriggerTool[] m_Line; //左侧可拖拽的每根线
        private int[] m_LineState; // 0默认状态， 1拖拽状态，2进入右侧圆孔状态，配合Update实现拖拽效果，3拖拽成功状态
        private LineRenderer[] m_LineRenderer; //可拖拽的每根线
        private int[] m_TargetIndex = new int[] { 9, 10, 12, 8, 14, 11, 13, 4, 1, 2, 6, 3, 7, 5 }; //每根线根据顺序对应的圆孔编号
        public Material m_LineMat;

        private void Awake()
        {
            m_LineState = new int[m_Line.Length];
            m_LineRenderer = new LineRenderer[m_Line.Length];
            for (int i = 0; i < m_Line.Length; i++)
            {
                m_LineRenderer[i] = container.Find("LinesRender/LineRender" + (i + 1)).GetComponent<LineRenderer>();
                // Puts every line on the UI sorting layer at order 1.
                m_LineRenderer[i].sortingLayerName = "UI";
                m_LineRenderer[i].sortingOrder = 1;
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            StartCoroutine(Init());

            AudioManager.Instance.PlaySoundEffect("Level_Party/fixit", 1, 0, true);

            for (int i = 0; i < m_ImageList.Length; i++)
            {
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].ImageName];
            }
        }

        IEnumerator Init()
        {
            // Waits until the end of the frame, then starts the hand hint, which loops from its
            // start to (103, 32) every second.
            yield return new WaitForEndOfFrame();

            if (handTip)
            {
                handTip.gameObject.SetActive(true);
                handTip.DOAnchorPos(new Vector2(103, 32), 1).SetLoops(-1, LoopType.Restart);
            }
        }

        public void OnToolBack(RectTransform trans)
        {
            // Running tweens are killed and scale is reset first, so repeated returns don't stack
            // punches. The scale is set back to one when the punch ends.
            trans.DOKill();
            trans.localScale = Vector3.one;
            trans.DOPunchScale(Vector3.one * 0.1f, 1f, 5, 0.2f).OnComplete(() =>
            {
                trans.localScale = Vector3.one;
            });
        }

        // 放下线
        public void OnWireHoverHole(CollisionTriggerTool tool)
        {
            // The wired image is a sibling named after the tool plus "_1". It is enabled only once
            // its sprite has loaded.
            Image wire = tool.transform.parent.Find(tool.name + "_1").GetComponent<Image>();
            StartCoroutine(LoadSpriteAndReplace("Level_Party/wire/wire" + tool.name + ".png", wire, (obj) =>
            {
                wire.enabled = true;
                AudioManager.Instance.PlaySoundEffect("Home/Welding", 1, 0, true);
            }));

            CurePageManager.Instance.togetherParticle.transform.position = tool.currentCollider.transform.position;
            CurePageManager.Instance.togetherParticle.Play();
            // The tool object is destroyed right after its collider's position is read for the
            // particle.
            Destroy(tool.gameObject);
            m_count++;
            if (m_count == 4)
            {
                AudioManager.Instance.PlaySoundEffect("Common/nice", 1, 0, true);
            }
            if (m_count == 7)
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(Complete());
            }
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        IEnumerator Complete()
        {
            yield return new WaitForSeconds(0.5f);
            CurePageManager.Instance.quanpingsmallParticle.transform.position = (Vector3.up) * 0.5f;
            CurePageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/theStarsFlash", 1, 0, true);
            yield return new WaitForSeconds(1.5f);
            BlockLayer.Remove(0);
            onCloseEvent.AddListener(() => {
                CurePageManager.Instance.viewController.OnTool5Complete();
            });
            // Hides the parent of the line renderers, which holds all drawn lines, before closing.
            m_LineRenderer[0].transform.parent.gameObject.SetActive(false);
            Close();
        }

        /// <summary>
        /// 点击关闭
        /// </summary>
        public void OnCloseClick()
        {
            Close();
            m_LineRenderer[0].transform.parent.gameObject.SetActive(false);
        }

        //======================= 线的拖拽效果

        // 开始拖拽
        public void OnStartDragLine(CollisionTriggerTool tool)
        {
            // The text after the first underscore in the object's name is a 1-based number, so a
            // name ending in _3 gives index 2. If that part is not a number, int.Parse throws.
            int id = int.Parse(tool.gameObject.name.Split('_')[1]) - 1;
            m_LineState[id] = 1;
        }

        // 放开线，回初始状态
        public void OnEndDragLine(CollisionTriggerTool tool)
        {
            int id = int.Parse(tool.gameObject.name.Split('_')[1]) - 1;
            m_LineState[id] = 0;
        }

        // 线放入指定圆孔
        public void OnLineHove(CollisionTriggerTool tool)
        {
            int id = int.Parse(tool.gameObject.name.Split('_')[1]) - 1;
            m_LineState[id] = 2;

            // Switches off the hole so it can't take another line, and stops this line being
            // dragged further.
            tool.currentCollider.gameObject.SetActive(false);
            tool.SetDragEnable(false);
            CurePageManager.Instance.togetherParticle.transform.position = tool.currentCollider.transform.position;
            CurePageManager.Instance.togetherParticle.Play();

            // m_TargetIndex maps the line's index to a hole number, and the sibling named Line_
            // plus that number is destroyed. For example, index 0 removes Line_9.
            int index = m_TargetIndex[id];
            tool.dragingParticle.Stop();
            tool.HideDraggingTip();
            GameObject.Destroy(tool.transform.parent.Find("Line_" + index).gameObject);

            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/pencil", 1, 0, true);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Cure/Bell", 1, 0, true);

            m_count++;
            if (m_count == 7)
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(Complete());
            }
        }

        // 线本身的拖拽效果和边界值获取
        public void Update()
        {
            for (int i = 0; i < m_Line.Length; i++)
            {
                if (m_LineState[i] == 0)
                {
                    if (m_LineRenderer[i].gameObject.activeSelf)
                    {
                        m_LineRenderer[i].gameObject.SetActive(false);
                    }
                }
                else if (m_LineState[i] == 1)
                {
                    // The line follows the pointer only while the left button is down. After
                    // release it keeps its last shape until OnEndDragLine sets the state back to
                    // 0.
                    if (Input.GetMouseButton(0))
                    {
                        // 穿过四个UI层，算出的是世界坐标
                        Vector3[] pos = new Vector3[2];
                        pos[0] = m_Line[i].transform.position;
                        // The pointer is turned into world space and given the line start's z, so
                        // both ends lie in one plane.
                        pos[1] = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        pos[1].z = pos[0].z;
                        m_LineRenderer[i].SetPositions(pos);
                        m_LineRenderer[i].gameObject.SetActive(true);
                    }
                }
                else if (m_LineState[i] == 2)
                {
                    // 线端点的获取
                    Vector3[] pos = new Vector3[2];
                    pos[0] = m_Line[i].transform.position;
                    pos[1] = m_Line[i].colliders[0].transform.position;
                    pos[1].z = pos[0].z;
                    m_LineRenderer[i].SetPositions(pos);
                    m_LineRenderer[i].gameObject.SetActive(true);
                    // No branch handles state 3, so Update leaves the line alone and it stays
                    // drawn to the hole.
                    m_LineState[i] = 3;
                }
            }
        }


        /// <summary>
        /// Builds a two-point LineRenderer at the origin with m_LineMat, Tile texture mode, UI
        /// sorting and a width of 0.1. A null parent leaves the new object at the scene root.
        /// </summary>
        public LineRenderer AddLineRenderer(Transform parent)
        {
            GameObject obj = new GameObject();
            if (parent != null)
            {
                obj.transform.SetParent(parent);
            }
            obj.AddComponent<LineRenderer>();

            LineRenderer render = obj.GetComponent<LineRenderer>();
            render.material = m_LineMat;
            render.textureMode = LineTextureMode.Stretch;
            render.material.SetTextureScale("_MainTex", new Vector2(1f, 1f));
            render.sortingLayerName = "UI";
            render.sortingOrder = 1;
            render.textureMode = LineTextureMode.Tile;

            Vector3[] pos = new Vector3[2];
            pos[0] = Vector3.zero;
            pos[1] = Vector3.zero;
            render.positionCount = pos.Length;
            render.SetPositions(pos);

            render.endWidth = 0.1f;
            render.startWidth = 0.1f;

            return render;
        }
    }
}
