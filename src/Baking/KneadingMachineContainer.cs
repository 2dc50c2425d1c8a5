/*
 * Kneading machine container that exposes a product spawn point and drives two particle effects:
 * one system played on demand and a set of dust systems recoloured together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{

    public class KneadingMachineContainer : Container
    {
        [SerializeField] private ParticleSystem particle;
        [SerializeField] private List<ParticleSystem> dustParticles;
        [SerializeField] private SpawnPoint productSpawnPoint;
        public SpawnPoint ProductSpawnPoint => productSpawnPoint;

        public void SetColorParticle(Color color)
        {
            foreach (ParticleSystem particles in dustParticles)
            {
                var main = particles.main;
                // Takes RGB from the given color but keeps each system's own start alpha.
                main.startColor = new Color(color.r, color.g, color.b, particles.startColor.a);
            }
        }

        public void PlayKneadingParticle()
        {
            particle.Play();
        }
    }
}
