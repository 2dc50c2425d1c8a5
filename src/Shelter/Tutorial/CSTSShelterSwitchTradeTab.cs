/*
 * Switches the day summary's caravan trade window to the tab at the configured index, optionally
 * one frame later. AtFinale reports whether this runs at task finale rather than setup. If no
 * trade window screen is found, nothing happens.
 */
namespace Shelter.Tutorial
{
	using System.Collections;
	using CS.CookingSchool;
	using Shelter.GUI.CaravanTrade;
	using UnityEngine;

	public class CSTSShelterSwitchTradeTab : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
	{
		public bool AtFinale => this.atfinale;

		[SerializeField]
		private int index;

		[SerializeField]
		private bool waitFrame;

		[SerializeField]
		private bool atfinale;

		public void Apply()
		{
			GUICaravanTradeWindow screen = (GUICaravanTradeWindow)LanleTix.TemporalSingleton<Shelter.GUI.GUIShelter>.Me.DaySummary.GetScreenOfType<GUICaravanTradeWindow>();
			if (screen != null)
				StartCoroutine(this.SwitchCoroutine(screen));
		}

		private IEnumerator SwitchCoroutine(GUICaravanTradeWindow screen)
		{
			// Yielding null delays the tab switch until the next frame when waitFrame is set.
			if (this.waitFrame)
				yield return null;

			screen.Tabs.SwitchToTab(this.index);
		}
	}
}
