/*
 * Runs a shoe-repair popup: broken parts spread out to points under BottomPart, the player drags
 * each part onto its matching slot, and then a glue tool spreads sauce to finish. OnStart caches
 * the named children of container and assigns sprites, and OnShow starts InitGame to spread the
 * parts. Each accepted part updates the progress text until every slot is filled and the glue
 * appears. The glue animation sets m_Finish and starts Complete, and OnClose invokes the success
 * or fail callback from SetCallBack according to m_Finish.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALTARIO
{
    public class RepairShoesPopup : BasePopUp
    {
        [Space]
        public ImageInfo[] m_ImageList;
        Transform m_Unbroken;
        Transform m_TopFlash;
        Transform m_TopParts;
        Transform m_Parts;
        Transform m_BottomPoints;
        Transform m_Glue;
        Transform m_Sauce;

        /// <summary>
        /// These are set through SetCallBack; OnClose invokes exactly one of them, and either may
        /// be null.
        /// </summary>
        System.Action m_OnSuccess;
        System.Action m_OnFail;

        /// <summary>
        /// Counts the parts placed so far; the repair stage ends when this equals the child count
        /// of BottomPart.
        /// </summary>
        int m_Count;
        int m_LoadCount;
        /// <summary>
        /// Set only when the glue animation finishes, so any earlier close reports failure.
        /// </summary>
        bool m_Finish;

        public RectTransform handTip;

        public Text m_Progress;

        Transform m_SelectedStyleRoot;

        


        protected override void OnStart()
        {
            base.OnStart();
            GamePageManager.gamePageInstance.ResetSoundRandCount("default");
            Init();
        }

        protected override void OnShow()
        {
            base.OnShow();
            StartCoroutine(InitGame());
        }

        protected override void OnClose()
        {
            base.OnClose();
            if(m_Finish)
            {
                m_OnSuccess?.Invoke();
            }else
            {
                m_OnFail?.Invoke();
            }
        }

        protected override void OnUnlockContents()
        {
            
        }

        public void SetCallBack(System.Action success, System.Action fail)
        {
            m_OnSuccess = success;
            m_OnFail = fail;
        }


        IEnumerator InitGame()
        {
            yield return new WaitForSeconds(0.5f);
            m_Parts.parent.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Common/GlassCrackCrunch1", 1, 0, true);
            for (int i = 0; i < m_Parts.childCount; i++)
            {
                Transform part = m_Parts.GetChild(i);
                Transform point = m_BottomPoints.Find(part.name);
                // Each part is matched to the BottomPart child of the same name and tweened to
                // that point's position, scale and rotation over 2 seconds; dragging stays off
                // until these tweens are done.
                part.DOLocalMove(point.localPosition, 2f).SetEase(Ease.InOutQuart);
                part.DOScale(point.localScale, 2f);
                part.DOLocalRotate(point.localEulerAngles, 2f, RotateMode.FastBeyond360);
                part.GetComponent<UGUIDrag>().enabled = false;
            }
            yield return new WaitForSeconds(2f);
            for (int i = 0; i < m_Parts.childCount; i++)
            {
                Transform part = m_Parts.GetChild(i);
                part.GetComponent<UGUIDrag>().enabled = true;
            }
            if (handTip != null)
            {
                handTip.gameObject.SetActive(true);
                // The hand hint loops from its current spot to (40, 137), restarting every 2
                // seconds.
                handTip.DOAnchorPos(new Vector2(40, 137), 2).SetLoops(-1);
            }
        }

        public void Init()
        {
            for (int i = 0; i < m_ImageList.Length; i++)
            {
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].ImageName];
            }
            
            // These lookups rely on container already holding the named children, and the later
            // methods use the cached transforms.
            m_SelectedStyleRoot = container;
            m_Parts = container.Find("Parts");
            m_BottomPoints = container.Find("BottomPart");
            m_TopParts = container.Find("TopPartPoints");
            m_Unbroken = container.Find("Top");
            m_TopFlash = container.Find("Top_Flash");

            m_Glue = container.Find("Glue");
            m_Sauce = container.Find("Sauce");

            int partCount = 4;
            // The denominator is the number of BottomPart children, while sprites go to Part1 to
            // Part4; progress completes when the count reaches that denominator.
            m_Progress.text = "0/" + m_BottomPoints.childCount;
            string path = "Level_Cure/RepairShoewPopup/";
            for (int i = 1; i <= partCount; i++)
            {
                // For i = 2, the key is the project code followed by
                // Level_Cure/RepairShoewPopup/2.png.
                m_Parts.Find("Part" + i).GetComponent<Image>().sprite = loadedSprite[GamePageManager.S_ProjectCode + "/" + path + i + ".png"];
            }

        }
        

        public void OnPartHover(CollisionTriggerTool tool)
        {
            
            Transform part = tool.transform;
            
            Transform point = tool.currentCollider.transform;
            // The part moves onto the slot in 0.5 seconds and grows to 1.2 times. From 1 second it
            // shrinks back to 1 while making two extra full turns onto the slot's angle over 1.5
            // seconds, so it ends 2.5 seconds after the hover.
            part.DOMove(point.position, 0.5f);
            part.DOScale(Vector3.one * 1.2f, 0.5f).SetDelay(0.5f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/Click", 1, 0, true);
            part.DOScale(Vector3.one, 1.5f).SetDelay(1).SetEase(Ease.InBack);
            part.DOLocalRotate(point.localEulerAngles + new Vector3(0, 0, 720), 1.5f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).SetDelay(1).OnComplete(() => {

                tool.drager.dragTarget.SetParent(tool.drager.prevParent);
                GamePageManager.gamePageInstance.togetherParticle.transform.position = point.position;
                GamePageManager.gamePageInstance.togetherParticle.Play();
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny", 1, 0, true);

                // The name after its first four characters gives the part number, so Part3 gets
                // sibling index 2, which restores the parts' stacking order by number.
                int index = int.Parse(tool.drager.dragTarget.name.Substring(4)) - 1;
                tool.drager.dragTarget.SetSiblingIndex(index);
                m_Count++;
                m_Progress.text = m_Count + "/" + m_BottomPoints.childCount;
                // The last placed part lights the top flash and brings in the glue.
                if (m_Count == m_BottomPoints.childCount)
                {
                    m_TopFlash.gameObject.SetActive(true);
                    ShowGlue();
                }
            });
            // Removing the slot's collider and the part's drag components right away stops the
            // same slot or part from triggering again while the tweens run.
            Destroy(tool.currentCollider);
            Destroy(tool.drager);
            Destroy(tool);
        }

        IEnumerator Complete()
        {
            yield return new WaitForSeconds(1);
            // Plays the sparkle one second after the glue finishes, then waits 1.5 seconds before
            // unblocking input, registering OnTool4Complete and closing.
            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = Vector3.up * 0.5f;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/theStarsFlash", 1, 0, true);
            yield return new WaitForSeconds(1.5f);
            BlockLayer.Remove(0f);
            onCloseEvent.AddListener(() => {
                CurePageManager.Instance.viewController.OnTool4Complete();
            });
            Close();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            GamePageManager.gamePageInstance.ResetSoundRandCount("default");
            // Runs only when m_Parts exists and its parent was activated by InitGame; the sprite
            // and texture of every child Image are then destroyed immediately.
            if (m_Parts && m_Parts.parent.gameObject.activeSelf)
            {
                Image[] imageList = m_Parts.GetComponentsInChildren<Image>();
                foreach (Image image in imageList)
                {
                    if (image.sprite)
                    {
                        DestroyImmediate(image.sprite.texture);
                        DestroyImmediate(image.sprite);
                    }
                }
            }
        }

        public void ShowFlashTips()
        {
            Image flashTip = m_SelectedStyleRoot.Find("FlashTips").GetComponent<Image>();
            // Killing earlier fades first stops a pending show or hide from overriding this one;
            // hiding waits 0.4 seconds before its 0.2 second fade.
            flashTip.DOKill();
            flashTip.DOFade(1f, 0.2f);
        }

        public void HideFlashTips()
        {
            Image flashTip = m_SelectedStyleRoot.Find("FlashTips").GetComponent<Image>();
            flashTip.DOKill();
            flashTip.DOFade(0, 0.2f).SetDelay(0.4f);
        }

        public void ClosePopup()
        {
            // DOTween.KillAll stops every tween, including pending part callbacks, and stopping
            // coroutines cancels Complete. Closing here leaves m_Finish as it is, and OnClose
            // reports according to it.
            DOTween.KillAll();
            StopAllCoroutines();
            Close();
        }

        public void ShowGlue()
        {
            m_Glue.gameObject.SetActive(true);
            m_Sauce.gameObject.SetActive(true);
            m_Glue.DOLocalMoveX(0,0.5f).SetEase(Ease.OutBack);
        }

        public void OnGlueHover(CollisionTriggerTool tool)
        {
            // Input stays blocked from the glue hover until Complete closes the popup.
            BlockLayer.Show("BlockLayer2");
            // The tool is disabled and loses its dragging, so input can't move the glue along its
            // scripted path.
            tool.HideDraggingTip();
            tool.enabled = false;
            tool.SetDragEnable(false);
            StartCoroutine(PlayGlueHoverAnim(tool));
        }

        public IEnumerator PlayGlueHoverAnim(CollisionTriggerTool tool)
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Cure/aftershavecream_use", 1, 0, true);
            for (int i = 1;i<=8;i++)
            {
                Transform pos = m_Sauce.Find("Pos" + i);
                tool.drager.dragTarget.DOMove(pos.position, 0.4f);
                yield return new WaitForSeconds(0.4f);
                if (i == 2)
                {
                    m_Sauce.Find("Image").GetComponent<Image>().DOFade(1, 2.8f);
                }
            }
            m_Sauce.Find("Image").GetComponent<Image>().DOFade(0, 0.6f);
            yield return new WaitForSeconds(0.6f);
            m_Sauce.gameObject.SetActive(false);
            // m_Finish must be true before Complete closes the popup, so that OnClose runs the
            // success callback.
            m_Finish = true;
            StartCoroutine(Complete());
        }

    }
}
