/*
 * Holds a pourable booster whose starting amount and per-use pour amount come from the first
 * configuration entry matching its type. Each application subtracts the pour amount and replaces
 * any running liquid effect with a new one. The cap opens and closes through a single coroutine
 * that moves the cap into the "InMove" layer, plays a sound, runs the cap animation and shows or
 * hides the cap object. BoosterSave saves the remaining amount, and ApplySave writes it back on
 * load.
 */
using System;
using System.Collections;
using System.Linq;

using DarkTonic.MasterAudio;
using UnityEngine;

namespace Shelter
{
	public class Booster : DummyMovable, IOpenable
	{
		public enum Types
		{
			None = 0,
			X25 = 1,
			C60 = 2,
			Y3 = 3,
			B17 = 4,
		}

		/// <summary>
		/// Awake overwrites this with the configured boosterQuantity, and ApplySave overwrites it
		/// again on load, so the 100 only applies before Awake runs.
		/// </summary>
		public int FakeQuantity = 100;
		public Types    CurrentType => currentType;
		/// <summary>
		/// There is no clamp, so an amount of 10 with a pour of 25 becomes -15 after one use and
		/// still reads as unusable.
		/// </summary>
		public bool IsBoosterUsable => FakeQuantity > 0;
		public bool IsOpened { get; private set; }


        [SerializeField]
		private Types currentType;
        [SerializeField]
        protected string customOpenCapSound;


        [Header("Cap animation")]
		[SerializeField]	private MovableAnimationController    capAnimationController;
		[SerializeField]	private GameObject                    capGameobject;
		private Coroutine currentCapRoutine;

		[Header("Particles")]
		[SerializeField]
		private       VFXType    boosteLiquidForm   = VFXType.BoosterGrower25;
		[SerializeField] private VFXType    boosterAppliedParticle = VFXType.BoosterExplosion;
		[SerializeField]	private       Transform liquidParticlesStartTransform;
		[SerializeField]	private       float     timeToParticleSpawnAfterUse;

		public VFXType BoosterParticle => boosterAppliedParticle;

        public float TimeToParticleSpawnAfterUse => timeToParticleSpawnAfterUse;

        private QualityVFXController VFXController;
        private ParticleSystem liquidParticles;
        private int pourQuantity;
        public override void Awake ()
		{
			base.Awake();
            
            // Both the quantity and the pour amount come from the same first matching entry.
            var data = Game.Configurations.Shelter.Farm.BoostersData.Where(x => x.type == currentType).FirstOrDefault();
            FakeQuantity = data.boosterQuantity;
            pourQuantity = data.boosterPourQuantity;
        }


		public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
		{
			base.OnHover(over, beforeClick, LookForRange);
			ShowOnHover(over, beforeClick);
		}
        public void OpenClose(bool shouldOpen = true, Action onEnd = null)
		{
			// The call is skipped only when the booster is already in the requested state and no
			// animation is running. While a cap animation is running, any request stops it and
			// starts over.
			if (shouldOpen == IsOpened && currentCapRoutine == null) return;
			if (currentCapRoutine != null) StopCoroutine(currentCapRoutine);
			// In CapCoroutine, state 0 means open and state 1 means close.
			currentCapRoutine = StartCoroutine(CapCoroutine(shouldOpen ? 0 : 1, onEnd));
		}
        public void ProcessBoosterApplication()
        {
            // For example, 100 with a pour of 25 leaves 75 after one application.
            FakeQuantity -= pourQuantity;
            PlayParticles();
        }

		private void PlayParticles()
		{
			// The VFX controller is looked up the first time and then cached for later pours.
			if(VFXController == null)
				VFXController = LanleTix.Singleton<QualityManager>.Me.GetVFX(boosteLiquidForm);

            // The previous effect is released first, so only one liquid effect is tracked at a
            // time.
            DestroyCurrentParticles();
            liquidParticles = LanleTix.Singleton<QualityManager>.Me.CreateAndPlayParticle(VFXController, liquidParticlesStartTransform);
            
        }
        public void StopParticles()
        {
			if (liquidParticles != null)
			{
				liquidParticles.Stop(true);
				DestroyCurrentParticles();
			}
        }

		private void DestroyCurrentParticles()
		{
            if (liquidParticles != null)
            {
                // The 3.5 second delay lets particles already emitted play out. The reference is
                // cleared right away, so later calls skip this object.
                Destroy(liquidParticles.gameObject, 3.5f);
                liquidParticles = null;
            }
        }

		private IEnumerator CapCoroutine(int state = 0, Action onEnd = null)
		{
			MovableBackup mb = capGameobject.GetComponent<MovableBackup>();
			mb.SetLayer(LayerMask.NameToLayer("InMove"), null);
			// An open request on a cap that is already hidden turns into a close. A close request
			// always stays a close.
			if (state == 0) state = capGameobject.activeSelf ? 0 : 1;
			// This is set before the animation runs, so the check in OpenClose sees the new state
			// at once.
			IsOpened = state == 0;
			if (state == 0)
                MasterAudio.PlaySound3DAtTransform(string.IsNullOrEmpty(customOpenCapSound) ? "Bottle_Open_Cap" : customOpenCapSound, transform);
            else
                MasterAudio.PlaySound3DAtTransform("Bottle_Close1", transform, 1, null, 0.25f);
            // The cap is shown before the closing animation so it is visible. It is hidden only
            // after the opening animation ends.
            if (state == 1) capGameobject.SetActive(true);
			capAnimationController.CrossFade(MovableAnimationType.ACTION, state);
			yield return StartCoroutine(capAnimationController.WaitForAnimationEnd(MovableAnimationType.ACTION, state));
			if (state == 0) capGameobject.SetActive(false);
			mb.RevertLayer();
			// The routine is cleared before onEnd runs, so the callback can call OpenClose again
			// without stopping itself.
			currentCapRoutine = null;
			onEnd?.Invoke();
		}

		public void ApplySave(int quantityLeft)
		{
			FakeQuantity = quantityLeft;
		}
        public override ISavePack SaveYourself()
        {
			return new BoosterSave().Set(this);
        }
    }
}
