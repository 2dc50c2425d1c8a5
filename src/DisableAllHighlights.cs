/*
 * Cooking-school task setup step that clears every tutorial UI highlight when applied.
 */
using UnityEngine;
using CS;

public class DisableAllHighlights : MonoBehaviour, CS.CookingSchool.ICookSchoolTaskSetupElement
{
	public void Apply()
	{
		LanleTix.TemporalSingleton<CS.GUI.UITutorialHighlightController>.Me.ClearAllHighlights();
	}
}
