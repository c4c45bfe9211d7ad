using UnityEngine;
using System;

namespace JALTARIO
{
    /// <summary>
    /// Loads the game's pictures by asset path (e.g. "JALTARIO/MapPage/Mon.png").
    /// </summary>
    public class ResManager
    {
        static ResManager s_Instance;

        public static ResManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new ResManager();
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// Hands the picture to callBack, or null when nothing was loaded.
        /// </summary>
        public void LoadTexture2DFromStreamingAsset(string url, Action<Texture2D> callBack, bool isAsync, bool isCache, MonoBehaviour owner, bool isReadable)
        {
            Texture2D texture = Resources.Load<Texture2D>(url);
            if (callBack != null)
            {
                callBack(texture);
            }
        }

        /// <summary>
        /// The whole picture as a sprite with a centred pivot.
        /// </summary>
        public Sprite LoadSprite(string url)
        {
            Sprite sprite = null;
            LoadTexture2DFromStreamingAsset(url, (t) =>
            {
                if (t)
                {
                    sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f);
                }
            }, false, true, null, false);
            return sprite;
        }
    }
}
