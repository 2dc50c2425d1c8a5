/*
 * Spawns a mutant lure item and stays hidden until the mutant whose configuration names this item
 * as its lure has been unlocked. Start finds that mutant, subscribes to unlock events and
 * deactivates the object if there is no match or the mutant is still locked. OnDestroy removes the
 * subscription. ItemCount gives 999 in sandbox mode, otherwise the limited-product count,
 * otherwise the base count.
 */
using System.Linq;

using Configuration;

using Shelter.Mutants;
using UnityEngine;

namespace Shelter
{
	public class MutantLureSpawner : CustomSpawner
	{
        MutantType typeFromID;

        public override int ItemCount {
            get {
                if (LanleTix.Singleton<GameManager>.Me.IsSandboxMode)
                {
                    return 999;
                }
                int count = 0;
                // Comparing with true treats a missing service or manager the same as a failed
                // lookup, so the base count is used.
                if (Game.CurrentShelterGameService?.LimitedProductManager?.TryGetProductCount(ID, out count) == true) {
                    return count;
                }
                return base.ItemCount;
            }
        }

        private void OnDestroy()
        {
            if (LanleTix.TemporalSingleton<ShelterMutantsManager>.Me != null)
            {
                LanleTix.TemporalSingleton<ShelterMutantsManager>.Me.MutantUnlocked -= Activate;
            }
        }

        protected override void Start()
        {
            base.Start();

            if (LanleTix.TemporalSingleton < ShelterMutantsManager >.Me != null)
            {
                // The subscription is made before any deactivation, so a hidden spawner still
                // receives the unlock event that activates it.
                LanleTix.TemporalSingleton < ShelterMutantsManager >.Me.MutantUnlocked += Activate;
            }

			var mutants = Game.Configurations.Shelter.Mutants.MutantTypes;
			// A mutant matches when its mutantLureID equals this spawner's itemID.
			var currentMutant = mutants.FirstOrDefault(mutant => mutant.mutantLureID == itemID);

			if (currentMutant == null)
            {
				Deactivate();
				return;
			}

			typeFromID = currentMutant.mutantType;
			if (!IsMutantTypeUnlocked())
            {
				Deactivate();
			}
        }

        private void Deactivate()
        {
	        gameObject.SetActive(false);
        }

        public void Activate(MutantType mutantType)
        {
            // An unlock of a different mutant does not activate this spawner but still refreshes
            // the model count.
            if (typeFromID == mutantType)
            {
                gameObject.SetActive(true);
            }
            UpdateModelCount();
        }

		private bool IsMutantTypeUnlocked()
		{
			var mutantManager = LanleTix.TemporalSingleton<ShelterMutantsManager>.Me;
			bool isMutantUnlocked;
            // A type missing from UnlockedMutants counts as locked.
            if (mutantManager.UnlockedMutants.TryGetValue(typeFromID, out isMutantUnlocked))
				return isMutantUnlocked;
			return false;
		}
	}
}
