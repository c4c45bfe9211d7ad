/*
 * Plays the opening story of the dressup level and then hands control to
 * DressupPageManager.StartDressup. Init assigns preloaded sprites and textures by name.
 * StartBeginStory runs a timed coroutine of screen flash, animation, dialog and voice. The skip
 * button stops that coroutine and hands over at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

namespace JALTARIO
{
    public class DressupStoryViewController : BaseView
    {
        [Space]
        public Transform container;
        public Animator m_MainRoleAnimator;
        public SpriteRendererInfo[] m_SpriteRenddererList;
        public CustomMaterialInfo[] m_CustomMaterialInfoList;

        public Transform btnSkip;

        [HideInInspector]
        public bool clickedUnderBed;

        /// <summary>
        /// DressupPageManager调用
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < m_SpriteRenddererList.Length; i++)
            {
                // Each ImageName must be a key of loadedSprite.
                m_SpriteRenddererList[i].m_SpriteRenderer.sprite = loadedSprite[m_SpriteRenddererList[i].ImageName];
            }

            for (int i = 0; i < m_CustomMaterialInfoList.Length; i++)
            {
                m_CustomMaterialInfoList[i].SetCatchedTex();
                m_CustomMaterialInfoList[i].SetTexture(loadedTexture2D[m_CustomMaterialInfoList[i].m_TextureName]);
            }

        }

        public void StartBeginStory()
        {
            StartCoroutine(StartAnim());
        }

        /// <summary>
        /// Timeline: a 0.5 s wait after the flash, then 6.5 s for the animation and dialog, another
        /// flash and 0.5 s, so StartDressup runs about 7.5 s after the start.
        /// </summary>
        IEnumerator StartAnim()
        {
            btnSkip.gameObject.SetActive(true);
            DressupPageManager.Instance.uiController.FlashScreen();
            yield return new WaitForSeconds(.5f);
            m_MainRoleAnimator.Play("o26");
            DialogManager.Instance.SetActive(true);
            DialogManager.Instance.ShowDialog(0);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Dressup/o26", 1, 0, true);


            yield return new WaitForSeconds(6.5f);
            DressupPageManager.Instance.uiController.FlashScreen(.5f);
            yield return new WaitForSeconds(.5f);
            DialogManager.Instance.HideAll();
            DressupPageManager.Instance.StartDressup();
        }

        public void OnClickSkip()
        {
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/button_common", 1, 0, true);
            DialogManager.Instance.HideAll();
            btnSkip.DOKill();
            // Turns off raycasting so the button takes no further clicks while it shrinks over
            // 0.75 s before being destroyed.
            btnSkip.GetComponent<Graphic>().raycastTarget = false;
            btnSkip.DOScale(0, 0.75f).SetEase(Ease.InBack).OnComplete(() =>
            {
                Destroy(btnSkip.gameObject);
            });
            // Stops StartAnim so it never reaches its own StartDressup call after this one.
            StopAllCoroutines();
            DressupPageManager.Instance.StartDressup();
        }

        private void OnDisable()
        {
        }
    }
}
