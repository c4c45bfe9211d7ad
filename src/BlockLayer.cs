using UnityEngine;
using System.Collections;

namespace JALTARIO
{
    /// <summary>
    /// A full-screen layer over the scene that takes every tap while it is up. Shows and removes
    /// are counted: input comes back when every Show has had its Remove. The layer belongs to the
    /// scene, so a scene change takes it away with any count left.
    /// </summary>
    public class BlockLayer : MonoBehaviour
    {
        static BlockLayer s_Layer;
        static int s_Count;

        public static int Count
        {
            get { return s_Layer ? s_Count : 0; }
        }

        public static void Show(string prefabName)
        {
            if (!s_Layer)
            {
                s_Layer = Instantiate(Resources.Load<BlockLayer>(prefabName));
                s_Count = 0;
            }
            s_Count++;
        }

        /// <summary>
        /// Takes back one Show after delay seconds.
        /// </summary>
        public static void Remove(float delay = 0f)
        {
            if (!s_Layer)
            {
                return;
            }
            if (delay > 0)
            {
                s_Layer.StartCoroutine(RemoveLater(delay));
            }
            else
            {
                Release();
            }
        }

        static IEnumerator RemoveLater(float delay)
        {
            yield return new WaitForSeconds(delay);
            Release();
        }

        static void Release()
        {
            s_Count--;
            if (s_Count <= 0 && s_Layer)
            {
                Destroy(s_Layer.gameObject);
                s_Layer = null;
                s_Count = 0;
            }
        }
    }
}
