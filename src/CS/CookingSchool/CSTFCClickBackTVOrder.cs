/*
 * Reports true while no TV shows recipe info, which is the negation of the flag that
 * CSTFCClickTVOrder returns.
 */
using CS.GUI.TV;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCClickBackTVOrder : MonoBehaviour, ICookSchoolTaskFinishCondition
	{
		public bool Check()
		{
			return !TVUI.ShowingRecipeInfoInAnyTV;
		}
    }
}
