using CS.GUI.TV;
using UnityEngine;

namespace CS.CookingSchool
{
	/// <summary>
	/// Done when recipe info is showing on any TV.
	/// </summary>
	public class CSTFCClickTVOrder : MonoBehaviour, ICookSchoolTaskFinishCondition
	{
		//This Script Will Complete When the Recipe info opens in the TV screen.

		public bool Check()
		{
			return TVUI.ShowingRecipeInfoInAnyTV;
		}
    }
}
