/*
 * Controls an ice cream made of four layered sprites (cream, shell, chocolate and syrup) and
 * records the index chosen for each in an IceCreamInfo. Each Change method plays a sound, sets a
 * pool of praise voices and plays one of them at random. It then starts a game-controller
 * coroutine that loads a sprite by path into the matching layer's SpriteRenderer, and stores the
 * index through SetIceCream. m_IceCream is created in Awake, so the Change methods need Awake to
 * have run first.
 */
using UnityEngine;
using DG.Tweening;

namespace JALTARIO
{
    public class IceCream : MonoBehaviour
    {
        public Transform m_Cream;
        public Transform m_Shell;           // 冰淇淋壳
        public Transform m_Chocolate;       // 巧克力糖
        public Transform m_Syrup;

        [System.Serializable]
        public class IceCreamInfo
        {
            public int m_Cream;            //冰淇淋
            public int m_Shell = -1;       //冰淇淋外壳
            public int m_Chocolate = -1;   //热巧克力糖
            public int m_Syrup = -1;       //蜂蜜糖浆

            public IceCreamInfo()
            {
                m_Cream = 0;
                m_Shell = -1;
                m_Chocolate = -1;
                m_Syrup = -1;
            }

            /// <summary>
            /// 记录冰淇淋颜色
            /// </summary>
            /// <param name="creamIndex">Cream index.</param>
            public void SetCream(int creamIndex)
            {
                m_Cream = creamIndex;
            }

            /// <summary>
            /// 记录外壳
            /// </summary>
            /// <param name="shellIndex">Shell index.</param>
            public void SetShell(int shellIndex)
            {
                m_Shell = shellIndex;
            }

            /// <summary>
            /// 记录热巧克力糖
            /// </summary>
            /// <param name="chocolateIndex">Chocolate index.</param>
            public void SetChocolate(int chocolateIndex)
            {
                m_Chocolate = chocolateIndex;
            }

            /// <summary>
            /// 记录蜂蜜糖浆
            /// </summary>
            /// <param name="syrupIndex">Syrup index.</param>
            public void SetSyrup(int syrupIndex)
            {
                m_Syrup = syrupIndex;
            }
        }
        /// <summary>
        /// Private, so the recorded choices are changed only through SetIceCream inside this class.
        /// </summary>
        IceCreamInfo m_IceCream;

        void Awake()
        {
            m_IceCream = new IceCreamInfo();
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
        // 创建顶部buffer
        static public Transform CreateTopBuffer(Transform parent, UnityEngine.UI.Image img)
        {
            // Works like Cake.CreateTopBuffer: a new object named after the UI image's sprite,
            // parented at the local origin, scaled 3x and drawn by a SpriteRenderer at sorting
            // order 6 on the Default layer.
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

        /// <summary>
        /// 记录冰淇淋信息
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="value">Value.</param>
        public void SetIceCream(int type, int value)
        {
            // type selects the part: 0 is cream, 1 shell, 2 chocolate and 3 syrup; any other value
            // records nothing.
            if (type == 0)
            { m_IceCream.SetCream(value); }
            else if (type == 1)
            { m_IceCream.SetShell(value); }
            else if (type == 2)
            { m_IceCream.SetChocolate(value); }
            else if (type == 3)
            { m_IceCream.SetSyrup(value); }
        }

        /// <summary>
        /// 修改冰淇淋颜色
        /// </summary>
        /// <param name="index">Index.</param>
        public void ChangeIceCream(int index)
        {
            AudioManager.Instance.PlaySoundEffect("Common/stars", 1, 0, true);
            // The voice pool is replaced before PlayRandomSound picks from the "default" group, so
            // each part type has its own set of praise lines.
            GamePageManager.gamePageInstance.SetSounds(new string[]{
            "Common/nice",
            "Common/perfect",
            "Common/good_Job"
        });
            GamePageManager.gamePageInstance.PlayRandomSound("default");

            // Index 3 loads "Level_MakeIceCream/cream/3.png"; the empty callback means the sprite
            // is only swapped in, with nothing run afterwards.
            string path = "Level_MakeIceCream/cream/" + index + ".png";
            StartCoroutine(BoxingPageManager.Instance.m_GameController.LoadSpriteAndReplace(path, m_Cream.GetComponent<SpriteRenderer>(),
                (Sprite obj) => { }, false));

            SetIceCream(0, index);
        }

        /// <summary>
        /// 修改冰淇淋外壳
        /// </summary>
        /// <param name="index">Index.</param>
        public void ChangeIceCreamShell(int index)
        {
            AudioManager.Instance.PlaySoundEffect("Common/stars", 1, 0, true);
            GamePageManager.gamePageInstance.SetSounds(new string[]{
            "Common/amazing",
            "Common/perfect",
            "Common/wowilikeit"
        });
            GamePageManager.gamePageInstance.PlayRandomSound("default");

            // Index 2 loads "Level_MakeIceCream/shell/cone2.png".
            string path = "Level_MakeIceCream/shell/cone" + index + ".png";
            StartCoroutine(BoxingPageManager.Instance.m_GameController.LoadSpriteAndReplace(path, m_Shell.GetComponent<SpriteRenderer>(),
                (Sprite obj) => { }, false));

            SetIceCream(1, index);
        }

        /// <summary>
        /// 修改冰淇淋巧克力糖浆
        /// </summary>
        /// <param name="index">Index.</param>
        public void ChangeIceCreamChocolate(int index)
        {
            AudioManager.Instance.PlaySoundEffect("Common/stars", 1, 0, true);
            GamePageManager.gamePageInstance.SetSounds(new string[]{
            "Level_MakeIceCream/yummy",
            "Level_MakeIceCream/delicious",
            "Common/great",
            "Common/amazing"
        });
            GamePageManager.gamePageInstance.PlayRandomSound("default");

            // Index 4 loads "Level_MakeIceCream/c4.png", which sits directly under the level
            // folder.
            string path = "Level_MakeIceCream/c" + index + ".png";
            StartCoroutine(BoxingPageManager.Instance.m_GameController.LoadSpriteAndReplace(path, m_Chocolate.GetComponent<SpriteRenderer>(),
                (Sprite obj) => { }, false));

            SetIceCream(2, index);
        }

        /// <summary>
        /// 修改冰淇淋蜂蜜糖浆
        /// </summary>
        /// <param name="index">Index.</param>
        public void ChangeSyrup(int index)
        {
            AudioManager.Instance.PlaySoundEffect("Level_MakeIceCream/squeeze", 1, 0, true);
            GamePageManager.gamePageInstance.SetSounds(new string[]{
            "Common/nice",
            "Common/perfect",
            "Common/good_Job"
        });
            GamePageManager.gamePageInstance.PlayRandomSound("default");
            // The syrup path is the same for every index; only the recorded value differs.
            string path = "Level_MakeIceCream/syrup.png";
            var spriteR = m_Syrup.GetComponent<SpriteRenderer>();
            // Alpha is set to 0 before the load, so the new sprite starts transparent and the
            // callback fades it in over 0.8 s once it is in place.
            spriteR.color = new Color(1, 1, 1, 0);
            StartCoroutine(BoxingPageManager.Instance.m_GameController.LoadSpriteAndReplace(path, spriteR,
                (Sprite obj) =>
                {
                    spriteR.DOFade(1, 0.8f);
                }, false));

            SetIceCream(3, index);
        }
    }

}
