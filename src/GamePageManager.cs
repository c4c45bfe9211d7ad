using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace JALTARIO
{
    /// <summary>
    /// Base of the scene pages. From Start: the page's pictures are loaded, then Init, then
    /// PreLoadComplete, which takes the loading screen away and calls OnLoadingRemoved. Subclasses
    /// declare their own Awake, so nothing here runs in Awake.
    /// </summary>
    public class GamePageManager : BasePageManager
    {
        public static GamePageManager gamePageInstance;
        public static string S_ProjectCode = "JALTARIO";

        // The five progress flags of a level.
        [HideInInspector]
        public bool STEP_1, STEP_2, STEP_3, STEP_4, STEP_5;

        [Space]
        public ParticleSystem levelfinishParticle;
        public ParticleSystem quanpingParticle;
        public ParticleSystem quanpingsmallParticle;
        public ParticleSystem togetherParticle;

        // Praise sounds by pool key, and the indices already played in the current round.
        Dictionary<string, string[]> m_Sounds = new Dictionary<string, string[]>();
        Dictionary<string, int> m_SoundRoundSize = new Dictionary<string, int>();
        Dictionary<string, List<int>> m_SoundPlayed = new Dictionary<string, List<int>>();

        IEnumerator Start()
        {
            gamePageInstance = this;
            PluginManager.Instance.OnPurchaseHandler += OnPurchase;
            LoadImages(m_PreloadImageList, m_PreloadTextureList, loadedSprite, loadedTexture2D);
            // Loading takes a frame, as a read from disk would.
            yield return null;
            Init();
            PreLoadComplete();
        }

        /// <summary>
        /// Runs once the page's pictures are in loadedSprite and loadedTexture2D.
        /// </summary>
        protected virtual void Init()
        {
        }

        protected virtual void PreLoadComplete()
        {
            Loading.Remove(OnLoadingRemoved);
        }

        /// <summary>
        /// The loading screen has gone (or there was none): the page starts here.
        /// </summary>
        protected virtual void OnLoadingRemoved()
        {
        }

        protected virtual void OnUnlockContents()
        {
        }

        protected virtual void OnUnlockLevels()
        {
        }

        void OnPurchase(IapPopUp.IapShopType type)
        {
            OnUnlockContents();
            OnUnlockLevels();
        }

        protected virtual void OnDestroy()
        {
            if (PluginManager.HasInstance)
            {
                PluginManager.Instance.OnPurchaseHandler -= OnPurchase;
            }
            if (gamePageInstance == this)
            {
                gamePageInstance = null;
            }
            // The tables belong to this page; the next page loads its own.
            loadedSprite.Clear();
            loadedTexture2D.Clear();
        }

        /// <summary>
        /// The lock of a paid level: onReady runs at once when the full game was bought. Otherwise
        /// the purchase popup shows, and onReady runs only if the purchase went through there.
        /// </summary>
        protected void ShowSceneLock(string levelName, System.Action onReady)
        {
            if (PluginManager.Instance.IsPurchased(IapPopUp.IapShopType.Full_Level))
            {
                onReady();
                return;
            }
            IapPopUp popup = BasePopUp.Show<IapPopUp>("IapPopUp");
            popup.onCloseEvent.AddListener(() =>
            {
                if (PluginManager.Instance.IsPurchased(IapPopUp.IapShopType.Full_Level))
                {
                    onReady();
                }
            });
        }

        //=========================================== praise sounds

        public void SetSounds(params string[] sounds)
        {
            SetSounds(sounds, sounds.Length, "default");
        }

        /// <summary>
        /// Replaces the pool under key. A round plays count different sounds before any repeats.
        /// </summary>
        public void SetSounds(string[] sounds, int count, string key)
        {
            m_Sounds[key] = sounds;
            m_SoundRoundSize[key] = System.Math.Max(1, System.Math.Min(count, sounds.Length));
            m_SoundPlayed[key] = new List<int>();
        }

        /// <summary>
        /// Plays one sound of the pool, picked at random among those not yet played this round.
        /// Nothing plays for a key that has no pool.
        /// </summary>
        public void PlayRandomSound(string key = "default")
        {
            string[] sounds;
            if (!m_Sounds.TryGetValue(key, out sounds) || sounds.Length == 0)
            {
                return;
            }
            List<int> played = m_SoundPlayed[key];
            if (played.Count >= m_SoundRoundSize[key])
            {
                played.Clear();
            }
            List<int> left = new List<int>();
            for (int i = 0; i < sounds.Length; i++)
            {
                if (!played.Contains(i))
                {
                    left.Add(i);
                }
            }
            int index = left[Random.Range(0, left.Count)];
            played.Add(index);
            AudioManager.Instance.PlaySoundEffect(sounds[index]);
        }

        public void ResetSoundRandCount(string key)
        {
            List<int> played;
            if (m_SoundPlayed.TryGetValue(key, out played))
            {
                played.Clear();
            }
        }
    }
}
