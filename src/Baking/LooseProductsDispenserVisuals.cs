/*
 * Drives the dispenser's look: a knob tweened between two local rotations with DOTween, a content
 * renderer whose material follows the product, and a particle system rebuilt for each product. The
 * owning dispenser calls UpdateStateForLooseProduct whenever its product changes, and calls the
 * open, particle, stop and close methods around each dispense. EstimatedPrewarmTime tells the
 * dispenser how long to wait after starting the particles, and is 0 when no quality controller
 * exists.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Baking
{
	public class LooseProductsDispenserVisuals : MonoBehaviour
	{
		public float EstimatedPrewarmTime
		{
			get
			{
				if (VirtualDispenseParticleQualityController == null)
					return 0f;
				return VirtualDispenseParticleQualityController.EstimatedPrewarmTime;
			}
		}

		[SerializeField]
		private LooseProductsDispenser ownerDispenser;

		[SerializeField]
		private GameObject knobGameObject;

		[SerializeField]
		private MeshRenderer looseProductContentRenderer;

		[SerializeField]
		private Vector3 dispenseActiveKnobLocalEuler;

		[SerializeField]
		private Vector3 dispenseInactiveKnobLocalEuler;

		[SerializeField]
		private float dispenseKnobAnimationSeconds;

		[SerializeField]
		private Transform virtualParticleSpawnPosition;

		private ParticleSystem VirtualDispenseParticleSystem { get; set; }

		private QualityVFXController VirtualDispenseParticleQualityController { get; set; }

		/// <summary> ID of the loose product of which this dispenser will spawn instances, or -1 if not set </summary>
		public void UpdateStateForLooseProduct(int looseProductID)
		{
			UpdateContentRenderer(looseProductID);
			CreateVirtualDispenseParticles(looseProductID);
		}

        public void PlayOpenOutput()
        {
			// Reads the reference once and returns without animating when no knob is assigned;
			// otherwise tweens to the active rotation over dispenseKnobAnimationSeconds.
			var localKnobGameObjReference = knobGameObject;
			if (localKnobGameObjReference == null)
				return;

			localKnobGameObjReference.transform.DOLocalRotate(dispenseActiveKnobLocalEuler, dispenseKnobAnimationSeconds);
        }

		public void PlayCloseOutput()
		{
            var localKnobGameObjReference = knobGameObject;
            if (localKnobGameObjReference == null)
                return;

            localKnobGameObjReference.transform.DOLocalRotate(dispenseInactiveKnobLocalEuler, dispenseKnobAnimationSeconds);
        }

		/// <summary>
		/// enableLoop is false for the one-shot topping-tool fill and true for instance spawning.
		/// Emission is turned back on because StopDispenseParticles turns it off.
		/// </summary>
		public void PlayDispenseParticles(bool enableLoop)
        {
			if (VirtualDispenseParticleSystem != null)
            {
				if (VirtualDispenseParticleQualityController != null)
				{
					VirtualDispenseParticleQualityController.SetEmissionEnabledRecursive(enabled: true);
                    VirtualDispenseParticleQualityController.SetLoopEnabledRecursive(enableLoop);
				}

                VirtualDispenseParticleSystem.Play();
            }
        }

        public void StopDispenseParticles()
        {
            if (VirtualDispenseParticleSystem != null)
            {
                if (VirtualDispenseParticleQualityController != null)
                {
                    VirtualDispenseParticleQualityController.SetEmissionEnabledRecursive(enabled: false);
                }

				//So we dont leave all the particles that are already spawned
                VirtualDispenseParticleSystem.Stop(withChildren: true);
            }
        }

        private void UpdateContentRenderer(int looseProductID)
		{
			if (looseProductContentRenderer == null)
				return;
			
			// -1 hides the content. Otherwise the configured dispenser material is used, and the
			// current material stays when no data or material is found.
			if (looseProductID == -1)
            {
				looseProductContentRenderer.enabled = false;
				return;
            }

            var looseProductData = Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(looseProductID);
			looseProductContentRenderer.enabled = true;
			looseProductContentRenderer.sharedMaterial = looseProductData?.ToppingDispenserMaterial ?? looseProductContentRenderer.sharedMaterial;
        }

		private void CreateVirtualDispenseParticles(int looseProductID)
        {
			// -1 returns early and leaves any existing particle system in place.
			if (looseProductID == -1)
				return;

			// The previous product's system is destroyed before a new one is made under
			// virtualParticleSpawnPosition.
			if (VirtualDispenseParticleSystem != null)
				Destroy(VirtualDispenseParticleSystem.gameObject);

            try
            {
                var looseProductData = Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(looseProductID);
                // Decoration-side dispensers use the data's decoration particle type; every other
                // dispenser type uses the pantry one.
                if (ownerDispenser.DispenserType == LooseProductsDispenserType.DecorationSide)
                    VirtualDispenseParticleSystem = LanleTix.Singleton<QualityManager>.Me.TryCreateParticles(looseProductData.DecorationSideParticleType, virtualParticleSpawnPosition);
                else
                    VirtualDispenseParticleSystem = LanleTix.Singleton<QualityManager>.Me.TryCreateParticles(looseProductData.PantrySideParticleType, virtualParticleSpawnPosition);

                VirtualDispenseParticleQualityController = VirtualDispenseParticleSystem.GetComponent<QualityVFXController>();
            }
            catch (Exception ex)
            {
                // Failures are logged with the ID and stack trace rather than thrown, so they
                // don't escape SetLooseProductID.
                Debug.LogError(string.Format("Failed to create virtual dispense particles for loose product of ID {0}.\n{1}\n{2}", looseProductID, ex.Message, ex.StackTrace));
            }

			// New particles are stopped at once, so the dispenser stays idle until a dispense
			// plays them.
			StopDispenseParticles();
        }
	}
}
