/*
 * Runs a photo-choosing step and then a word-matching step inside one popup. A photo is confirmed
 * when the same toggle reports a change twice, the second time while on. ShowPhotoAnim then stores
 * the photo's 1-based index under the PlayerPrefs key "PhotoId", enlarges it and fades the word
 * images in before flying them to their bottom slots. Each word dropped on its target goes through
 * OnWordHover. When six words have landed, the popup closes and registers the dress-up
 * controller's OnTool5Complete on onCloseEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace JALTARIO
{
    public class ChoosePhotoPopup : BasePopUp
    {
        [Space]
        public RectTransform secondContent;
        /// <summary>
        /// Each entry's ImageName is the key that OnStart uses to fetch that entry's sprite from
        /// loadedSprite.
        /// </summary>
        public ImageInfo[] m_ImageList;
        public RectTransform handTip;
        public Image m_Hair;
        /// <summary>
        /// The index of the chosen toggle's transform in this array decides the PhotoId value saved
        /// in ShowPhotoAnim.
        /// </summary>
        public Transform[] m_PhotoList;
        public Image[] m_BookWord;
        /// <summary>
        /// Slot i receives the parent of m_BookWord[i], so this array needs at least as many
        /// entries as m_BookWord.
        /// </summary>
        public Transform[] m_Bottom;
        public Transform m_Bg2;

        Texture2D m_ScreenTexture;
        Toggle m_LastSelectPhoto;
        /// <summary>
        /// Counts words whose landing animation has finished in OnWordHover; it is never reset
        /// here, and reaching 6 closes the popup.
        /// </summary>
        int m_Count;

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
            for (int i = 0; i < m_ImageList.Length; i++){
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].ImageName];
                // SetNativeSize resizes each Image to its newly assigned sprite instead of keeping
                // the old rect size.
                m_ImageList[i].m_Image.SetNativeSize();
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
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
            yield return new WaitForSeconds(0.5f);
            Close();
            onCloseEvent.AddListener(()=>{
                DressupPageManager.Instance.gameViewController.Tool1Complete();
            });
            BlockLayer.Remove();
        }

        public void OnChange(Toggle photo)
        {
            // The first call only remembers the toggle, and a call for a different toggle replaces
            // it. Only a repeat call for the remembered toggle while it is on confirms the choice.
            // For example, tapping photo A and then photo B records B, and tapping B again starts
            // the animation.
            if (m_LastSelectPhoto != null)
            {
                if (m_LastSelectPhoto == photo && photo.isOn)
                {
                    // Turning off raycasts on the confirmed photo stops further clicks from
                    // starting the animation a second time.
                    photo.GetComponent<Image>().raycastTarget = false;
                    StartCoroutine(ShowPhotoAnim());
                }
                else
                {
                    m_LastSelectPhoto = photo;
                }
            }
            else
            {
                m_LastSelectPhoto = photo;
            }
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/Click");
        }

        public IEnumerator ShowPhotoAnim()
        {
            // The block layer stays up for the whole sequence and is removed only at its end,
            // after about 2.5 seconds.
            BlockLayer.Show("BlockLayer2");
            m_LastSelectPhoto.transform.Find("Select").gameObject.SetActive(false);
            for (int i = 0; i < m_PhotoList.Length; ++i){
                if(m_LastSelectPhoto.transform == m_PhotoList[i]){
                    // The stored value is 1-based: the third entry of m_PhotoList saves 3.
                    PlayerPrefs.SetInt("PhotoId", i + 1);
                    // Moving the photo to the last sibling makes it draw above the other photos
                    // while it grows to the centre.
                    m_PhotoList[i].GetComponent<RectTransform>().SetAsLastSibling();
                    m_PhotoList[i].GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, 0.8f);
                    m_PhotoList[i].DOScale(2, 0.8f);
                }else{
                    m_PhotoList[i].DOScale(0, 0.4f);
                }
            }
            // This one-second wait outlasts the 0.8-second move and scale tweens before the words
            // start fading in.
            yield return new WaitForSeconds(1f);
            for (int i = 0; i < m_BookWord.Length; ++i ){
                m_BookWord[i].DOFade(1, 0.8f);
            }
            yield return new WaitForSeconds(1f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Common/cracking");
            m_Bg2.gameObject.SetActive(true);
            for (int i = 0; i < m_BookWord.Length; ++i ){
                // The word's parent is tweened, not the Image itself, so the whole word group
                // moves and scales to match its bottom slot.
                m_BookWord[i].transform.parent.DOMove(m_Bottom[i].position, 0.5f);
                m_BookWord[i].transform.parent.DOScale(m_Bottom[i].localScale, 0.5f);
            }
            yield return new WaitForSeconds(0.5f);
            BlockLayer.Remove();
        }

        public void OnWordHover(CollisionTriggerTool tool)
        {
            tool.enabled = false;
            tool.SetDragEnable(false);
            tool.GetComponent<UGUIDrag>().enabled = false;
            // The tweens form a timeline: move onto the target during 0 to 0.5 s, grow to 1.2
            // during 0.5 to 1 s, then shrink back to 1 while spinning during 1 to 2.5 s.
            Transform source = tool.transform;
            Transform dest = tool.currentCollider.transform;
            source.DOMove(dest.position, 0.5f);
            source.DOScale(Vector3.one * 1.2f, 0.5f).SetDelay(0.5f);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/Click");

            source.DOScale(Vector3.one, 1.5f).SetDelay(1).SetEase(Ease.InBack);
            // Adding 720 degrees with FastBeyond360 gives two full turns that end at the target's
            // own rotation.
            source.DOLocalRotate(dest.localEulerAngles + new Vector3(0, 0, 720), 1.5f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).SetDelay(1).OnComplete(()=>{
                tool.drager.dragTarget.SetParent(tool.drager.prevParent);
                GamePageManager.gamePageInstance.togetherParticle.transform.position = dest.position;
                GamePageManager.gamePageInstance.togetherParticle.Play();
                AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/shiny");
                m_Count++;
                // Only the sixth completed landing closes the popup and hands completion over to
                // the controller's tool-5 step.
                if(m_Count == 6)
                {
                    Close();
                    onCloseEvent.AddListener(()=>{
                        DressupPageManager.Instance.gameViewController.OnTool5Complete();
                    });
                }
            });

            // Destroying the target collider, the drag component and the tool component keeps the
            // word from being dragged or matched again. The word's transform is left in place, so
            // the tweens started above keep running.
            Destroy(tool.currentCollider);
            Destroy(tool.drager);
            Destroy(tool);
        }

    }

}
