using UnityEngine;
using System.IO;

namespace JALTARIO
{
    /// <summary>
    /// Files of the game's own data, by name, in the persistent data folder.
    /// </summary>
    public static class FileUtil
    {
        static string PathOf(string name)
        {
            return Path.Combine(Application.persistentDataPath, name);
        }

        public static void SaveFile(string name, byte[] data)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllBytes(PathOf(name), data);
        }

        /// <summary>
        /// Null when there is no such file.
        /// </summary>
        public static byte[] LoadFile(string name)
        {
            return File.Exists(PathOf(name)) ? File.ReadAllBytes(PathOf(name)) : null;
        }

        public static void DelFile(string name)
        {
            if (File.Exists(PathOf(name)))
            {
                File.Delete(PathOf(name));
            }
        }
    }
}
