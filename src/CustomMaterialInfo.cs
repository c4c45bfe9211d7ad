using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// A shared material that a page dresses with a preloaded texture: SetCatchedTex keeps the
    /// material's own texture, SetTexture puts the loaded one, ResetTex puts the kept one back.
    /// </summary>
    [System.Serializable]
    public class CustomMaterialInfo
    {
        public Material m_Material;
        public string m_TextureName;

        Texture m_CatchedTex;

        public string TextureName
        {
            get { return m_TextureName; }
            set { m_TextureName = value; }
        }

        public void SetCatchedTex()
        {
            m_CatchedTex = m_Material.mainTexture;
        }

        public void SetTexture(Texture2D texture)
        {
            m_Material.mainTexture = texture;
        }

        public void ResetTex()
        {
            m_Material.mainTexture = m_CatchedTex;
        }
    }
}
