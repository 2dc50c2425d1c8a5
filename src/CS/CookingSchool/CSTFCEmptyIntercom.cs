/*
 * Reports true once the kitchen intercom has nothing shown or queued, and only after at least one
 * second has passed since the component was enabled.
 */
using CS.GUI;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCEmptyIntercom : MonoBehaviour, ICookSchoolTaskFinishCondition
	{
		/// <summary>
		/// MaxValue plus one is still MaxValue, so Check stays false until OnEnable has run.
		/// </summary>
		private float enabledTime = float.MaxValue;

		private void OnEnable()
		{
			enabledTime = Time.unscaledTime;
		}

		public bool Check()
		{
			// Unscaled time ignores Time.timeScale, so the one-second delay runs at real speed.
			return Time.unscaledTime >= enabledTime + 1 && !GUIKitchen.Me.intercom.ShowsAnythingOrHasSomethingToShow;
		}
	}
}
