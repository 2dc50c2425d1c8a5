/*
 * Money display for the shelter that hides itself in sandbox mode and shows whole amounts with
 * group separators. After the base update, it returns the text to the golden colour whenever no
 * animation runs and the display is visible.
 */
using Shelter.GUI;
using UnityEngine;

namespace Shelter.GUI
{
	public class GUIShelterMoneyMonitor : GUIMoneyMonitorTMP
	{
		private void Start()
		{
			if (LanleTix.Singleton<GameManager>.Me.IsSandboxMode)
			{
				base.Alpha = 0f;
			}
		}

		protected override void Update()
		{
			base.Update();
			if (!isAnimating && base.Alpha > 0f)
			{
				SetTextColor(goldenColor);
			}
		}

		protected override string FormatCash(float cashValue)
		{
			return FormatMoney(cashValue);
		}

		public static string FormatMoney(float cashValue)
		{
			// Rounds to the nearest integer, then formats with group separators, e.g. 1234.6
			// becomes "1,235" in English.
			return $"{Mathf.RoundToInt(cashValue):n0}";
		}
	}
}
