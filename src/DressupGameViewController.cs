/*
 * Drives the dress-up scene's tool interactions, camera-style zooming and closing story. Each
 * Hover handler runs when a dragged tool reaches its target. It disables the tool, shows a block
 * layer and plays a tween or coroutine, and most of them then return the tool and remove the block
 * layer. Finishing a step sets the matching STEP flag on DressupPageManager once and calls
 * CheckLevelComplete. OnTool5Complete sets all five flags. Init fills sprites and textures from
 * BasePageManager's loaded assets by name. OnDestroy calls ResetTex on the same material entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace JALTARIO
{

    public class DressupGameViewController : BaseView
    {
        [Space]
        public AudioClip bgm;
        public Transform m_Container;
        public Transform m_MainRole;
        public Animator m_MainRoleAnimator;
        public Transform m_Glass;
        public Sprite[] m_Deco1List;
        public Sprite[] m_Deco2List;
        public Sprite[] m_Deco3List;
        public Sprite[] m_Deco4List;
        public SpriteRenderer m_CustonPaint;
        public SpriteRenderer m_FaceDecorate1;
        public SpriteRenderer m_FaceDecorate2;
        public SpriteRenderer m_FaceDecorate3;
        public SpriteRenderer m_FaceDecorate4;
        /// <summary>
        /// The ImageName of each entry is the key Init uses to look up its sprite in
        /// BasePageManager.loadedSprite.
        /// </summary>
        public SpriteRendererInfo[] m_SpriteRenddererList;
        public CustomMaterialInfo[] m_CustomMaterialInfoList;
        public TakePhotoGame m_TakePhotoGame;
        bool m_CombFinish;
        /// <summary>
        /// Makes OnTool6Hover call ChangeSucker(0) only on the first successful drop.
        /// </summary>
        bool m_IsFirstSetCap = true;

        public void ShowMainRole()
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/RopeSwing");
            // The OutBack ease briefly overshoots -3.6 before it settles at that local x.
            m_MainRole.DOLocalMoveX(-3.6f, 0.5f).SetEase(Ease.OutBack);
        }

        public void Init()
        {
            for (int i = 0; i < this.m_SpriteRenddererList.Length; i++){
                this.m_SpriteRenddererList[i].m_SpriteRenderer.sprite = BasePageManager.loadedSprite[this.m_SpriteRenddererList[i].ImageName];
            }
            for (int j = 0; j < this.m_CustomMaterialInfoList.Length; j++){
                // SetCatchedTex runs on each entry before its new texture is assigned, and
                // OnDestroy later calls ResetTex on the same entries.
                this.m_CustomMaterialInfoList[j].SetCatchedTex();
                this.m_CustomMaterialInfoList[j].SetTexture(BasePageManager.loadedTexture2D[this.m_CustomMaterialInfoList[j].m_TextureName]);
            }
        }
        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }

        public void ZoomIn(float scale, Vector3 endPos, float duration)
        {
            // Killing the container's running tweens first stops an unfinished ZoomIn or ZoomOut
            // from fighting the new scale and position tweens.
            m_Container.DOKill();
            m_Container.DOScale(scale, duration).SetEase(Ease.OutQuart);
            m_Container.DOLocalMove(endPos, duration).SetEase(Ease.OutQuart);
        }

        public void ZoomOut()
        {
            m_Container.DOKill();
            // ZoomOut always returns to scale 1 at the local origin in 0.4 s, whatever zoom came
            // before.
            m_Container.DOScale(1, 0.4f).SetEase(Ease.Linear);
            m_Container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.Linear);
        }

        void OnDisable()
        {
        }

        void OnDestroy(){
            for (int i = 0; i < this.m_CustomMaterialInfoList.Length; i++){
                this.m_CustomMaterialInfoList[i].ResetTex();
            }
        }

        public void OnTool1StartDrag()
        {
            // Scales the container 1.5 times and shifts it down 2.2 units over half a second while
            // tool 1 is dragged.
            ZoomIn(1.5f, new Vector3(0, -2.2f, 0), 0.5f);
        }

        public void OnTool1EndDrag()
        {
            ZoomOut();
        }

        public void OnTool1Hover(CollisionTriggerTool tool)
        {
            BlockLayer.Show("BlockLayer2");
            tool.HideDraggingTip();
            tool.enabled = false;
            tool.SetDragEnable(false);
            StartCoroutine(PlayTool1HoverAnim(tool));
        }

        public IEnumerator PlayTool1HoverAnim(CollisionTriggerTool tool)
        {
            // The target collider must have children named Pos1, Pos2 and Pos3. Transform.Find
            // returns null for a missing child, and the DOMove call below would then throw.
            var col = tool.currentCollider.transform;
            // Each of the three stops takes 0.5 s to move and 0.6 s of particles, about 3.3 s in
            // total before the tool is handed back.
            for (int i = 1; i <= 3; ++i)
            {
                tool.drager.dragTarget.DOMove(col.Find("Pos" + i).position, 0.4f);
                yield return new WaitForSeconds(0.5f);
                AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Dressup/hairmouse");
                tool.drager.dragTarget.GetComponentInChildren<ParticleSystem>().Play();
                yield return new WaitForSeconds(0.6f);
                tool.drager.dragTarget.GetComponentInChildren<ParticleSystem>().Stop();
            }
            // The tool is re-enabled and sent back before Tool1Complete, so it can be dragged
            // again once the block layer is gone.
            tool.enabled = true;
            tool.SetDragEnable(true);
            tool.drager.BackPosition();
            ZoomOut();
            Tool1Complete();
            BlockLayer.Remove();
        }

        /// <summary>
        /// Also called from ChoosePhotoPopup.Finish. The animation and effects replay on every
        /// call, but the STEP_1 guard lets CheckLevelComplete run only the first time.
        /// </summary>
        public void Tool1Complete()
        {
            m_MainRoleAnimator.Play("standby2");
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/stunning");
            DressupPageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            if (!DressupPageManager.Instance.STEP_1)
            {
                DressupPageManager.Instance.STEP_1 = true;
                DressupPageManager.Instance.CheckLevelComplete(true);
            }
        }

        public void OnTool2StartDrag(CollisionTriggerTool tool)
        {
            // Removing the handler before adding it keeps repeated drags from subscribing it more
            // than once, which would run ZoomOut several times per release.
            tool.drager.OnEndDragAction -= OnTool2EndDrag;
            tool.drager.OnEndDragAction += OnTool2EndDrag;
            ZoomIn(1.5f, new Vector3(0, -2.5f, 0), 0.5f);
        }

        public void OnTool2EndDrag(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
        {
            ZoomOut();
        }

        public void OnTool2Hover(CollisionTriggerTool tool)
        {
            tool.HideDraggingTip();
            tool.enabled = false;
            tool.SetDragEnable(false);
            // This sequence holds a single 0.4 s move onto the collider. Its OnComplete callback
            // finishes the step once the tool has arrived.
            Sequence sequence = DOTween.Sequence();
            var col = tool.currentCollider.transform;
            sequence.Append(tool.drager.dragTarget.DOMove(col.position, 0.4f));
            sequence.Play();
            BlockLayer.Show("BlockLayer2");
            sequence.OnComplete( () => {
                m_Glass.gameObject.SetActive(true);
                tool.drager.BackPosition();
                // BackPosition is followed by SetDefaultPosition, the same pair of calls used by
                // tools 3, 5 and 6.
                tool.drager.SetDefaultPosition();
                DressupPageManager.Instance.quanpingParticle.Play();
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
                if (!DressupPageManager.Instance.STEP_2)
                {
                    DressupPageManager.Instance.STEP_2 = true;
                    DressupPageManager.Instance.CheckLevelComplete(true);
                }
                ZoomOut();
                BlockLayer.Remove();
            });
        }

        /// <summary>
        /// Unlike the numbered step tools, this handler sets no STEP flag. It re-enables the tool
        /// so it can be dropped again, and each drop shows the second sucker bar again.
        /// </summary>
        public void OnTool6Hover(CollisionTriggerTool tool)
        {
            tool.HideDraggingTip();
            tool.enabled = false;
            tool.SetDragEnable(false);
            Sequence sequence = DOTween.Sequence();
            var col = tool.currentCollider.transform;
            sequence.Append(tool.drager.dragTarget.DOMove(col.position, 0.4f));
            sequence.Play();
            BlockLayer.Show("BlockLayer2");
            sequence.OnComplete( () => {
                DressupPageManager.Instance.uiController.ShowSuckerSecondBar();
                AudioManager.Instance.PlaySoundEffect("Level_Makeup/vanessa14");
                tool.drager.BackPosition();
                tool.drager.SetDefaultPosition();
                tool.SetDragEnable(true);
                tool.enabled = true;
                BlockLayer.Remove();
                if (m_IsFirstSetCap)
                {
                    ChangeSucker(0);
                    m_IsFirstSetCap = false;
                }
            });
        }

        /// <summary>
        /// The index argument is not read. Each call plays the stars effect and one praise sound
        /// chosen by PlayRandomSound from the three set just before it.
        /// </summary>
        public void ChangeSucker(int index)
        {
            AudioManager.Instance.PlaySoundEffect("Common/stars");
            GamePageManager.gamePageInstance.SetSounds("Common/nice", "Common/perfect", "Common/good_Job");
            GamePageManager.gamePageInstance.PlayRandomSound();
        }


        public void OnTool3Hover(CollisionTriggerTool tool)
        {
            tool.HideDraggingTip();
            tool.enabled = false;
            tool.SetDragEnable(false);
            Sequence sequence = DOTween.Sequence();
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(PlayTool3HoverAnim(tool));
        }



        public IEnumerator PlayTool3HoverAnim(CollisionTriggerTool tool)
        {
            var col = tool.currentCollider.transform;
            // Visits Pos1 to Pos6 under the collider at 0.4 s each, about 2.4 s, before the makeup
            // popup opens for this tool.
            for (int i = 1; i <= 6; ++i)
            {
                tool.drager.dragTarget.DOMove(col.Find("Pos" + i).position, 0.4f);
                yield return new WaitForSeconds(0.4f);
            }
            DressupPageManager.Instance.uiController.ShowDressupMakeupPopup(tool.transform);
            tool.drager.BackPosition();
            tool.drager.SetDefaultPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;
            BlockLayer.Remove();
        }

        /// <summary>
        /// Each argument is either -1, which hides that decoration layer, or an index into the
        /// matching sprite list; deco1 = 2 shows m_Deco1List[2] on m_FaceDecorate1. Any value other
        /// than -1 must be a valid index for its list.
        /// </summary>
        public void OnTool3Complete(int deco1, int deco2, int deco3, int deco4)
        {
            if (deco1 != -1)
            {
                m_FaceDecorate1.sprite = m_Deco1List[deco1];
                m_FaceDecorate1.gameObject.SetActive(true);
            }
            else
            {
                m_FaceDecorate1.gameObject.SetActive(false);
            }
            if (deco2 != -1)
            {
                m_FaceDecorate2.sprite = m_Deco2List[deco2];
                m_FaceDecorate2.gameObject.SetActive(true);
            }
            else
            {
                m_FaceDecorate2.gameObject.SetActive(false);
            }
            if (deco3 != -1)
            {
                m_FaceDecorate3.sprite = m_Deco3List[deco3];
                m_FaceDecorate3.gameObject.SetActive(true);
            }
            else
            {
                m_FaceDecorate3.gameObject.SetActive(false);
            }
            if (deco4 != -1)
            {
                m_FaceDecorate4.sprite = m_Deco4List[deco4];
                m_FaceDecorate4.gameObject.SetActive(true);
            }
            else
            {
                m_FaceDecorate4.gameObject.SetActive(false);
            }
            DressupPageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            if (!DressupPageManager.Instance.STEP_3)
            {
                DressupPageManager.Instance.STEP_3 = true;
                DressupPageManager.Instance.CheckLevelComplete(true);
            }
        }

        public void OnTool4Hover(CollisionTriggerTool tool)
        {
            tool.HideDraggingTip();
            tool.enabled = false;
            tool.SetDragEnable(false);
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(PlayTool4HoverAnim(tool));
        }

        IEnumerator PlayTool4HoverAnim(CollisionTriggerTool tool){
            var target = tool.drager.dragTarget;
            // Stops half a unit to the right of the collider instead of on its centre.
            target.DOMove(tool.currentCollider.transform.position + new Vector3(0.5f, 0, 0), 0.3f);
            yield return new WaitForSeconds(0.3f);
            // socks_1 and socks_3 are shown while the silk-stockings popup is open. ResetSocket
            // hides them, and Tool4CompleteAnim swaps them for socks_2 and socks_4.
            m_MainRoleAnimator.transform.Find("slots/socks_1/socks_1").gameObject.SetActive(true);
            m_MainRoleAnimator.transform.Find("slots/socks_3/socks_3").gameObject.SetActive(true);
            tool.enabled = true;
            tool.SetDragEnable(true);
            tool.drager.BackPosition();
            BlockLayer.Remove();
            DressupPageManager.Instance.uiController.ShowSilkStockingsPopup(tool.transform);
        }

        public void ResetSocket(){
            m_MainRoleAnimator.transform.Find("slots/socks_1/socks_1").gameObject.SetActive(false);
            m_MainRoleAnimator.transform.Find("slots/socks_3/socks_3").gameObject.SetActive(false);
        }

        public void Tool4Complete(){
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(Tool4CompleteAnim());
        }

        public IEnumerator Tool4CompleteAnim(){
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Dressup/iamtalent");
            m_MainRoleAnimator.transform.Find("slots/socks_1/socks_1").gameObject.SetActive(false);
            m_MainRoleAnimator.transform.Find("slots/socks_3/socks_3").gameObject.SetActive(false);
            m_MainRoleAnimator.transform.Find("slots/socks_2/socks_2").gameObject.SetActive(true);
            m_MainRoleAnimator.transform.Find("slots/socks_4/socks_4").gameObject.SetActive(true);
            // Waits until the end of the frame after the sock slots are switched before the magic
            // effect and step completion run.
            yield return new WaitForEndOfFrame();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            DressupPageManager.Instance.quanpingParticle.Play();
            if (!DressupPageManager.Instance.STEP_4)
            {
                DressupPageManager.Instance.STEP_4 = true;
                DressupPageManager.Instance.CheckLevelComplete(true);
            }
            BlockLayer.Remove();
        }

        public void OnTool5StartDrag(CollisionTriggerTool tool)
        {
            tool.drager.OnEndDragAction -= OnTool2EndDrag;
            // Reuses OnTool2EndDrag, whose ZoomOut undoes the 1.1 zoom set here. OnTool5EndDrag
            // has the same body and is not subscribed.
            tool.drager.OnEndDragAction += OnTool2EndDrag;
            ZoomIn(1.1f, new Vector3(-0.08f, 0, 0), 0.5f);
        }

        public void OnTool5EndDrag(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
        {
            ZoomOut();
        }

        public void OnTool5Hover(CollisionTriggerTool tool)
        {
            tool.HideDraggingTip();
            tool.enabled = false;
            tool.SetDragEnable(false);
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(PlayTool5HoverAnim(tool));
        }

        IEnumerator PlayTool5HoverAnim(CollisionTriggerTool tool){
            // The first bar, progress button and other buttons are hidden before the photo game
            // starts and are not shown again in this method.
            DressupPageManager.Instance.uiController.HideFirstBar();
            DressupPageManager.Instance.uiController.HideProgressBtn();
            DressupPageManager.Instance.uiController.HideBtns();
            var target = tool.drager.dragTarget;
            target.DOMove(tool.currentCollider.transform.position + new Vector3(-0.5f, 0, 0), 0.3f);
            yield return new WaitForSeconds(0.3f);
            tool.drager.BackPosition();
            tool.drager.SetDefaultPosition();
            // The drag target is inactive only while m_TakePhotoGame.StartGame runs, since all
            // three calls happen in the same frame.
            target.gameObject.SetActive(false);
            m_TakePhotoGame.StartGame();
            target.gameObject.SetActive(true);
            tool.drager.BackPosition();
            tool.enabled = true;
            tool.SetDragEnable(true);
            BlockLayer.Remove();
        }

        public void OnTool5Complete()
        {
            m_MainRoleAnimator.Play("standby5");
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/stunning");
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            DressupPageManager.Instance.quanpingParticle.Play();
            // The first completion of tool 5 also marks steps 1 to 4 as done, so this one step can
            // finish the whole level through CheckLevelComplete.
            if (!DressupPageManager.Instance.STEP_5)
            {
                DressupPageManager.Instance.STEP_5 = true;
                DressupPageManager.Instance.STEP_1 = true;
                DressupPageManager.Instance.STEP_2 = true;
                DressupPageManager.Instance.STEP_3 = true;
                DressupPageManager.Instance.STEP_4 = true;
                DressupPageManager.Instance.CheckLevelComplete(true);
            }
        }

        public void OnClickTakePhoto()
        {
            BlockLayer.Show("BlockLayer2");
        }

        public void StartEndStory()
        {
            StartCoroutine(PlayEndStory());
        }

        public void OnSkipClick()
        {
            // StopAllCoroutines ends this component's PlayEndStory along with any tool coroutine
            // still running. ShowLevelComplete is started on DressupPageManager, so it runs as
            // that object's coroutine and is not affected by this call.
            StopAllCoroutines();
            DressupPageManager.Instance.uiController.HideSkipBtn();
            // Animator speed 0 freezes the main character on its current frame instead of stopping
            // it.
            m_MainRoleAnimator.speed = 0;
            DialogManager.Instance.HideAll();
            DressupPageManager.Instance.StartCoroutine(DressupPageManager.Instance.ShowLevelComplete());
        }

        public IEnumerator PlayEndStory()
        {
            yield return new WaitForSeconds(1.5f);
            // The skip button appears only after the first 1.5 s wait, and clicking it hands
            // control to OnSkipClick.
            DressupPageManager.Instance.uiController.ShowSkipBtn(OnSkipClick);
            DialogManager.GetInstance().SetActive(true);
            DialogManager.GetInstance().ShowDialog(0);
            yield return new WaitForSeconds(3.4f);
            DialogManager.GetInstance().ShowDialog(1);
            yield return new WaitForSeconds(1.4f);
            DialogManager.GetInstance().ShowDialog(2);

            yield return new WaitForSeconds(3.2f);
            // ChangeText is called with indices 3, 4, 5 and 12, while the other indices go through
            // ShowDialog.
            DialogManager.GetInstance().ChangeText(3);
            yield return new WaitForSeconds(4f);
            DialogManager.GetInstance().ChangeText(4);
            yield return new WaitForSeconds(4f);
            DialogManager.GetInstance().ChangeText(5);

            yield return new WaitForSeconds(3.0f);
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
            // Counting every wait, about 75.4 s pass from the start of PlayEndStory until
            // ShowLevelComplete runs on the page manager, unless the story is skipped.
            yield return new WaitForSeconds(10.6f);

            DressupPageManager.Instance.StartCoroutine(DressupPageManager.Instance.ShowLevelComplete());
        }

    }

}
