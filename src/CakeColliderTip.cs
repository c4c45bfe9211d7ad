/*
 * Drives the glow of a drop zone on the cake: a child "FlashLight" sprite fades in over half a
 * second when a tool hovers over the zone, and fades out when the tool leaves or is dropped. With
 * m_Id 0, objects whose name contains "Fruit" do not light it.
 */
using UnityEngine;
using DG.Tweening;

namespace JALTARIO
{
    public class CakeColliderTip : MonoBehaviour
    {
        public int m_Id; // 0 Fruit, 1 Buffer

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void OnToolHover(GameObject colObj)
        {
            if (colObj.name.IndexOf("Fruit") != -1)
            {
                if (m_Id == 0)
                { return; }
            }
            // Names containing "Card" or "TopBuffer" never light the zone, whatever m_Id is.
            if (colObj.name.IndexOf("Card") != -1 || colObj.name.IndexOf("TopBuffer") != -1)
            {
                return;
            }

            transform.Find("FlashLight").GetComponent<SpriteRenderer>().DOFade(1, 0.5f);
        }

        public void OnToolHoverOut()
        {
            // Killing the renderer's tweens first stops a running fade-in from fighting the
            // fade-out.
            DOTween.Kill(transform.Find("FlashLight").GetComponent<SpriteRenderer>());
            transform.Find("FlashLight").GetComponent<SpriteRenderer>().DOFade(0, 0.5f);
        }

        public void OnDrop()
        {
            DOTween.Kill(transform.Find("FlashLight").GetComponent<SpriteRenderer>());
            transform.Find("FlashLight").GetComponent<SpriteRenderer>().DOFade(0, 0.5f);
        }

    }

}
