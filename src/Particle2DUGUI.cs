using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// A particle effect shown in the UI, made of the particle systems under it.
    /// </summary>
    public class Particle2DUGUI : MonoBehaviour
    {
        /// <summary>
        /// Stops emitting; with clear the particles already out go too.
        /// </summary>
        public void Stop(bool clear)
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.Stop();
            }
            if (clear)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
