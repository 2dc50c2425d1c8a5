/*
 * Reports true once the decoration with id decId has been bought.
 */
using CS.GUI.ScreenUI;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCHasDecoration : MonoBehaviour, ICookSchoolTaskFinishCondition
	{
		public int decId;

		public bool Check()
		{
			return DecorationManager.Me.IsDecorationBought(decId);
		}
	}
}
