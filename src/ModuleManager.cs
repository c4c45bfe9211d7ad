using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// Records which part of the game the player is in ("comb1.0_map", "comb1.0_core_spa" ...).
    /// Made on first use and kept across scenes.
    /// </summary>
    public class ModuleManager : MonoBehaviour
    {
        static ModuleManager s_Instance;

        public string m_CurrentModule;

        public static ModuleManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    GameObject o = new GameObject("[ModuleManager]");
                    DontDestroyOnLoad(o);
                    s_Instance = o.AddComponent<ModuleManager>();
                }
                return s_Instance;
            }
        }

        public void EnterModule(string module, bool flag = false)
        {
            m_CurrentModule = module;
        }
    }
}
