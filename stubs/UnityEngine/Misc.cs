// Stand-in for the Unity engine's services: Time, Input, Screen, Application, Debug, PlayerPrefs, Resources and the inert platform classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Fixed frames of 1/60 s, driven by the host.</summary>
    public static class Time
    {
        /// <summary>
        /// deltaTime is always 1/60 in this stub, unlike Unity, where it is the measured length of
        /// the last frame scaled by timeScale.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float time => (float)timeAsDouble;
        internal static double timeAsDouble => Engine.s_Frame / 60.0;
        public static int frameCount => Engine.s_Frame;
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    /// <summary>One pointer that the host moves, presses and releases.</summary>
    public static class Input
    {
        internal static Vector3 s_Position;
        internal static bool s_Held, s_Down, s_Up;
        static bool s_PendingDown, s_PendingUp;

        public static Vector3 mousePosition => s_Position;
        public static bool GetMouseButton(int b) => b == 0 && s_Held;
        public static bool GetMouseButtonDown(int b) => b == 0 && s_Down;
        public static bool GetMouseButtonUp(int b) => b == 0 && s_Up;
        public static bool multiTouchEnabled { get; set; }
        /// <summary>
        /// touchCount is always 0 and touches always empty here, unlike Unity, which reports the
        /// fingers on a touch screen, so only the mouse path carries input.
        /// </summary>
        public static int touchCount => 0;
        public static Touch[] touches => Array.Empty<Touch>();

        // A touch off the screen does not exist, nor does its release.
        internal static void Press()
        {
            if (!Screen.Contains(s_Position)) return;
            s_Held = true;
            s_PendingDown = true;
        }

        internal static void Release()
        {
            if (!s_Held) return;
            s_Held = false;
            s_PendingUp = true;
        }

        internal static void BeginFrame()
        {
            s_Down = s_PendingDown;
            s_Up = s_PendingUp;
            s_PendingDown = s_PendingUp = false;
        }

        internal static void EndFrame() => s_Down = s_Up = false;

        internal static void Reset()
        {
            s_Held = s_Down = s_Up = s_PendingDown = s_PendingUp = false;
            s_Position = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 768 by 1136 pixels in this stub, unlike Unity, which reports
        /// the size of the real window or display.
        /// </summary>
        public static int width => 768;
        public static int height => 1136;

        internal static bool Contains(Vector2 p) => p.x >= 0 && p.y >= 0 && p.x <= width && p.y <= height;
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        internal static string s_DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "JALTARIO");
        /// <summary>
        /// platform is always LinuxPlayer here, unlike Unity, which reports the platform the player
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath => s_DataPath;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log(message?.ToString());
        public static void LogWarning(object message) => Engine.Log("Warning: " + message);
        public static void LogError(object message) => Engine.Log("Error: " + message);
        /// <summary>Pauses the Editor only; play goes on.</summary>
        public static void Break() { }
    }

    /// <summary>Kept in a file in Application.persistentDataPath; written by Save (and by the host on quit).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Data;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Data
        {
            get
            {
                if (s_Data == null)
                    s_Data = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                return s_Data;
            }
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.TryGetValue(key, out string v) && v.StartsWith("i:") ? int.Parse(v.Substring(2)) : defaultValue;
        public static void SetInt(string key, int value) => Data[key] = "i:" + value;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.TryGetValue(key, out string v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        public static void SetString(string key, string value) => Data[key] = "s:" + value;
        public static void DeleteKey(string key) => Data.Remove(key);

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }

        /// <summary>Drops the values in memory, so the next read comes from the file, as after a restart.</summary>
        internal static void Forget() => s_Data = null;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Art = new Dictionary<string, Object>();

        /// <summary>
        /// Prefabs the host registered, text files from the game's Resources folder, and for any other path a
        /// blank placeholder picture (the game's art is not part of the scripts).
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(GameObject) == typeof(T) || typeof(Component).IsAssignableFrom(typeof(T)))
            {
                GameObject go = Engine.LoadPrefab(path);
                return go == null ? null : go as T ?? go.GetComponent<T>();
            }
            if (typeof(T) == typeof(TextAsset))
            {
                foreach (string ext in new[] { ".xml", ".txt", ".json", ".bytes", "" })
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
                }
                return null;
            }
            if (!s_Art.TryGetValue(typeof(T).Name + path, out Object art) || !art)
            {
                if (typeof(T) == typeof(AudioClip)) return new AudioClip { name = path } as T;
                Texture2D tex = Texture2D.Placeholder(path);
                art = typeof(T) == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f) : tex;
                art.name = tex.name;
                s_Art[typeof(T).Name + path] = art;
            }
            return art as T;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>
        /// Call does nothing and GetStatic gives the type's default in this stub, unlike Unity,
        /// which calls into the Java side through JNI on Android.
        /// </summary>
        public void Call(string methodName, params object[] args) { }
        public T GetStatic<T>(string fieldName) => default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
    }

    public sealed class AudioClip : Object
    {
        // Placeholder clips (the sounds are missing) last a second.
        public float length => 1;
    }

    /// <summary>Plays nothing aloud; each play is recorded with its time for the host.</summary>
    public sealed class AudioSource : Behaviour
    {
        internal static readonly List<string> s_Log = new List<string>();
        double m_Start = double.MinValue;
        bool m_Playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying => m_Playing && (loop || clip != null && Time.timeAsDouble < m_Start + clip.length);

        public void Play()
        {
            m_Start = Time.timeAsDouble;
            m_Playing = true;
            s_Log.Add($"{Time.time:0.00}s {clip?.name}{(loop ? " (loop)" : "")}{(AudioListener.volume == 0 ? " (muted)" : "")}");
        }

        public void Stop() => m_Playing = false;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }
}
