using System.Collections.Generic;
using UnityEngine;

namespace QuaraVan.SurfaceWaves
{
    /// <summary>
    /// The wave sources that currently act on a surface.
    /// </summary>
    public class WaveSourceList : MonoBehaviour
    {
        public List<WaveSource> sources = new List<WaveSource>();

        /// <summary>
        /// Takes a source out of the list, so it no longer stirs the surface.
        /// </summary>
        public void RemoveStep(WaveSource source)
        {
            sources.Remove(source);
        }
    }
}
