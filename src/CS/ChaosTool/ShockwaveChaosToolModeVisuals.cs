/*
 * Drives the particle effects for the shockwave mode: loading particles while charging and shot
 * particles on release. The charge value, from 0 to 1, blends each tuned value between its min and
 * max. The mode calls HandleModeEnter and HandleModeExit to stop both effects. It calls
 * PlayLoadingParticles and UpdateLoadingParticlesProperties during the charge, then
 * StopLoadingParticles and PlayShotParticles on release. Awake prepares a material of the torus
 * renderer's own, whose distortion property each shot then sets.
 */
using UnityEngine;

namespace CS.ChaosTool
{
    public class ShockwaveChaosToolModeVisuals : MonoBehaviour
    {
        #region Fields

        [Header("[ Loading particles ]")]
        [SerializeField]
        private ParticleSystem shockwaveLoadingParticles;
        [SerializeField]
        private ParticleSystem ringsDistortionParticles;
        /// <summary>
        /// Emission rate of the ring distortion particles at zero charge; the max field below is
        /// used at full charge.
        /// </summary>
        [SerializeField]
        private float ringDistortionMinValueRateOverTime = 2f;
        [SerializeField]
        private float ringDistortionMaxValueRateOverTime = 4f;
        [Header("[ Shot particles ]")]
        [SerializeField]
        private ParticleSystem shockwaveShotParticles;
        [SerializeField]
        private ParticleSystem distortionShotParticles;
        /// <summary>
        /// Burst count at zero charge; the max field is used at full charge, and values in between
        /// are interpolated linearly.
        /// </summary>
        [SerializeField]
        private float distortionShotMinBurstCount = 10f;
        [SerializeField]
        private float distortionShotMaxBurstCount = 30f;
        [SerializeField]
        private ParticleSystem torusShotParticles;
        [SerializeField]
        private string torusShotDistortionPropertyName;
        [SerializeField]
        private float torusShotDistortionMinValue;
        [SerializeField]
        private float torusShotDistortionMaxValue;

        /// <summary>
        /// Resolved in Awake. While it is null, PlayShotParticles does nothing.
        /// </summary>
        private ParticleSystemRenderer torusShotParticlesRenderer;

        #endregion

        #region Methods

        public void HandleModeEnter()
        {
            shockwaveLoadingParticles?.Stop();
            shockwaveShotParticles?.Stop();
        }

        public void HandleModeExit()
        {
            shockwaveLoadingParticles?.Stop();
            shockwaveShotParticles?.Stop();
        }

        public void PlayLoadingParticles()
        {
            shockwaveLoadingParticles?.Play();
        }

        public void UpdateLoadingParticlesProperties(float shockwaveInput)
        {
            if (shockwaveLoadingParticles == null)
            {
                return;
            }

            ParticleSystem.EmissionModule emmisionModule = ringsDistortionParticles.emission;

            // Linear blend. For example, with the defaults 2 and 4, a charge of 0.5 gives a rate
            // of 3.
            emmisionModule.rateOverTime = Mathf.Lerp(ringDistortionMinValueRateOverTime, ringDistortionMaxValueRateOverTime, shockwaveInput);
        }

        public void StopLoadingParticles()
        {
            shockwaveLoadingParticles?.Stop();
        }

        public void PlayShotParticles(float shockwaveInput)
        {
            if (distortionShotParticles == null || torusShotParticlesRenderer == null)
            {
                return;
            }

            ParticleSystem.EmissionModule emmisionModule = distortionShotParticles.emission;
            float interpolatedMaxBurstCount = Mathf.Lerp(distortionShotMinBurstCount, distortionShotMaxBurstCount, shockwaveInput);

            // Every burst on the distortion emitter gets the same count. For example, with the
            // defaults 10 and 30, a charge of 0.25 gives 15 particles per burst.
            for (int i = 0; i < emmisionModule.burstCount; i++)
            {
                ParticleSystem.Burst burst = emmisionModule.GetBurst(i);

                burst.count = interpolatedMaxBurstCount;
                emmisionModule.SetBurst(i, burst);
            }

            float interpolatedTorusDistortionValue = Mathf.Lerp(torusShotDistortionMinValue, torusShotDistortionMaxValue, shockwaveInput);

            // Writes to the renderer's own material instance created in Awake, so the value set
            // for this shot does not reach other renderers that shared the original asset.
            torusShotParticlesRenderer.sharedMaterial.SetFloat(torusShotDistortionPropertyName, interpolatedTorusDistortionValue);

            shockwaveShotParticles.Play();
        }

        protected virtual void Awake()
        {
            torusShotParticlesRenderer = torusShotParticles.GetComponent<ParticleSystemRenderer>();

            if (torusShotParticlesRenderer != null)
            {
                // Reading Renderer.material makes a per-renderer copy. Assigning that copy back as
                // sharedMaterial makes later sharedMaterial writes affect only this renderer.
                torusShotParticlesRenderer.sharedMaterial = torusShotParticlesRenderer.material;
            }
        }

        #endregion
    }
}
