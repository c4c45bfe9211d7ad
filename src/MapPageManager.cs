/*
 * Runs the map page. Awake publishes the instance statically. Init loads the map dialog script,
 * initialises the view and UI controllers and binds each custom material to its preloaded texture.
 * When the loading screen goes, the view's entrance animation starts. Three seconds later the map
 * module is entered and a rating prompt may appear. OnDestroy resets the material textures before
 * the base cleanup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
namespace JALTARIO
{
    public class MapPageManager : GamePageManager
    {
        [Space]
        public MapPageViewController viewController;
        public MapUIController uiController;

        [Space]
        public CustomMaterialInfo[] m_CustomMaterialInfoList;

        public static bool s_DonotShowInterstitialAds;
        /// <summary>
        /// Other map scripts reach this page through Instance; each new page overwrites it in
        /// Awake.
        /// </summary>
        public static MapPageManager Instance = null;

        void Awake()
        {
            Instance = this;
        }

        protected override void Init()
        {
            DialogManager.GetInstance().InitDialog("dialog/Dialog_Map.xml");
            viewController.Init();
            uiController.Init();
            for (int i = 0; i < m_CustomMaterialInfoList.Length; i++)
            {
                m_CustomMaterialInfoList[i].SetCatchedTex();
                // The lookup key is the material's TextureName, so that texture must already be
                // preloaded.
                m_CustomMaterialInfoList[i].SetTexture(loadedTexture2D[m_CustomMaterialInfoList[i].TextureName]);
            }
        }

        protected override void OnLoadingRemoved()
        {
            StartCoroutine(DelayEnterModule());
            viewController.StartCoroutine(viewController.ShowEnterAnim());
        }

        IEnumerator  DelayEnterModule()
        {
            yield return new WaitForSeconds(3f);
            ModuleManager.Instance.EnterModule("comb1.0_map", false);
            s_DonotShowInterstitialAds = false;
            int lvCmpltCount = UnlockManager.instance.GetLvCompleteCount();
            if (lvCmpltCount > 0) 
            {
                // The prompt comes every third completed level: counts 3, 6 and 9 show it and 4
                // does not, unless GetRateused reports true.
                if(lvCmpltCount%3==0)
                {
                    if (!UnlockManager.instance.GetRateused())
                    {
                        BasePopUp.Show<RateUsPopUpAuto>("RateUsPopUpAuto");
                    }
                }
            }
        }

        protected void OnDestroy()
        {
            for (int i = 0; i < m_CustomMaterialInfoList.Length; i++)
            {
                m_CustomMaterialInfoList[i].ResetTex();
            }
            base.OnDestroy();
        }
    }
}
