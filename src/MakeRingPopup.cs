/*
 * Runs a three-stage ring-making popup in which each stage ends when a drag tool reaches its
 * collider, after which that tool's panel slides out and the next one slides in. Stage one fades
 * an Image a little on every hover call. Stage two plays a fixed tapping animation and swaps the
 * ring sprite. Stage three sweeps the tool along ten points while m_Word fades in. When the last
 * stage ends, the popup closes and hands completion to the game view's Tool4Complete. Animated
 * stages keep BlockLayer2 up until they finish, and the shared default sound randomizer is reset
 * on start and on close.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;

namespace JALTARIO
{
	public class MakeRingPopup : BasePopUp
	{
		[Space]
		public RectTransform secondContent;
        /// <summary>
        /// Tool panels in stage order; the hover handlers show and hide indexes 0, 1 and 2, so at
        /// least three entries are needed.
        /// </summary>
        public RectTransform[] m_ToolList;
        /// <summary>
        /// Each entry's m_ImageName is read from loadedSprite by indexer with no check, so every
        /// name must already be loaded when OnStart runs.
        /// </summary>
        public ImageInfo[] m_ImageList;
        public RectTransform handTip;
		public Image m_Ring;
		public Image m_Word;
        Texture2D m_ScreenTexture;
        void Awake()
        {
	    }
		
		protected override void OnUnlockContents()
		{
    	}
		
		protected override IEnumerator Start()
		{
			return base.Start ();
		}

        protected override void OnStart()
        {
			base.OnStart();
			GamePageManager.gamePageInstance.ResetSoundRandCount("default");
            for (int i = 0; i < m_ImageList.Length; i++)
            {
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].m_ImageName];
            }
        }
		
		protected override void OnShow()
		{
			base.OnShow();
            // Only the first tool is brought in here; the stage handlers bring in the later tools
            // as each stage ends.
            ShowTool(0);
		}

        public override void Close()
        {
            
            base.Close();
            
            
        }

        protected override void OnClose()
        {
            base.OnClose();
			GamePageManager.gamePageInstance.ResetSoundRandCount("default");
		}

        IEnumerator Finish()
        {
            // After a 0.5 s pause the popup closes. Tool4Complete is reached through onCloseEvent,
            // and only when MakeupPageManager.Instance exists.
            yield return new WaitForSeconds(0.5f);
            Close();
            onCloseEvent.AddListener(() => {
                if (MakeupPageManager.Instance)
                    MakeupPageManager.Instance.gameViewController.Tool4Complete();
            });
            BlockLayer.Remove();
        }

        public void OnTool1Hover(CollisionTriggerTool tool)
        {
            tool.HideDraggingTip();
            // The faded Image sits on the collider's parent, not on the collider. Each call takes
            // 0.01 off its alpha, so from full opacity about 90 calls reach the 0.1 threshold. At
            // that point the alpha is forced to 0 and stage two's tool slides in.
            var tarnish = tool.currentCollider.transform.parent.GetComponent<Image>();
            var color = tarnish.color;
            color.a = color.a - 0.01f;
            if (color.a <= 0.1f)
            {
                GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = tool.currentCollider.transform.position;
                GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny");
                tool.enabled = false;
                tool.SetDragEnable(false);
                color.a = 0f;
                ShowTool(1);
                HideTool(0);
            }
            tarnish.color = color;
        }

        public void OnTool2Hover(CollisionTriggerTool tool)
        {
			string[] sounds = new string[]{
				"Common/great",
				"Common/nice",
				"Common/good_job",
				"Common/perfect",
				"Common/satisfying",
				"Common/stunning",
			};
			// The praise list is installed before PlayRandomSound, so the random pick comes from
			// these six clips.
			GamePageManager.gamePageInstance.SetSounds(sounds);
			GamePageManager.gamePageInstance.PlayRandomSound("default");
			tool.SetDragEnable(false);
            tool.enabled = false;
			// BlockLayer2 stays up for the whole PlayTool2HoverAnim coroutine and is removed at
			// its end.
			BlockLayer.Show("BlockLayer2");
            StartCoroutine(PlayTool2HoverAnim(tool));
        }
		
		/// <summary>
		/// For each point there is a 0.3 s move, then six rotations alternating between +20 and -20
		/// degrees with three hit sounds, 1.7 s in all. Five points plus the opening 0.5 s wait
		/// make 9 s. The collider needs children P1 to P5, since Find returns null for a missing
		/// name.
		/// </summary>
		public IEnumerator PlayTool2HoverAnim(CollisionTriggerTool tool)
		{
			yield return new WaitForSeconds(0.5f);
			
			for (int i = 1; i <= 5;i++)
			{
				var point = tool.currentCollider.transform.Find ("P" + i);
				tool.drager.dragTarget.DOMove (point.position,0.3f);
				yield return new WaitForSeconds (0.3f);
				tool.drager.dragTarget.DOLocalRotate (new Vector3 (0, 0, 20), 0.2f);
				yield return new WaitForSeconds (0.2f);
				AudioManager.Instance.PlaySoundEffect("Level_Makeup/hit");
				tool.drager.dragTarget.DOLocalRotate (new Vector3 (0, 0, -20), 0.2f);
				yield return new WaitForSeconds (0.2f);
				tool.drager.dragTarget.DOLocalRotate (new Vector3 (0, 0, 20), 0.3f);
				yield return new WaitForSeconds (0.3f);
				AudioManager.Instance.PlaySoundEffect("Level_Makeup/hit");
				tool.drager.dragTarget.DOLocalRotate (new Vector3 (0, 0, -20), 0.2f);
				yield return new WaitForSeconds (0.2f);
				tool.drager.dragTarget.DOLocalRotate (new Vector3 (0, 0, 20), 0.3f);
				yield return new WaitForSeconds (0.3f);
				AudioManager.Instance.PlaySoundEffect("Level_Makeup/hit");
				tool.drager.dragTarget.DOLocalRotate (new Vector3 (0, 0, -20), 0.2f);
				yield return new WaitForSeconds (0.2f);
	
			}
            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = tool.currentCollider.transform.position;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny");

			var path = "Level_Makeup/MakeRingPopup/ring2.png";
			// The new ring sprite is loaded in its own coroutine, so the tool swap below does not
			// wait for it.
			StartCoroutine (LoadSpriteAndReplace (path, m_Ring));

            ShowTool(2);
			HideTool(1);
			BlockLayer.Remove ();
		}
		
		public void OnTool3Hover(CollisionTriggerTool tool)
		{
			string[] sounds = new string[]{
				"Common/great",
				"Common/nice",
				"Common/good_job",
				"Common/perfect",
				"Common/satisfying",
				"Common/stunning",
			};
			GamePageManager.gamePageInstance.SetSounds(sounds);
			GamePageManager.gamePageInstance.PlayRandomSound("default");
			tool.SetDragEnable(false);
			tool.enabled = false;
			BlockLayer.Show("BlockLayer2");

			// Ten 0.3 s moves through P1 to P10 run back to back, 3 s in all. Meanwhile m_Word
			// fades over 4 s, so the word is still fading when the sequence ends. The looping
			// screw sound is stopped in OnComplete.
			Sequence s = DOTween.Sequence ();
			AudioManager.Instance.PlayMusic("Level_Makeup/screw",1f,true,false,true);
			
			for (int i = 1; i <= 10;i++)
			{
				var point = tool.currentCollider.transform.Find ("P" + i);
				s.Append(tool.drager.dragTarget.DOMove (point.position,0.3f));
			}
			s.Play ();
			
			m_Word.DOFade (1, 4);
			
			s.OnComplete (() => { 
                GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = tool.currentCollider.transform.position;
                GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny");
                AudioManager.Instance.StopMusicByPath ("Level_Makeup/screw");
				HideTool(2);
				BlockLayer.Remove ();
                StartCoroutine(Finish());
			});
		}

		public void HideTool(int index)
		{
			// Slides the panel to anchored x -450 over 0.4 s; OutBack overshoots past the end
			// before settling.
			m_ToolList[index].DOAnchorPosX(-450, 0.4f).SetEase(Ease.OutBack);
		}
		
		public void ShowTool(int index)
		{
			// Brings the panel back to anchored x 0 with the same duration and ease as HideTool.
			m_ToolList[index].DOAnchorPosX(0, 0.4f).SetEase(Ease.OutBack);
		}
	
	}
}
