using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace JALTARIO
{
    /// <summary>
    /// Every sound of the game, by asset path: one-shot effects (with an optional delay), a music
    /// channel whose clips are stopped by path, and the background music. Made on first use and
    /// kept across scenes.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        static AudioManager s_Instance;

        AudioSource m_BgMusic;
        List<AudioSource> m_Effects = new List<AudioSource>();
        Dictionary<string, AudioSource> m_Music = new Dictionary<string, AudioSource>();

        public static AudioManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    GameObject o = new GameObject("[AudioManager]");
                    DontDestroyOnLoad(o);
                    s_Instance = o.AddComponent<AudioManager>();
                }
                return s_Instance;
            }
        }

        void Awake()
        {
            // The mute choice saved on the map ("audio" 0) holds from the start.
            AudioListener.volume = PlayerPrefs.GetInt("audio", 1) == 0 ? 0 : 1;
            m_BgMusic = gameObject.AddComponent<AudioSource>();
            m_BgMusic.loop = true;
        }

        public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f, bool flag = true)
        {
            if (delay > 0)
            {
                StartCoroutine(PlayLater(path, volume, delay));
                return;
            }
            AudioSource source = m_Effects.Find(s => !s.isPlaying);
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
                m_Effects.Add(source);
            }
            Play(source, path, volume, false);
        }

        IEnumerator PlayLater(string path, float volume, float delay)
        {
            yield return new WaitForSeconds(delay);
            PlaySoundEffect(path, volume);
        }

        public void StopSoundEffect(string path)
        {
            foreach (AudioSource source in m_Effects)
            {
                if (source.isPlaying && source.clip.name == path)
                {
                    source.Stop();
                }
            }
        }

        /// <summary>
        /// Plays on the music channel, where each clip keeps playing until stopped by its path.
        /// </summary>
        public void PlayMusic(string path, float volume = 1f, bool loop = false, bool flag1 = false, bool flag2 = true)
        {
            AudioSource source;
            if (!m_Music.TryGetValue(path, out source))
            {
                source = gameObject.AddComponent<AudioSource>();
                m_Music[path] = source;
            }
            Play(source, path, volume, loop);
        }

        public void StopMusicByPath(string path)
        {
            AudioSource source;
            if (m_Music.TryGetValue(path, out source))
            {
                source.Stop();
            }
        }

        /// <summary>
        /// Switches the background music; the clip already playing goes on.
        /// </summary>
        public void PlayBgMusic(AudioClip clip, bool loop = true)
        {
            if (m_BgMusic.clip == clip && m_BgMusic.isPlaying)
            {
                return;
            }
            m_BgMusic.clip = clip;
            m_BgMusic.loop = loop;
            m_BgMusic.Play();
        }

        public void PlayBgMusic(string path, bool loop, bool flag)
        {
            PlayBgMusic(Resources.Load<AudioClip>(path), loop);
        }

        void Play(AudioSource source, string path, float volume, bool loop)
        {
            source.clip = Resources.Load<AudioClip>(path);
            source.volume = volume;
            source.loop = loop;
            source.Play();
        }
    }
}
