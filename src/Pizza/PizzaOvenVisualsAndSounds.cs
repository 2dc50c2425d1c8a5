/*
 * Drives a pizza oven's fire objects, warm-air particles, lights, emissive glow and fire sound
 * from the owning oven's fuel level, and plays an incineration effect. Each FuelChanged event
 * updates all of these together, while Update copies a tweened fuel value into the visible
 * renderer's emission every frame.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    public class PizzaOvenVisualsAndSounds : MonoBehaviour
    {
        [System.Serializable]
        public class OvenFireVisuals
        {
            public int fuelTreshold;
            public GameObject gameObject;
        }

        /// <summary>
        /// Maps fuel linearly to light intensity, from zero at no fuel to the maximum at maxFuel,
        /// clamping at both ends. For example, a maximum of 4 and maxFuel 200 give intensity 1 at
        /// 50 fuel.
        /// </summary>
        [System.Serializable]
        public class OvenLightVisuals
        {
            public float maxIntensityForMaxFuel;
            public float maxFuel;
            public float tweenSeconds;
            public Light light;

            public float GetIntensityForFuel(float fuel)
            {
                if(fuel > maxFuel)
                {
                    fuel = maxFuel;
                }

                return maxIntensityForMaxFuel * Mathf.InverseLerp(0, maxFuel, fuel);
            }
        }


        [SerializeField] private PizzaOven owner;

        [SerializeField] private Switch valve;

        [SerializeField] public bool playSound;
        [SerializeField] private string fireSound;

        [SerializeField] private List<OvenFireVisuals> ovenFireVisuals;
        [SerializeField] private ParticleSystem warmAirParticle;
        [SerializeField] private ParticleSystem incinerationParticle;
        
        [SerializeField] private List<OvenLightVisuals> lights;

        [SerializeField] private Renderer ovenInvisible;
        [SerializeField] private Renderer ovenVisible;
        [SerializeField] private OvenLightVisuals ovenEmmisiveParams;

        /// <summary>
        /// Fuel value tweened toward the latest level so the emissive glow fades instead of
        /// jumping.
        /// </summary>
        private float currentFuelTmp;

        [SerializeField] private float fuelCountWhichMaxSoundVolume = 200;

        private void Start()
        {
            owner.FuelChanged += OnFuelChange;
            // Applies the current fuel once so the visuals match the oven from the start.
            OnFuelChange(owner.CurrentFuel);

            currentFuelTmp = owner.CurrentFuel;

            PizzaOvenFlowManager pizzaOvenFlowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>()?.PizzaOvenFlowManager;
            if (pizzaOvenFlowManager != null)
            {
                pizzaOvenFlowManager.IncinerationComponent.Incinerated += IncinerationComponent_Incinerated;
            }
        }

        private void OnDestroy()
        {
            if (owner.IsNotNull())
            {
                owner.FuelChanged -= OnFuelChange;
            }
        }

        private void IncinerationComponent_Incinerated()
        {
            incinerationParticle.Play();
        }

        private void OnFuelChange(float value)
        {
            if (playSound)
            {
                ProcessOvenSound(value);
            }

            foreach (var x in ovenFireVisuals)
            {
                // Each fire object shows once fuel reaches its threshold, so several can be active
                // together.
                x.gameObject.SetActive(x.fuelTreshold <= value);
            }

            if (value > 0)
            {
                warmAirParticle.Play();
            }
            else
            {
                warmAirParticle.Stop();
            }

            foreach (var x in lights)
            {
                // Kills the light's running tween first so rapid fuel changes don't stack
                // competing intensity tweens.
                x.light.DOKill();
                x.light.DOIntensity(x.GetIntensityForFuel(value), x.tweenSeconds);
            }

            DOTween.To(() => currentFuelTmp, x => currentFuelTmp = x, value, ovenEmmisiveParams.tweenSeconds);
        }

        private void Update()
        {
            // The base colour is read from the hidden renderer, so scaling by the tweened fuel
            // never compounds frame after frame.
            ovenVisible.material.SetColor("_EmissionColor", ovenInvisible.material.GetColor("_EmissionColor") * ovenEmmisiveParams.GetIntensityForFuel(currentFuelTmp));
        }

        private void ProcessOvenSound(float value)
        {
            if(value != 0)
            {
                MasterAudio.PlaySound3DAtTransform(fireSound, transform);
            }
            // Volume is fuel divided by fuelCountWhichMaxSoundVolume, so 100 fuel with the default
            // 200 gives half volume and zero fuel silences the group.
            MasterAudio.SetGroupVolume(fireSound, value / fuelCountWhichMaxSoundVolume);
        }
    }
}
