/*
 * Reports true while the cursor is over any TV.
 */
using CS.GUI.TV;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCHoverTV : MonoBehaviour, ICookSchoolTaskFinishCondition
	{
		public bool Check()
		{
			return TVUI.CursorIsOverAnyTV;
		}
	}
}
