using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// Decorating the cupcake of the DiningRoom level: a cream and a topping are chosen from the
    /// icons, the first choice swaps Close for OK, and OK hands the cupcake to the dining room.
    /// </summary>
    public class DecorateCupcakePopup : BasePopUp
    {
        [Space]
        public Transform m_CloseBtn;
        public Transform m_OkBtn;
        public ImageInfo[] m_ImageList;
        // The cupcake handed to the room; its pictures are SpriteRenderers.
        public Transform m_CupcakeRoot;
        public SpriteRenderer m_Cream;
        public SpriteRenderer m_Topping;

        protected override void OnStart()
        {
            base.OnStart();
            GamePageManager.gamePageInstance.ResetSoundRandCount("default");
            for (var i = 0; i < m_ImageList.Length; i++)
            {
                m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].ImageName];
            }
        }

        public void ChangeCream(int index)
        {
            StartCoroutine(LoadSpriteAndReplace(GamePageManager.S_ProjectCode + "/Level_DiningRoom/DecorateCupcakePopup/cream_" + index + ".png", m_Cream, null));
            OnDecorate();
        }

        public void ChangeTopping(int index)
        {
            StartCoroutine(LoadSpriteAndReplace(GamePageManager.S_ProjectCode + "/Level_DiningRoom/DecorateCupcakePopup/topping_" + index + ".png", m_Topping, null));
            OnDecorate();
        }

        void OnDecorate()
        {
            GamePageManager.gamePageInstance.SetSounds(new string[]
            {
                "Common/cool",
                "Common/nice",
                "Common/good_job"
            });
            GamePageManager.gamePageInstance.PlayRandomSound("default");
            m_CloseBtn.gameObject.SetActive(false);
            m_OkBtn.gameObject.SetActive(true);
        }

        public void OnOkClick()
        {
            m_OkBtn.gameObject.SetActive(false);
            Close();
            AudioManager.Instance.PlaySoundEffect("JALTARIO/Level_DiningRoom/delicious");
            onCloseEvent.AddListener(() =>
            {
                // The cupcake leaves the popup before the popup is destroyed.
                DiningRoomPageManager.Instance.viewController.OnTool5Complete(m_CupcakeRoot);
            });
        }
    }
}
