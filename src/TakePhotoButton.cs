/*
 * Handles one falling photo button in the photo game. SetBtnSprite stores the pose index and
 * sprite chosen by TakePhotoGame. OnClick disables touch and shrinks the button to zero. It then
 * asks TakePhotoGame to play that pose and spawns a star effect sized by the game's current light
 * level.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace JALTARIO
{
    public class TakePhotoButton : MonoBehaviour
    {
        public SpriteRenderer m_BtnSpriteRender;
        private SpriteTouch m_SpriteTouch;
        private int m_AnimIndex;

        // Use this for initialization
        void Start()
        {
            m_SpriteTouch = transform.GetComponent<SpriteTouch>();
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void SetBtnSprite(int animIndex, Sprite sp)
        {
            m_AnimIndex = animIndex;
            m_BtnSpriteRender.sprite = sp;
        }

        public void OnClick(Transform btn)
        {
            // Killing tweens here also stops TakePhotoGame's fall tween, so a tapped button never
            // reaches the miss callback.
            transform.DOKill();
            m_SpriteTouch.enabled = false;
            transform.DOScale(0, 0.4f).SetEase(Ease.InOutBack);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_Dressup/camera4");
            DressupPageManager.Instance.gameViewController.m_TakePhotoGame.PlayPosAnim(m_AnimIndex);

            DressupPageManager.Instance.uiController.CreateStarEffect(btn.position,
                DressupPageManager.Instance.gameViewController.m_TakePhotoGame.m_CurrentLightLevel);
        }
    }
}
