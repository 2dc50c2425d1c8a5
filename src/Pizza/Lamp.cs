/*
 * Drives a light and an emissive material from a Switch. On start it subscribes to the switch's on
 * and off events and gives the renderer its own copy of its material. Each event then sets the
 * emission colour at once and tweens the light's intensity over tweenTime with DOTween. The
 * switch, the light and the renderer are each optional, and any that is unset is skipped.
 */
using UnityEngine;
using DG.Tweening;

namespace Pizza
{
    public class Lamp : MonoBehaviour
    {
        [SerializeField]
        private Color turnedOnEmissionColor = Color.white;
        [SerializeField]
        private Color turnedOffEmissionColor = Color.black;
        [SerializeField]
        private Light lightToSwitch;
        [SerializeField]
        private MeshRenderer rendererWithEmissive;
        [SerializeField]
        private Switch controller;
        [SerializeField]
        private float tweenTime = 0.5f;
        [SerializeField]
        private float turnedOnIntensity = 1f;
        /// <summary>
        /// The on colour is multiplied by 2 raised to this value, so the default 2 makes the
        /// emission four times the configured colour; the off colour is applied unscaled.
        /// </summary>
        [SerializeField]
        private float turnedOnHDRIntensity = 2f;
        [SerializeField]
        private float turnedOffIntensity = 0f;

        private string emmisionKeyWord = "_EmissionColor";
        private Material materialInstance;

        // Start is called before the first frame update
        void Start()
        {
            if (controller != null)
            {
                controller.OnSwitchOn += OnSwitchOn;
                controller.OnSwitchOff += OnSwitchOff;
            }

            if (rendererWithEmissive != null)
            {
                // Emission changes later go to this copy, which is assigned back to the renderer,
                // rather than to the material the renderer held before.
                materialInstance = new Material(rendererWithEmissive.material);

                rendererWithEmissive.material = materialInstance;
            }
        }

        void OnSwitchOn()
        {
            if (materialInstance != null)
            {
                materialInstance.SetColor(emmisionKeyWord, turnedOnEmissionColor * Mathf.Pow(2, turnedOnHDRIntensity));
            }

            if (lightToSwitch != null)
            {
                // The intensity eases over tweenTime, while the emission colour above switches in
                // a single step.
                lightToSwitch.DOIntensity(turnedOnIntensity, tweenTime);
            }
        }

        void OnSwitchOff()
        {
            if (materialInstance != null)
            {
                materialInstance.SetColor(emmisionKeyWord, turnedOffEmissionColor);
            }

            if (lightToSwitch != null)
            {
                lightToSwitch.DOIntensity(turnedOffIntensity, tweenTime);
            }
        }
    }
}
