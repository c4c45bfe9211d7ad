using UnityEngine;
using System.Collections.Generic;

namespace JALTARIO
{
    /// <summary>
    /// Base of every page. The pictures preloaded for the current page, keyed by asset path, and a
    /// bag of values that outlives scene loads.
    /// </summary>
    public class BasePageManager : MonoBehaviour
    {
        public static Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
        public static Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();
        public static Dictionary<string, object> sharedData = new Dictionary<string, object>();

        [Space]
        // The pictures this page loads before Init, its views' included.
        public string[] m_PreloadImageList = new string[0];
        public string[] m_PreloadTextureList = new string[0];

        /// <summary>
        /// Loads each listed picture into the tables: a sprite for the image list, a texture for the
        /// texture list.
        /// </summary>
        public static void LoadImages(string[] images, string[] textures, Dictionary<string, Sprite> sprites, Dictionary<string, Texture2D> texs)
        {
            for (int i = 0; i < images.Length; i++)
            {
                sprites[images[i]] = ResManager.Instance.LoadSprite(images[i]);
            }
            for (int i = 0; i < textures.Length; i++)
            {
                string name = textures[i];
                ResManager.Instance.LoadTexture2DFromStreamingAsset(name, (t) => { texs[name] = t; }, false, true, null, false);
            }
        }
    }
}
