/*
 * Fills the day summary's finance panel from the player's daily cash records, and shows only while
 * the game state is Baking. OpenWindow first opens the base window, then SetData writes income,
 * expenses, net cash change, bake points and perk points. Last, it raises the finance-view-shown
 * event on the baking service.
 */
using WI;
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LanleTix;
using System.Linq;

namespace Baking.GUI.DaySummary
{
	public class FinanceSummaryView : ConditionalAppearanceWindow
	{
		[SerializeField]
		[Header("Finance Summary View")]
		private TextMeshProUGUI tmpTotalBakeBucks;

		[SerializeField]
		private ValueChangeInfo totalBBChange;

		[SerializeField]
		private TextMeshProUGUI tmpTotalIncome;

		[SerializeField]
		private TextMeshProUGUI tmpSpecialOrders;

		[SerializeField]
		private TextMeshProUGUI tmpSoldPastries;

		[SerializeField]
		private TextMeshProUGUI tmpTotalExpenses;

		[SerializeField]
		private TextMeshProUGUI tmpProducts;

		[SerializeField]
		private TextMeshProUGUI tmpMisc;

		[SerializeField]
		private TextMeshProUGUI tmpUtensils;

		// bake points

		[SerializeField]
		private TextMeshProUGUI tmpTotalBakePoints;

		[SerializeField]
		private ValueChangeInfo totalBPChange;

		// perk points

		[SerializeField]
		private TextMeshProUGUI tmpTotalPerkPoints;

		[SerializeField]
		private ValueChangeInfo totalPPChange;

		protected override bool ShouldHideCursorForJoystick => true;

		public override bool ShouldShowWindow()
		{
			return GameManager.Me.GameState == GameState.Baking;
		}

		public override void OpenWindow()
		{
			base.OpenWindow();
			SetData();
			Game.Services.GetService<BakingService>()?.OthersEvents?.NotifyDaySummaryFinanceViewShown();
		}

		private void SetData()
		{
			PlayerStats stats = PlayerStats.Me;

			tmpTotalBakeBucks.text = ((int)stats.Cash).ToString();

			// expenses

			var allExpensesTypes = PlayerStats.ExpenseTypes
				.Union(new[] { PlayerStats.CashType.DUMMY }).Distinct();
			// Expenses cover every listed expense type plus DUMMY, which Union adds only once;
			// each cash total here is truncated to int.
			int totalExpenses = (int)stats.GetDailyCashByType(allExpensesTypes);

			// income

			int income = (int)stats.GetDailyCashByType(PlayerStats.CashType.PASTRY);
			int specialOrders = (int)stats.GetDailyCashByType(PlayerStats.CashType.SPECIALORDERS);
			tmpSoldPastries.SetText(income.ToString());
			tmpSpecialOrders.SetText(specialOrders.ToString());

			// Total income is pastry sales plus special orders.
			int totalIncome = income + specialOrders;

			// total BB change

			totalBBChange.SetData(totalIncome - Mathf.Abs(totalExpenses));

			tmpTotalExpenses.SetText(totalExpenses.ToString());
			tmpTotalIncome.SetText(totalIncome.ToString());

			// expenses categories

			tmpProducts.SetText(((int)stats.GetDailyCashByType(PlayerStats.CashType.PRODUCTS)).ToString());
			// Misc shows the DUMMY type, and utensils combine containers and tools.
			tmpMisc.SetText(((int)stats.GetDailyCashByType(PlayerStats.CashType.DUMMY)).ToString());
			tmpUtensils.SetText(((int)stats.GetDailyCashByType(new[] { PlayerStats.CashType.CONTAINERS, PlayerStats.CashType.TOOLS })).ToString());

			// bake points
			totalBPChange.SetData((int)stats.DailyCP);
			tmpTotalBakePoints.SetText(stats.cookingPoints.ToString());

			// perk points
			if (tmpTotalPerkPoints != null)
			{
				// Perk point fields are optional and are read from the baking service's
				// PlayerStats rather than PlayerStats.Me.
				tmpTotalPerkPoints.SetText(Game.Services.GetService<BakingService>().PlayerStats.PerkPoints.ToString());
			}
			if (totalPPChange != null)
			{
				totalPPChange.SetData(Game.Services.GetService<BakingService>().PlayerStats.DailyPerkPointsChange);
			}
		}
	}
}
