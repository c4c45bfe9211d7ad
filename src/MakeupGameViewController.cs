/*
 * Controls the main makeup scene: the container holding the main role, the role's animations and
 * body parts, and the handlers that CollisionTriggerTool drag tools call when they hover their
 * target. The handlers for steps one to four, and the photo button for step five, end by setting
 * the matching STEP flag on MakeupPageManager once and calling CheckLevelComplete(true). Repeating
 * a tool replays its effects without counting twice. Init fills sprites and material textures from
 * BasePageManager's loaded dictionaries, and OnDestroy calls ResetTex on the same material list.
 * Animated steps raise BlockLayer2 and drop it when done. PlayEndStory then runs a timed dialog
 * sequence that can be skipped straight to ShowLevelComplete.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;
using Bones2D;
using UnityEngine.Events;

namespace JALTARIO
{
    public class MakeupGameViewController : BaseView
    {
        [Space]
        public AudioClip bgm;
        /// <summary>
        /// Root that ZoomIn and ZoomOut scale and move; the main role is found under m_MainRole
        /// rather than through this.
        /// </summary>
        public Transform m_Container;
        public Transform m_MainRole;
        public Animator m_MainRoleAnimator;
        public SpriteRenderer m_CustonPaint;
        public SpriteRenderer m_CoffeeDecorate1;
        public SpriteRenderer m_CoffeeDecorate2;
        public SpriteRenderer m_CoffeeDecorate3;
        public SpriteRendererInfo[] m_SpriteRenddererList;
        public CustomMaterialInfo[] m_CustomMaterialInfoList;
        public Transform m_DrinkPos;
        /// <summary>
        /// Hover-call counter for the comb tool, raised and reset in OnTool3Hover.
        /// </summary>
        public int m_hoverHairTick;

        /// <summary>
        /// True until the first OnTool6Hover move completes; only that first completion calls
        /// ChangeSucker(0).
        /// </summary>
        bool m_IsFirstSetCap = true;

        /// <summary>
        /// Slides m_MainRole to local x 0 in 0.4 s with overshoot. A null anim leaves the animator
        /// state as it is. "cry" also activates the two objects under slots/yanlei, whose slot
        /// color OnTool5Hover later fades.
        /// </summary>
        public void ShowMainRole(string anim = null)
        {
			AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
            m_MainRole.DOLocalMoveX(0, 0.4f).SetEase(Ease.OutBack);
            if(anim != null)
            {
                m_MainRoleAnimator.Play(anim);
            }

            if(anim != null && anim == "cry")
            {
                var obj = m_MainRole.Find("slots/yanlei/yanlei");
                obj.gameObject.SetActive(true);
                obj = m_MainRole.Find("slots/yanlei/Collider");
                obj.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Must run after BasePageManager.loadedSprite and loadedTexture2D hold every ImageName and
        /// TextureName used here, since both are read by indexer with no check. SetCatchedTex is
        /// called before SetTexture on each material entry, and OnDestroy later calls ResetTex on
        /// the same list.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < m_SpriteRenddererList.Length; i++)
            {
                m_SpriteRenddererList[i].m_SpriteRenderer.sprite = BasePageManager.loadedSprite[m_SpriteRenddererList[i].ImageName];
            }

            for (int i = 0; i < m_CustomMaterialInfoList.Length; i++)
            {
                m_CustomMaterialInfoList[i].SetCatchedTex();
                m_CustomMaterialInfoList[i].SetTexture(BasePageManager.loadedTexture2D[m_CustomMaterialInfoList[i].TextureName]);
            }
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }

       
        /// <summary>
        /// Scale and position tween together over the same duration with OutQuart. For example,
        /// ZoomIn(2, (0,-300,0), 0.6) doubles the container while moving it to that local point in
        /// 0.6 s.
        /// </summary>
        public void ZoomIn(float scale,Vector3 endPos,float duration)
        {
            m_Container.DOScale(scale, duration).SetEase(Ease.OutQuart);
            m_Container.DOLocalMove(endPos, duration).SetEase(Ease.OutQuart);
        }

        /// <summary>
        /// Undoes any ZoomIn linearly in 0.4 s, back to scale 1 at the local origin.
        /// </summary>
        public void ZoomOut()
        {
            m_Container.DOScale(1, 0.4f).SetEase(Ease.Linear);
            m_Container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.Linear);
        }

        void OnDisable()
        {
        }
        void OnDestroy()
        {
            for (int i = 0; i < m_CustomMaterialInfoList.Length; i++)
            {
                m_CustomMaterialInfoList[i].ResetTex();
            }
        }

        /// <summary>
        /// Turns the tool off and moves it onto the collider in 0.4 s. It then restores the tool
        /// and opens the coffee decoration popup with the tool's transform. The step itself is only
        /// counted later, in Tool1Complete.
        /// </summary>
        public void OnTool1Hover(CollisionTriggerTool tool)
        {
			tool.HideDraggingTip();
			tool.enabled = false;
			tool.SetDragEnable(false);
            var s = DOTween.Sequence();
            s.Append(tool.drager.dragTarget.DOMove(tool.currentCollider.transform.position, 0.4f));
            s.Play();
            BlockLayer.Show("BlockLayer2");
            s.OnComplete(() =>
            {
                tool.enabled = true;
                tool.SetDragEnable(true);
                tool.drager.BackPosition();
                tool.drager.SetDefaultPosition();
                MakeupPageManager.Instance.uiController.ShowDecorateCoffeePopup(tool.transform);
				BlockLayer.Remove();
            });
            
        }

        /// <summary>
        /// Receives the three chosen decoration sprites. Decorations 1 and 2 are set back to full
        /// alpha because Tool1CompleteAnim fades them to zero, so without the reset a repeat run
        /// would start invisible.
        /// </summary>
        public void Tool1Complete(Sprite deco1,Sprite deco2,Sprite deco3)
        {
            BlockLayer.Show("BlockLayer2");
            m_CoffeeDecorate1.transform.parent.gameObject.SetActive(true);
            m_CoffeeDecorate1.sprite = deco1;
            m_CoffeeDecorate2.sprite = deco2;
            m_CoffeeDecorate3.sprite = deco3;
            m_CoffeeDecorate1.color = new Color(1, 1, 1, 1);
            m_CoffeeDecorate2.color = new Color(1, 1, 1, 1);
            StartCoroutine(Tool1CompleteAnim());
        }

        public IEnumerator Tool1CompleteAnim()
        {
			m_MainRoleAnimator.Play ("drink");
			AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Makeup/Drink");
            m_CoffeeDecorate1.DOFade(0, 1.8f);
            m_CoffeeDecorate2.DOFade(0, 1.8f);
			// The 3.2 s wait outlasts the 1.8 s fades, so the decoration parent is hidden only
			// after they finish.
			yield return new WaitForSeconds(3.2f);
            m_CoffeeDecorate1.transform.parent.gameObject.SetActive(false);

            MakeupPageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");

            if (!MakeupPageManager.Instance.STEP_1)
            {
                MakeupPageManager.Instance.STEP_1 = true;
                MakeupPageManager.Instance.CheckLevelComplete(true);
               
            }
			BlockLayer.Remove ();
        }

        public void OnTool2Hover(CollisionTriggerTool tool)
        {
			tool.HideDraggingTip();
			tool.enabled = false;
			tool.SetDragEnable(false);
            var s = DOTween.Sequence();
            s.Append(tool.drager.dragTarget.DOMove(tool.currentCollider.transform.position, 0.4f));
            s.Play();
            BlockLayer.Show("BlockLayer2");
            s.OnComplete(() =>
            {
				StartCoroutine(OnTool2HoverAnimation(tool));
            });
        }

        /// <summary>
        /// The drag target is hidden for 1.5 s during the doughnut animation. It is then returned
        /// to its default position and made draggable again, so the tool can be reused while STEP_2
        /// is set only once.
        /// </summary>
        public IEnumerator OnTool2HoverAnimation(CollisionTriggerTool tool)
        {
            tool.drager.dragTarget.gameObject.SetActive(false);
            m_MainRoleAnimator.Play("doughnut");
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Makeup/eat");
            yield return new WaitForSeconds(1.5f);
            tool.drager.dragTarget.gameObject.SetActive(true);
            tool.drager.BackPosition();
            tool.drager.SetDefaultPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;
            MakeupPageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");

            if (!MakeupPageManager.Instance.STEP_2)
            {
                MakeupPageManager.Instance.STEP_2 = true;
                MakeupPageManager.Instance.CheckLevelComplete(true);
               
            }
			BlockLayer.Remove ();
        }

        /// <summary>
        /// Works like OnTool1Hover, but after the move it shows the second sucker bar and plays a
        /// voice clip, and the tool stays usable afterwards.
        /// </summary>
        public void OnTool6Hover(CollisionTriggerTool tool)
        {
			tool.HideDraggingTip();
			tool.enabled = false;
			tool.SetDragEnable(false);
            var s = DOTween.Sequence();
            s.Append(tool.drager.dragTarget.DOMove(tool.currentCollider.transform.position, 0.4f));
            s.Play();
            BlockLayer.Show("BlockLayer2");
            s.OnComplete(() =>
            {
                MakeupPageManager.Instance.uiController.ShowSuckerSecondBar();
                AudioManager.Instance.PlaySoundEffect("Level_Makeup/vanessa14");
                tool.drager.BackPosition();
                tool.drager.SetDefaultPosition();
                tool.SetDragEnable(true);
                tool.enabled = true;
				BlockLayer.Remove ();

                if(m_IsFirstSetCap)
                {
                    ChangeSucker(0);
                    m_IsFirstSetCap = false;
                }
            });
            
        }

        /// <summary>
        /// Plays the stars effect plus one random pick from a three-clip praise list.
        /// </summary>
        public void ChangeSucker(int index)
        {
            AudioManager.Instance.PlaySoundEffect("Common/stars");
			string[] sounds = new string[]{
				"Common/nice",
				"Common/perfect",
				"Common/good_Job",
			};
			GamePageManager.gamePageInstance.SetSounds(sounds);
			GamePageManager.gamePageInstance.PlayRandomSound("default");
        }

        public void OnTool3Hover(CollisionTriggerTool tool)
        {
            // Counts hover calls, and completion comes after 180 of them. The counter starts over,
            // so combing again takes another 180. The STEP_3 guard keeps the level count at one.
            m_hoverHairTick++;
            tool.HideDraggingTip();
            // On the 180th call the comb sound is stopped and the tool is sent back. Tool3Complete
            // then waits 0.5 s under BlockLayer2 before swapping the hair.
            if (m_hoverHairTick >= 180)
            {
                m_hoverHairTick = 0;
                AudioManager.Instance.StopMusicByPath("JALTARIO/Common/comb_use");
                tool.drager.BackPosition();
                MakeupPageManager.Instance.quanpingParticle.Play();
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
                Tool3Complete();

            }
        }

        public void Tool3Complete()
        {
			BlockLayer.Show ("BlockLayer2");
            StartCoroutine(PlayTool3CompleteAnimation());
        }

        public IEnumerator PlayTool3CompleteAnimation()
        {
            yield return new WaitForSeconds(0.5f);
            ChangeHair();
            MakeupPageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");

            if (!MakeupPageManager.Instance.STEP_3)
            {
                MakeupPageManager.Instance.STEP_3 = true;
                MakeupPageManager.Instance.CheckLevelComplete(true);
               
            }
			BlockLayer.Remove ();
        }

        /// <summary>
        /// Deactivates hair1 and activates hair2 under slots/hair2; both children must exist, or
        /// Find returns null and the call throws.
        /// </summary>
        public void ChangeHair()
        {
            m_MainRole.Find ("slots/hair2/hair1").gameObject.SetActive(false);
            m_MainRole.Find ("slots/hair2/hair2").gameObject.SetActive(true);
        }

        public void OnTool4Hover(CollisionTriggerTool tool)
        {
			tool.HideDraggingTip();
			tool.enabled = false;
			tool.SetDragEnable(false);
			BlockLayer.Show ("BlockLayer2");
            StartCoroutine(PlayTool4HoverAnim(tool));
        }

        /// <summary>
        /// Zui4 is made visible at alpha 0 and fades to full over 1 s after a 0.4 s delay.
        /// Meanwhile the target visits Pos1 to Pos5 at 0.4 s each, 2 s in total. Afterwards the
        /// component is re-enabled but dragging stays off, so this tool cannot be dragged again.
        /// </summary>
        IEnumerator PlayTool4HoverAnim(CollisionTriggerTool tool)
        {
			var target = tool.drager.dragTarget;
			var mouth = m_MainRole.Find ("slots/zui0/Zui4");
			mouth.gameObject.SetActive (true);
			mouth.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			mouth.GetComponent<SpriteRenderer>().DOFade (1, 1).SetDelay(0.4f);

            for (int i = 1; i <= 5; i++)
            {
                var pos = tool.currentCollider.transform.Find("Pos" + i);
                target.DOMove(pos.position, 0.4f);
                yield return new WaitForSeconds(0.4f);
            }

			Tool4Complete ();

            tool.enabled = true;
            tool.SetDragEnable(false);
            tool.drager.BackPosition();
			BlockLayer.Remove ();
        }

        /// <summary>
        /// Also called from MakeRingPopup once that popup closes, so step four can be reached from
        /// either place.
        /// </summary>
        public void Tool4Complete()
        {
			BlockLayer.Show("BlockLayer2");
            StartCoroutine(Tool4CompleteAnim());
        }
        
        public IEnumerator Tool4CompleteAnim()
        {
            // Waiting for end of frame puts the particles and the sound one frame after the call.
            yield return new WaitForEndOfFrame();

            MakeupPageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");

            if (!MakeupPageManager.Instance.STEP_4)
            {
                MakeupPageManager.Instance.STEP_4 = true;
                MakeupPageManager.Instance.CheckLevelComplete(true);
                
            }

			BlockLayer.Remove ();
        }

        /// <summary>
        /// Each call takes 0.01 off the alpha of the slots/yanlei slot, so from full opacity about
        /// 100 calls reach zero. The alpha is then clamped at 0, dragging is turned off and the
        /// level-complete coroutine starts.
        /// </summary>
        public void OnTool5Hover(CollisionTriggerTool tool)
        {
			tool.HideDraggingTip();
            var slot = m_MainRole.Find("slots/yanlei").GetComponent<Slot>();
            var color = slot.color;
            color.a -= 0.01f;
            if (color.a <= 0)
            {
                color.a = 0;
				BlockLayer.Show ("BlockLayer2");
                StartCoroutine(PlayTool5HoverAnim(tool));
                tool.SetDragEnable(false);
                tool.drager.BackPosition();
            }
            slot.color = color;
        }

        IEnumerator PlayTool5HoverAnim(CollisionTriggerTool tool)
        {
			AudioManager.Instance.StopMusicByPath("JALTARIO/Common/comb_use");
            MakeupPageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            yield return new WaitForSeconds(0.5f);
            // ShowLevelComplete is started on MakeupPageManager, so it runs on that object and
            // this component's StopAllCoroutines does not stop it.
            MakeupPageManager.Instance.StartCoroutine(MakeupPageManager.Instance.ShowLevelComplete());
			BlockLayer.Remove ();
        }

        public void OnClickTakePhoto()
        {
			BlockLayer.Show ("BlockLayer2");
			StartCoroutine(PlayTakePhotoAnim());
        }

        /// <summary>
        /// The flash, sound and particles at the world origin all play at once. After 3.5 s the
        /// photo UI is swapped for the normal buttons and bars and the view zooms out. The 0.6 s
        /// wait outlasts ZoomOut's 0.4 s tween, so STEP_5 is counted, once, after the zoom settles.
        /// </summary>
        IEnumerator PlayTakePhotoAnim()
        {
            MakeupPageManager.Instance.uiController.FlashScreen(0f, 0.4f);

            AudioManager.Instance.PlaySoundEffect("Level_Makeup/camera4");
            MakeupPageManager.Instance.quanpingsmallParticle.transform.position = Vector3.zero;
            MakeupPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny");
            yield return new WaitForSeconds(3.5f);
            MakeupPageManager.Instance.uiController.HideTakePhotoBtn();
            MakeupPageManager.Instance.uiController.HideTakePhotoBg();
            MakeupPageManager.Instance.uiController.ShowProgressBtn();
            MakeupPageManager.Instance.uiController.ShowBtns();
            MakeupPageManager.Instance.uiController.ShowFristBar();
            BlockLayer.Remove();
            ZoomOut();
            yield return new WaitForSeconds(0.6f);
            if (!MakeupPageManager.Instance.STEP_5)
            {
               
                MakeupPageManager.Instance.quanpingParticle.Play();
                MakeupPageManager.Instance.STEP_5 = true;
                MakeupPageManager.Instance.CheckLevelComplete(true);
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            }
        }

        public void StartEndStory()
        {
            StartCoroutine(PlayEndStory());
        }

        public void OnSkipClick()
        {
            // StopAllCoroutines ends PlayEndStory and any other coroutine started on this
            // component, and animator speed 0 freezes the role in place. The level-complete
            // coroutine is hosted on MakeupPageManager, so it survives the stop.
            StopAllCoroutines();
            MakeupPageManager.Instance.uiController.HideSkipBtn();
            m_MainRoleAnimator.speed = 0;
            DialogManager.Instance.HideAll();
            MakeupPageManager.Instance.StartCoroutine(MakeupPageManager.Instance.ShowLevelComplete());
        }

        /// <summary>
        /// Timeline from the start: dialogs 0 to 12 play in order up to 54.8 s, with entries 3, 4,
        /// 5 and 12 sent through ChangeText rather than ShowDialog. The magic sound plays at 64.8 s
        /// and StartMakeup2 runs at 75.4 s.
        /// </summary>
        public IEnumerator PlayEndStory()
        {
            yield return new WaitForSeconds(1.5f);
            // OnSkipClick is handed to the skip button only here, so skipping becomes possible 1.5
            // s into the story.
            MakeupPageManager.Instance.uiController.ShowSkipBtn(OnSkipClick);
            DialogManager.GetInstance().SetActive(true);
            DialogManager.GetInstance().ShowDialog(0);

            yield return new WaitForSeconds(3.4f);
            DialogManager.GetInstance().ShowDialog(1);

            yield return new WaitForSeconds(1.4f);
            DialogManager.GetInstance().ShowDialog(2);

            yield return new WaitForSeconds(3.2f);
            DialogManager.GetInstance().ChangeText(3);

            yield return new WaitForSeconds(4f);
            DialogManager.GetInstance().ChangeText(4);

            yield return new WaitForSeconds(4f);
            DialogManager.GetInstance().ChangeText(5);

            yield return new WaitForSeconds(3f);
            DialogManager.GetInstance().ShowDialog(6);

            yield return new WaitForSeconds(3.2f);
            DialogManager.GetInstance().ShowDialog(7);

            yield return new WaitForSeconds(5f);
            DialogManager.GetInstance().ShowDialog(8);

            yield return new WaitForSeconds(5.2f);
            DialogManager.GetInstance().ShowDialog(9);

            yield return new WaitForSeconds(4.7f);
            DialogManager.GetInstance().ShowDialog(10);

            yield return new WaitForSeconds(10.2f);
            DialogManager.GetInstance().ShowDialog(11);

            yield return new WaitForSeconds(6f);
            DialogManager.GetInstance().ChangeText(12);
            yield return new WaitForSeconds(6f);
            yield return new WaitForSeconds(4f);
            AudioManager.Instance.PlaySoundEffect("Level_Makeup/magicpower");
            yield return new WaitForSeconds(10.6f);
            MakeupPageManager.Instance.StartMakeup2();
            
        }
    }
}
