using UnityEngine;

namespace QuaraVan.SurfaceWaves
{
    /// <summary>
    /// A point that stirs waves on a surface; inputIntensity scales how strongly it does.
    /// </summary>
    public class WaveSource : MonoBehaviour
    {
        public float inputIntensity = 1f;
    }
}
