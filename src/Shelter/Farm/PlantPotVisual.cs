/*
 * Drives a plant pot's look from the events of its PlantPot, PlantPotContainer and
 * PlantPotBoosters. The dirt cover objects and the UV lamp follow OnDirtCover and
 * OnDirtCoverReset, the LED follows the container filling and emptying, and the heated soil
 * follows booster cooking. Awake subscribes, Start sets every visual once from the current state,
 * and OnDestroy unsubscribes. Emission changes are short DOTween colour tweens on materials owned
 * by this pot.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Shelter.Farm
{
    [RequireComponent (typeof(PlantPot))]
    public class PlantPotVisual : MonoBehaviour, IPlantPotComponent
    {
        [SerializeField] private List<GameObject> toActivateOnCovering =
            new List<GameObject> ();

        [SerializeField] [ColorUsage (true, true)]
        private Color lightColor = new Color (125f, 122f, 191f);

        [SerializeField] [ColorUsage (true, true)]
        private Color lightIndicatorColor = new Color (191f, 191f, 191f);

        [SerializeField] private float lightIndicatorIntensity = 2f;

        [SerializeField] private float lightIntensity = 3.5f;
        [SerializeField] private MeshRenderer ledRenderer;
        [SerializeField] private MeshRenderer heatSoil;
        [SerializeField] private MeshRenderer uvLamp;

        private PlantPot owner;
        private PlantPotBoosters ownerBoosters;

        public PlantPot Owner => owner;

        /// <summary>
        /// A PlantPotBoosters and the owner's PlantPotContainer must already exist here, since
        /// subscribing dereferences both.
        /// </summary>
        private void Awake ()
        {
            owner = GetComponent<PlantPot> ();
            ownerBoosters = GetComponent<PlantPotBoosters> ();

            // Removing the handlers first keeps a repeated Awake from subscribing them twice.
            UnsubscribeEvents ();
            SubscribeEvents ();

            // Each pot gets its own material, so the emission tweens below change only this pot's
            // LED and lamp.
            ledRenderer.material = new Material (ledRenderer.material);
            uvLamp.material = new Material (uvLamp.material);
        }

        private void OnDestroy ()
        {
            UnsubscribeEvents ();
        }

        private void SubscribeEvents ()
        {
            owner.OnDirtCover += ShowDirtCovering;
            owner.OnDirtCover += TurnOnUVLamp;
            owner.OnDirtCoverReset += HideDirtCovering;
            owner.OnDirtCoverReset += TurnOffUVLamp;

            owner.PlantPotContainer.OnFull += TurnOnLedEmission;
            owner.PlantPotContainer.OnEmpty += TurnOffLedEmission;

            ownerBoosters.StartedCookingViaBooster += ShowHeatingSoil;
            ownerBoosters.StoppedCookingViaBooster += HideHeatingSoil;
        }

        private void UnsubscribeEvents ()
        {
            owner.OnDirtCover -= ShowDirtCovering;
            owner.OnDirtCover -= TurnOnUVLamp;
            owner.OnDirtCoverReset -= HideDirtCovering;
            owner.OnDirtCoverReset -= TurnOffUVLamp;

            owner.PlantPotContainer.OnFull -= TurnOnLedEmission;
            owner.PlantPotContainer.OnEmpty -= TurnOffLedEmission;

            ownerBoosters.StartedCookingViaBooster -= ShowHeatingSoil;
            ownerBoosters.StoppedCookingViaBooster -= HideHeatingSoil;
        }

        /// <summary>
        /// The events only report changes, so the visuals are set here from whatever state the pot
        /// already has before its first frame.
        /// </summary>
        private void Start ()
        {
            if (owner.CurrentState == PlantPot.PlantPotStates.Planted)
            {
                TurnOnUVLamp ();
                ShowDirtCovering ();
            }
            else
            {
                TurnOffUVLamp ();
                HideDirtCovering ();
            }

            if (owner.PlantPotContainer.IsFull)
            {
                TurnOnLedEmission ();
            }
            else
            {
                TurnOffLedEmission ();
            }

            if (ownerBoosters.CookingViaBooster)
            {
                ShowHeatingSoil ();
            }
            else
            {
                HideHeatingSoil ();
            }
        }

        public void SetOwner (PlantPot owner)
        {
            this.owner = owner;
        }

        private void ShowDirtCovering ()
        {
            toActivateOnCovering.ForEach (x => x.SetActive (true));
        }

        private void HideDirtCovering ()
        {
            toActivateOnCovering.ForEach (x => x.SetActive (false));
        }

        /// <summary>
        /// Each channel is multiplied by 2 raised to lightIndicatorIntensity; with the default of 2
        /// that is a factor of 4. The tween reaches the colour in 0.1 seconds.
        /// </summary>
        private void TurnOnLedEmission ()
        {
            var correctColor =
                new Color (lightIndicatorColor.r
                                       * Mathf.Pow (2f, lightIndicatorIntensity),
                    lightIndicatorColor.g
                    * Mathf.Pow (2f, lightIndicatorIntensity),
                    lightIndicatorColor.b
                    * Mathf.Pow (2f, lightIndicatorIntensity));

            ledRenderer.material.DOColor (correctColor, "_EmissionColor", 0.1f);
        }

        /// <summary>
        /// Fading the emission to black turns the LED off.
        /// </summary>
        private void TurnOffLedEmission ()
        {
            ledRenderer.material.DOColor (Color.black, "_EmissionColor", 0.1f);
        }

        /// <summary>
        /// Same scaling as the LED but with lightIntensity; the default of 3.5 multiplies each
        /// channel by about 11.3.
        /// </summary>
        private void TurnOnUVLamp ()
        {
            var correctColor = new Color (lightColor.r
                                                          * Mathf.Pow (2f, lightIntensity),
                                          lightColor.g
                                          * Mathf.Pow (2f, lightIntensity),
                                          lightColor.b
                                          * Mathf.Pow (2f, lightIntensity));

            uvLamp.material.DOColor (correctColor, "_EmissionColor", 0.1f);
        }

        private void TurnOffUVLamp ()
        {
            uvLamp.material.DOColor (Color.black, "_EmissionColor", 0.1f);
        }

        /// <summary>
        /// The heated soil is a plain object toggle with no tween.
        /// </summary>
        private void ShowHeatingSoil () => heatSoil.gameObject.SetActive (true);

        private void HideHeatingSoil () => heatSoil.gameObject.SetActive (false);
    }
}
