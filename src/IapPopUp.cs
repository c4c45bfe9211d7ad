using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// The purchase popup. Its buy button asks the store for the full game; it closes once the
    /// purchase went through.
    /// </summary>
    public class IapPopUp : BasePopUp
    {
        public enum IapShopType
        {
            Full_Level
        }

        // Set only while a purchase popup exists.
        public static IapPopUp Instance;

        void Awake()
        {
            Instance = this;
        }

        public void OnBuyClick()
        {
            PluginManager.Instance.Purchase(IapShopType.Full_Level, (paid) =>
            {
                if (paid)
                {
                    Close();
                }
            });
        }

        protected override void OnUnlockContents()
        {
            Close();
        }

        protected override void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDestroy();
        }
    }
}
