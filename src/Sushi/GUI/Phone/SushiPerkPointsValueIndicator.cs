/*
 * Shows the player's perk points in a label and keeps it current by subscribing to the
 * points-changed event while enabled, refreshing once on enable.
 */
using UnityEngine;
using LanleTix;

namespace Sushi.GUI.Phone
{
	public class SushiPerkPointsValueIndicator : MonoBehaviour
	{
		[SerializeField] private TMPro.TextMeshProUGUI perkPointsLabel;
		[SerializeField] private bool addSpacingInBigNumbers;

		protected virtual void Awake()
		{
			// In sandbox mode the indicator hides itself when it is created.
			if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
			{
				gameObject.SetActive(false);
			}
		}

		protected virtual void OnEnable()
		{
			Game.CurrentSushiGameService.PlayerStats.PerkPointsChanged += HandleOnPerkPointsChanged;
			HandleOnPerkPointsChanged();
		}

		protected virtual void OnDisable()
		{
			Game.CurrentSushiGameService.PlayerStats.PerkPointsChanged -= HandleOnPerkPointsChanged;
		}

		private void HandleOnPerkPointsChanged()
		{
			// With the flag set, big numbers are formatted with spaces; otherwise they show as a
			// whole number with no decimals.
			var money = addSpacingInBigNumbers ? PresentationUtils.FormatPriceWithSpaces(Game.CurrentSushiGameService.PlayerStats.PerkPoints) :
							Game.CurrentSushiGameService.PlayerStats.PerkPoints.ToString("F0") ?? "0";

			if (perkPointsLabel != null)
			{
				perkPointsLabel.text = money;
			}
		}
	}
}
