/*
 * Keeps the state of a decorated cake, which is four pieces plus a card image, and moves that
 * state between the scene and persistent storage. Each CakeInfo holds three integer choices for
 * one piece. LoadCake fills m_CakeList from PlayerPrefs and the "CakeCard" file, SaveCake writes
 * the same keys back, and ClearSavedCake deletes them. The card bytes, whether set through
 * SetCakeCardData or loaded from file, are decoded into a texture and shown on the
 * "Card/Bg/PlayerPaint" sprite found in Awake, so Awake must run before ShowCakeCard.
 */
using UnityEngine;
using System;

namespace JALTARIO
{

    public class Cake : MonoBehaviour
    {
        /// <summary>
        /// Serializable so Unity can show and store the m_CakeList entries; the constructor sets
        /// color to 0 and both decorations to -1, the same values the field initializers give.
        /// </summary>
        [Serializable]
        public class CakeInfo
        {
            public int m_Color;        // 蛋糕上面奶油的颜色
            public int m_Fruit = -1;       // 上面的果实
            public int m_Butter = -1;      // 上面的奶油装饰

            public CakeInfo()
            {
                m_Color = 0;
                m_Fruit = -1;
                m_Butter = -1;
            }

            /// <summary>
            /// Routes a generic (type, value) pair to one field: 0 sets m_Color, 1 sets m_Fruit,
            /// and 2 sets m_Butter through SetBuffer; any other type changes nothing.
            /// </summary>
            public void SetInfo(int type, int value)
            {
                if (type == 0)
                {
                    SetColor(value);
                }
                else if (type == 1)
                {
                    SetFruit(value);
                }
                else if (type == 2)
                {
                    SetBuffer(value);
                }
            }

            public void SetColor(int colorIndex)
            {
                m_Color = colorIndex;
            }

            public void SetFruit(int fruitIndex)
            {
                m_Fruit = fruitIndex;
            }

            public void SetBuffer(int bufferIndex)
            {
                m_Butter = bufferIndex;
            }
        }

        /// <summary>
        /// Nine opaque RGBA colors, indexed 0 to 8.
        /// </summary>
        static public Color32[] s_CakeColorList = new Color32[]{
                new Color32(250, 198, 164, 255),
                new Color32(255, 29, 48, 255),
                new Color32(255, 221, 109, 255),
                new Color32(34, 165, 0, 255),
                new Color32(221, 128, 32, 255),
                new Color32(29, 191, 255, 255),
                new Color32(198, 29, 255, 255),
                new Color32(255, 205, 28, 255),
                new Color32(255, 29, 190, 255),
        };

        /// <summary>
        /// Twenty opaque RGBA colors, indexed 0 to 19.
        /// </summary>
        static public Color32[] s_CakeCardColorList = new Color32[]{
                new Color32(28, 224, 241, 255),
                new Color32(223, 5, 199, 255),
                new Color32(197, 163, 255, 255),
                new Color32(253, 139, 255, 255),
                new Color32(199, 248, 255, 255),
                new Color32(107, 107, 107, 255),
                new Color32(144, 0, 134, 255),
                new Color32(146, 56, 6, 255),
                new Color32(193, 96, 43, 255),
                new Color32(255, 208, 56, 255),
                new Color32(255, 56, 56, 255),
                new Color32(92, 0, 0, 255),
                new Color32(3, 86, 0, 255),
                new Color32(23, 23, 23, 255),
                new Color32(20, 70, 169, 255),
                new Color32(102, 4, 129, 255),
                new Color32(237, 248, 53, 255),
                new Color32(64, 255, 89, 255),
                new Color32(64, 255, 215, 255),
                new Color32(64, 65, 255, 255),
        };

        [HideInInspector]
        public byte[] m_CardData;
        [HideInInspector]
        public int m_CardColorIndex;
        [HideInInspector]
        public int m_TopBufferIndex;

        [HideInInspector]
        public Transform m_Card;
        [HideInInspector]
        public SpriteRenderer m_PlayerPaintSprite;

        /// <summary>
        /// Must hold at least four entries, because LoadCake and SaveCake use indices 0 to 3.
        /// </summary>
        public CakeInfo[] m_CakeList;

        void Awake()
        {
            // ShowCakeCard depends on both references found here, and both come from fixed child
            // paths under this object.
            m_Card = transform.Find("Card");
            m_PlayerPaintSprite = m_Card.Find("Bg/PlayerPaint").GetComponent<SpriteRenderer>();
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        // 创建Buffer
        static public Transform CreateTopBuffer(Transform parent, UnityEngine.UI.Image img)
        {
            // Makes a world-space SpriteRenderer copy of a UI Image's sprite. The new object is
            // named after the sprite, placed at the parent's local origin, scaled 3x and drawn at
            // sorting order 6 on the Default layer.
            GameObject bufferGo = new GameObject(img.sprite.name);
            bufferGo.transform.parent = parent;
            bufferGo.transform.localPosition = new Vector3(0, 0, 0);
            bufferGo.transform.localScale = Vector3.one * 3.0f;
            SpriteRenderer sprR = bufferGo.AddComponent<SpriteRenderer>();
            sprR.sprite = img.sprite;
            sprR.sortingLayerName = "Default";
            sprR.sortingOrder = 6;

            return bufferGo.transform;
        }

        static public void ClearSavedCake()
        {
            // Removes every key LoadCake reads, so a later LoadCake gets the PlayerPrefs defaults
            // (0 for the ints, empty for the info string) and leaves the pieces unchanged.
            PlayerPrefs.DeleteKey("CakeCardColor");
            PlayerPrefs.DeleteKey("CakeTopBuffer");
            PlayerPrefs.DeleteKey("CakeInfo");
            FileUtil.DelFile("CakeCard");
        }

        public void LoadCake()
        {
            // Only the first entry is checked; when it is null, all four slots get fresh CakeInfo
            // objects before saved values are written into them.
            if (m_CakeList[0] == null)
            {
                for (int i = 0; i < 4; ++i)
                {
                    m_CakeList[i] = new CakeInfo();
                }
            }

            m_CardData = FileUtil.LoadFile("CakeCard");
            // GetInt returns 0 for a missing key, so an unsaved cake loads card color 0 and top
            // buffer 0.
            m_CardColorIndex = PlayerPrefs.GetInt("CakeCardColor");
            m_TopBufferIndex = PlayerPrefs.GetInt("CakeTopBuffer");

            string cakeInfoStr = PlayerPrefs.GetString("CakeInfo");
            if (!string.IsNullOrEmpty(cakeInfoStr))
            {
                // The string has one comma-separated entry per piece, with fields split by '|'.
                // For "2|-1|3|" the fields are "2", "-1", "3" and a trailing empty one that is
                // never read. The loop is bounded by the number of entries, not by 4.
                string[] pieceCakes = cakeInfoStr.Split(',');
                for (int i = 0; i < pieceCakes.Length; ++i)
                {
                    string[] cake = pieceCakes[i].Split('|');
                    m_CakeList[i].m_Color = int.Parse(cake[0]);
                    m_CakeList[i].m_Fruit = int.Parse(cake[1]);
                    m_CakeList[i].m_Butter = int.Parse(cake[2]);
                }
            }
        }

        public void SaveCake()
        {
            // Builds "Color|Fruit|Butter|" for pieces 0 to 3, joined by commas, for example
            // "0|-1|-1|,1|2|-1|,0|-1|-1|,3|-1|0|", which is the format LoadCake parses; the
            // capacity of 8 is only a starting size.
            System.Text.StringBuilder outString = new System.Text.StringBuilder(8);
            for (int i = 0; i < 4; ++i)
            {
                outString.Append(m_CakeList[i].m_Color);
                outString.Append("|");
                outString.Append(m_CakeList[i].m_Fruit);
                outString.Append("|");
                outString.Append(m_CakeList[i].m_Butter);
                outString.Append("|");
                if (i < 3)
                {
                    outString.Append(",");
                }
            }
            PlayerPrefs.SetString("CakeInfo", outString.ToString());

            PlayerPrefs.SetInt("CakeCardColor", m_CardColorIndex);
            PlayerPrefs.SetInt("CakeTopBuffer", this.m_TopBufferIndex);
            // Flushes the PlayerPrefs values before the card file is written.
            PlayerPrefs.Save();

            if (m_CardData != null)
            {
                FileUtil.SaveFile("CakeCard", m_CardData);
            }
        }

        public void SetCakeInfo(int index, int type, int value)
        {
            // index picks the piece, and type and value are passed on to CakeInfo.SetInfo.
            m_CakeList[index].SetInfo(type, value);
        }

        public void SetCakeCardData(Byte[] cardData)
        {
            // Copies into a new array so that later edits to the caller's buffer do not change the
            // stored card.
            m_CardData = new Byte[cardData.Length];
            cardData.CopyTo(m_CardData, 0);
        }

        public Texture2D CreateCardTextureAsSorite()
        {
            if (m_CardData == null)
            {
                return null;
            }

            int width = BoxingGameController.s_CakeCardWidth;
            int height = BoxingGameController.s_CakeCardHeight;
            // LoadImage decodes PNG or JPG bytes and resizes the texture to the image's own size,
            // so the BoxingGameController width and height are only starting dimensions.
            Texture2D newTex = new Texture2D(width, height);
            newTex.LoadImage(m_CardData);

            return newTex;
        }

        public void ShowCakeCard()
        {
            // Returns early when there is no card data, leaving the card object in whatever active
            // state it already has.
            Texture2D newTex = CreateCardTextureAsSorite();
            if (newTex == null)
            {
                return;
            }

            ShowCakeCard(newTex);
        }

        public void ShowCakeCard(Texture2D tex)
        {
            // The card is activated even when m_PlayerPaintSprite is missing.
            m_Card.gameObject.SetActive(true);
            if (m_PlayerPaintSprite)
            {
                if (m_PlayerPaintSprite.sprite)
                {
                    // The previous sprite and its texture are destroyed before being replaced, so
                    // repeated calls do not keep old card textures alive.
                    GameObject.DestroyImmediate(m_PlayerPaintSprite.sprite.texture);
                    GameObject.DestroyImmediate(m_PlayerPaintSprite.sprite);
                }
                // The pivot is the sprite's center. The scale is 768 divided by the screen width
                // on both axes, so a 1536-pixel-wide screen gives 0.5 and a 768-pixel-wide screen
                // gives 1.
                m_PlayerPaintSprite.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
                float scaleX = 768f / Screen.width;
                float scaleY = scaleX;
                m_PlayerPaintSprite.transform.localScale = new Vector3(scaleX, scaleY, 1);
            }
        }
    }

}
