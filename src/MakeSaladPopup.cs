/*
 * Runs a salad-making popup as a chain of drag-and-drop steps. The knife slides in on show and is
 * dragged onto a cucumber, then a tomato; each cut piece is then dragged into the salad, and
 * dropping the tomato swaps the knife for the decoration panel. OnCuteItemHover and OnItemHover
 * each start a coroutine that plays the animation, updates which objects are active and moves the
 * hand tip to the next step. Pressing OK closes the popup and hands m_SaladRoot to the dining-room
 * view controller.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.Events;

namespace JALTARIO
{
    public class MakeSaladPopup : BasePopUp
    {
        [Space]
        public Transform m_CloseBtn;
        public Transform m_OkBtn;
        public RectTransform secondContent;
        public ImageInfo[] m_ImageList;
        public RectTransform handTip;
        public Animator m_CuteAnimator;
        /// <summary>
        /// Slides in when the popup is shown; after the cucumber piece is placed, its
        /// CollisionTriggerTool is retargeted at the tomato.
        /// </summary>
        public RectTransform m_Knife;
        /// <summary>
        /// Decoration panel, kept hidden until the tomato piece is placed.
        /// </summary>
        public RectTransform m_DecoRoot;
        public RectTransform m_SaladRoot;

        void Awake()
        {
        }

        protected override void OnUnlockContents()
        {
        }

        protected override IEnumerator Start()
        {
            return base.Start();
        }

        protected override void OnStart()
        {
            base.OnStart();
            GamePageManager.gamePageInstance.ResetSoundRandCount("default");
            for (var i = 0; i < m_ImageList.Length; i++)
            {
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].ImageName];
            }
        }

        /// <summary>
        /// The hand tip runs from (47,-286) to (156,183), the same path used again when the tomato
        /// is ready to cut.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
			m_Knife.gameObject.SetActive(true);
			m_Knife.DOAnchorPosX(0, 0.5f).SetEase(Ease.OutBack);
			ShowTips (new Vector2(47,-286), new Vector2(156,183));
        }

        public void OnOkClick()
		{		
            m_OkBtn.gameObject.SetActive(false);
            Close();
			AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_DiningRoom/delicious");
			// The listener is added after Close() and after the sound starts, so OnTool3Complete
			// gets the finished salad only when onCloseEvent fires.
			onCloseEvent.AddListener(()=>{
				DiningRoomPageManager.Instance.viewController.OnTool3Complete (m_SaladRoot);
			});
		}

        protected override void OnClose()
        {
            base.OnClose();
        }


        /// <summary>
        /// Called when the knife reaches a vegetable. Dragging and the tool are turned off until
        /// the cutting coroutine gives them back.
        /// </summary>
        public void OnCuteItemHover(CollisionTriggerTool tool)
        {
            BlockLayer.Show("BlockLayer2");
            tool.HideDraggingTip();
            tool.enabled = false;
            tool.SetDragEnable(false);
            StartCoroutine(PlayCuteItemHoverAnim(tool));
        }

        /// <summary>
        /// A collider whose name contains "Cuke" plays the 3.1 s cucumber cut; any other collider
        /// plays the 1.3 s tomato cut. Either way the knife is shown again and snapped back, and
        /// dragging resumes 0.8 s later.
        /// </summary>
        IEnumerator PlayCuteItemHoverAnim(CollisionTriggerTool tool)
        {
            
            // Snaps the dragged knife onto the vegetable over 0.4 s, then hides it while the
            // animator shows the chopping.
            tool.drager.dragTarget.DOMove(tool.currentCollider.transform.position, 0.4f);
            yield return new WaitForSeconds(0.4f);
            tool.drager.dragTarget.gameObject.SetActive(false);
            if (tool.currentCollider.name.IndexOf("Cuke") != -1)
            {
                m_CuteAnimator.Play("cuke");
				AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_DiningRoom/Chopping Vegetables2");
                yield return new WaitForSeconds(3.1f);
            
                tool.drager.dragTarget.gameObject.SetActive(true);
                tool.enabled = true;
                tool.drager.BackPosition();
                yield return new WaitForSeconds(0.8f);
                tool.SetDragEnable(true);
                // Shows the cut cucumber piece so it can be dragged into the salad next.
                container.Find("CutCuke/Cut").gameObject.SetActive(true);
				ShowTips (new Vector2(-7,47), new Vector2(-51,260));
            }
            else
            {
                m_CuteAnimator.Play("tomato");
				AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_DiningRoom/Chopping Vegetables2");
                yield return new WaitForSeconds(1.3f);
           
                tool.drager.dragTarget.gameObject.SetActive(true);
                tool.enabled = true;
                tool.drager.BackPosition();
                yield return new WaitForSeconds(0.8f);
                tool.SetDragEnable(true);
                container.Find("CutTomato/Cut").gameObject.SetActive(true);
				ShowTips (new Vector2(-7,47), new Vector2(-51,260));
            }
            // Hides the animator and the whole vegetable the knife hit, then removes the block
            // layer shown in OnCuteItemHover.
            m_CuteAnimator.gameObject.SetActive(false);
            tool.currentCollider.transform.parent.gameObject.SetActive(false);
            BlockLayer.Remove();
        }

        /// <summary>
        /// Same entry as OnCuteItemHover, for pieces and decorations dropped on the salad.
        /// </summary>
        public void OnItemHover(CollisionTriggerTool tool)
        {
            BlockLayer.Show("BlockLayer2");
            tool.HideDraggingTip();
            tool.enabled = false;
            tool.SetDragEnable(false);
            StartCoroutine(PlayItemHoverAnim(tool));
        }

		public void OnDecoStartDrag()
		{
            GamePageManager.gamePageInstance.SetSounds(new string[]
            {
                "Common/cool",
                "Common/nice",
                "Common/good_job"
            });
            GamePageManager.gamePageInstance.PlayRandomSound("default");
		}

        /// <summary>
        /// Branches on the drop. The cucumber piece readies the tomato, the tomato piece ends
        /// cutting and opens decorations, and Deco1 to Deco4 stamp a copy and return to their slot.
        /// Each drop moves the dragged object onto the target, plays the particle effect and hides
        /// the dragged object.
        /// </summary>
        IEnumerator PlayItemHoverAnim(CollisionTriggerTool tool)
        {
            
            tool.drager.dragTarget.DOMove(tool.currentCollider.transform.position, 0.4f);
            yield return new WaitForSeconds(0.4f);
            tool.drager.dragTarget.gameObject.SetActive(false);
            DiningRoomPageManager.Instance.quanpingsmallParticle.transform.position = tool.currentCollider.transform.position;
            DiningRoomPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny");
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_DiningRoom/put_cart");
            if (tool.drager.dragTarget.name == "Cuke")
            {
                tool.currentCollider.transform.parent.Find("Cuke").gameObject.SetActive(true);
                container.Find("CutCuke/Cut").gameObject.SetActive(false);
                container.Find("CutTomato/Good").gameObject.SetActive(true);
                // Points the knife's trigger at the tomato that is now uncut, so the next hover
                // goes to the tomato branch.
                m_Knife.GetComponent<CollisionTriggerTool>().SetCollider(container.Find("CutTomato/Good"));
                yield return new WaitForSeconds(0.8f);
                Vector3 oldPos = m_CuteAnimator.transform.localPosition;
                // Moves the animator to x = -350 so it can ease back to its old x and slide the
                // tomato in.
                m_CuteAnimator.transform.localPosition=new Vector3(-350,oldPos.y,oldPos.z);
                m_CuteAnimator.gameObject.SetActive(true);
                m_CuteAnimator.Play("tomato_idle");
                m_CuteAnimator.transform.DOLocalMoveX(oldPos.x,0.5f).SetEase(Ease.OutBack);
			    AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_DiningRoom/put_cart");
                yield return new WaitForSeconds(0.5f);
				ShowTips (new Vector2(47,-286), new Vector2(156,183));
            }
            else if (tool.drager.dragTarget.name == "Tomato")
            {
                tool.currentCollider.transform.parent.Find("Tomato").gameObject.SetActive(true);
                container.Find("CutTomato/Cut").gameObject.SetActive(false);
                yield return new WaitForSeconds(0.8f);
                m_CuteAnimator.gameObject.SetActive(false);
                // Slides the knife off to x = -500 and deactivates it once the tween is done.
                m_Knife.DOLocalMoveX(-500,0.5f).OnComplete(()=>{
                    m_Knife.transform.gameObject.SetActive(false);
                });
			    AudioManager.Instance.PlaySoundEffect("JALTARIO/Common/person_flavor");
				m_DecoRoot.transform.gameObject.SetActive(true);
                m_DecoRoot.DOAnchorPosX(0,0.5f).SetEase(Ease.OutBack);
                // Raises the salad to (0,270) to make room for the decoration panel as it slides
                // in.
                m_SaladRoot.DOAnchorPos(new Vector2(0,270),0.5f);
                yield return new WaitForSeconds(0.5f);
            }
            else if (tool.transform.name == "Deco1" || tool.transform.name == "Deco2" || tool.transform.name == "Deco3" || tool.transform.name == "Deco4")
            {
                // Activates the child of the drop target that has the same name as the decoration.
                // Repeat drops of one decoration re-activate that same child.
                tool.currentCollider.transform.parent.Find(tool.transform.name).gameObject.SetActive(true);
                tool.drager.BackPosition();
                tool.SetDefauleSprite();
                tool.enabled = true;
                tool.SetDragEnable(true);
                tool.drager.dragTarget.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.5f);
                // Once any decoration is placed, the close button is swapped for OK.
                m_CloseBtn.gameObject.SetActive(false);
                m_OkBtn.gameObject.SetActive(true);
            }
            BlockLayer.Remove();
        }

		/// <summary>
		/// Loops the hand from startPos to endPos every 2 s without end (-1 loops, Restart). Does
		/// nothing if handTip is not set.
		/// </summary>
		public void ShowTips(Vector2 startPos,Vector2 endPos)
        {
            if (handTip)
            {
                handTip.gameObject.SetActive(true);
                handTip.anchoredPosition = startPos;
                handTip.DOAnchorPos(endPos, 2).SetLoops(-1, LoopType.Restart);
            }
        }
        public void HideTips()
        {
            if (handTip)
            {
                // Kills the endless loop tween before hiding the hand.
                handTip.DOKill();
                handTip.gameObject.SetActive(false);
            }
        }
    }
}
