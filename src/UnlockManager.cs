using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// The player's progress, kept in PlayerPrefs: the days open on the map, the day last chosen,
    /// how many levels were finished, and whether the rate prompt was used. Made on first use and
    /// kept across scenes.
    /// </summary>
    public class UnlockManager : MonoBehaviour
    {
        // The level scenes in day order.
        public static string[] LEVEL_NAME_LIST = { "Cure", "MatchCloth", "Makeup", "Dressup", "DecoNotebook", "Boxing", "DiningRoom" };
        // Indices into LEVEL_NAME_LIST of the paid days 2, 4 and 6.
        public const int LEVEL_2 = 1;
        public const int LEVEL_4 = 3;
        public const int LEVEL_6 = 5;
        public const string LEVEL_NAME_MAPPAGE = "Map";

        // The day chosen on the map, from 1.
        public static int currentLv = 1;

        static UnlockManager s_Instance;

        public static UnlockManager instance
        {
            get
            {
                if (s_Instance == null)
                {
                    GameObject o = new GameObject("[UnlockManager]");
                    DontDestroyOnLoad(o);
                    s_Instance = o.AddComponent<UnlockManager>();
                }
                return s_Instance;
            }
        }

        void Awake()
        {
            currentLv = PlayerPrefs.GetInt("currentLv", 1);
        }

        public void SaveCurrentlv()
        {
            PlayerPrefs.SetInt("currentLv", currentLv);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// How many days are open on the map; day 1 always is.
        /// </summary>
        public int GetUnlockMapLevel()
        {
            return PlayerPrefs.GetInt("UnlockMapLevel", 1);
        }

        public void SetMapLevel(int level)
        {
            PlayerPrefs.SetInt("UnlockMapLevel", level);
            PlayerPrefs.Save();
        }

        public void SaveLvCompleteCount()
        {
            PlayerPrefs.SetInt("LvCompleteCount", GetLvCompleteCount() + 1);
            PlayerPrefs.Save();
        }

        public int GetLvCompleteCount()
        {
            return PlayerPrefs.GetInt("LvCompleteCount", 0);
        }

        public bool GetRateused()
        {
            return PlayerPrefs.GetInt("Rateused", 0) == 1;
        }

        public void SetRateused()
        {
            PlayerPrefs.SetInt("Rateused", 1);
            PlayerPrefs.Save();
        }
    }
}
