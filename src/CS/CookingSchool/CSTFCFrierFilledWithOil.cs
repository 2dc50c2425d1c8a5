/*
 * Reports true when any frier heater found in Start is filled. The heater list is taken only once,
 * in Start.
 */
using CS.GUI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCFrierFilledWithOil : MonoBehaviour, ICookSchoolTaskFinishCondition
	{
		List<FrierHeater> heaters;

		void Start()
		{
			heaters = FindObjectsOfType<FrierHeater>().ToList();
		}

		public bool Check()
		{
			foreach (var heater in heaters)
			{
				if (heater.IsFilled)
				{
					return true;
				}
			}
			return false;
		}
	}
}
