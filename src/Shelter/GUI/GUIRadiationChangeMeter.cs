using TMPro;
using UnityEngine;

namespace Shelter.GUI
{
	/// <summary>
	/// Shows how a dish moves its faction's camp radiation. Dishes for a faction quest or a special
	/// order, and dishes with no faction (sandbox), leave the radiation alone, so the meter is
	/// hidden for them.
	/// </summary>
	public class GUIRadiationChangeMeter : MonoBehaviour
	{
		[SerializeField] private TMP_Text changeText;
		[SerializeField] private GameObject increaseIndicator;
		[SerializeField] private GameObject decreaseIndicator;
		[SerializeField] private GameObject noChangeIndicator;

		/// <summary>
		/// The last change shown; 0 while hidden.
		/// </summary>
		public int RadiationChange { get; private set; }

		public void Set(ShelterFaction faction, FactionQuest factionQuest, FactionOrder factionOrder, int dishRadiation)
		{
			if (faction == null || factionQuest != null || factionOrder != null)
			{
				RadiationChange = 0;
				gameObject.SetActive(false);
				return;
			}

			RadiationChange = RadiationCalculator.FactionRadiationChange(dishRadiation, faction.Radiation);
			gameObject.SetActive(true);

			// A positive change is shown with its sign, e.g. "+2"; a negative one reads "-2".
			changeText.text = RadiationChange > 0 ? "+" + RadiationChange : RadiationChange.ToString();
			increaseIndicator.SetActive(RadiationChange > 0);
			decreaseIndicator.SetActive(RadiationChange < 0);
			noChangeIndicator.SetActive(RadiationChange == 0);
		}
	}
}
