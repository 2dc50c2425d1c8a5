/*
 * On completion, applies the cooking-school setup element found on the configured transform; if
 * the transform has no such component, nothing else happens.
 */
namespace Shelter.Tutorial
{
	using CS.CookingSchool;

	using UnityEngine;

	public class ShelterCSTSTutorialTracker : BaseShelterTutorialTracker
	{
		[SerializeField]
		private Transform elementToApply;

		protected override void HandleComplete()
		{
			var setupElement = this.elementToApply.GetComponent<ICookSchoolTaskSetupElement>();

			if (setupElement != null)
			{
				setupElement.Apply();
			}
		}
	}
}
