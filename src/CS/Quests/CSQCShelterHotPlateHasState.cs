/*
 * Quest condition that passes while at least one shelter hot plate matches the configured product
 * and heat state. Apply pairs each shelter hot plate heater with its heat trigger. Check, called
 * afterwards, tests the pairs until one matches. Each requirement is skipped when its toggle is
 * off, so with both off any hot plate passes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace CS.Quests
{
    public class CSQCShelterHotPlateHasState : CSQuestCondition
	{
		[SerializeField] private bool requireProduct = false;
		[ConditionalHide(false, ConditionalSourceField = "requireProduct", HideInInspector = true)]
		[SerializeField] private int requiredProductId = default;
		[SerializeField] private bool requireActiveState = false;
		[ConditionalHide(false, ConditionalSourceField = "requireActiveState", HideInInspector = true)]
		[SerializeField] private bool requireIsActive;

		/// <summary>
		/// Keyed by heater, so each heater may appear only once; Dictionary.Add throws if two
		/// triggers share a heater.
		/// </summary>
		Dictionary<ShelterHotPlateHeater, HeatTrigger> hotPlateHeaters = new Dictionary<ShelterHotPlateHeater, HeatTrigger>();

		public override void Apply()
		{
			base.Apply();

			List<HeatTrigger> heatTriggersCollection = FindObjectsOfType<HeatTrigger>().ToList().FindAll(x => x.CustomIHeater is ShelterHotPlateHeater);
			// Cleared first so that a repeated Apply starts from an empty map.
			hotPlateHeaters.Clear();
			foreach (HeatTrigger trigger in heatTriggersCollection)
			{
				hotPlateHeaters.Add(trigger.CustomIHeater as ShelterHotPlateHeater, trigger);
			}
		}

		public override bool Check()
		{
			// If Apply found no hot plates, Check always returns false.
			foreach(var kvp in hotPlateHeaters)
			{
				if(HeatTriggerHasRequiredState(kvp.Key, kvp.Value) == true)
				{
					return true;
				}
			}

			return false;
		}

		private bool HeatTriggerHasRequiredState(ShelterHotPlateHeater hotPlate, HeatTrigger heater)
		{
			bool validationResult = true;

			// Check if there's correct product with required ID on hot plate.
			if(requireProduct == true)
			{
				// The product rule passes if any attached movable carries a ProductPart with the
				// required ID.
				validationResult = false;
				foreach(MovablePhysics attachedMovable in heater.Attached)
				{
					ProductPart productPart = attachedMovable.GetComponent<ProductPart>();
					if(productPart != null && productPart.ID == requiredProductId)
					{
						validationResult = true;
					}
				}
			}
			
			if(requireActiveState == true)
			{
				// && binds tighter than ||, so this reads as "wants active but has no heat" or
				// "wants inactive but has heat". With requireIsActive true, Heat 0 fails and Heat
				// 0.5 passes.
				if(requireIsActive == true && hotPlate.Heat <= 0f || requireIsActive == false && hotPlate.Heat > 0f)
				{
					validationResult = false;
				}
			}

			return validationResult;
		}
	}
}
