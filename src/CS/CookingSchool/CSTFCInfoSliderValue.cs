/*
 * Check throws on every call, so this component cannot serve as a finish condition, and
 * targetValue is never read.
 */
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCInfoSliderValue : MonoBehaviour, ICookSchoolTaskFinishCondition
	{
		[Tooltip("Value in range 0 - 1. 1 = 100%")]
		public float targetValue = 1;

		public bool Check()
		{
            throw new System.Exception("Deprecated. Do not use this script.");
		}
	}
}
