using System.Linq;
using TMPro;
using UnityEngine;
using WI;

namespace CS.GUI
{
	/// <summary>
	/// End-of-day window: the day's orders, cash, fame and cooking points, with the fame summary
	/// running from the fame the day started with. Time is paused while it is open; Accept closes
	/// it, and Accepted then tells the day flow to go on.
	/// </summary>
	public class GUIDaySummary : GUIGenericWindow
	{
		[SerializeField] private TMP_Text dayNumberText;
		[SerializeField] private TMP_Text ordersText;
		[SerializeField] private TMP_Text dishesText;
		[SerializeField] private TMP_Text cashText;
		[SerializeField] private TMP_Text totalCashText;
		[SerializeField] private GUIFameSummary fameSummary;

		public bool Accepted { get; private set; }

		public void OpenWindow(PlayerStats.DayHistory thisDay, PlayerStats.DayHistory previousDay, int dishes)
		{
			if (dayNumberText != null)
			{
				dayNumberText.text = thisDay.dayNum.ToString();
			}
			if (ordersText != null)
			{
				ordersText.text = thisDay.ordersFinished + "/" + thisDay.ordersReceived;
			}
			if (dishesText != null)
			{
				dishesText.text = dishes.ToString();
			}
			if (cashText != null)
			{
				float dailyCash = thisDay.dailyCash != null ? thisDay.dailyCash.Values.Sum() : 0f;
				cashText.text = Mathf.RoundToInt(dailyCash).ToString();
			}
			if (totalCashText != null)
			{
				totalCashText.text = Mathf.RoundToInt(thisDay.entireCash).ToString();
			}

			OpenWindow();

			if (fameSummary != null)
			{
				var args = new GUIFameSummary.Args()
				{
					fameDelta = (int)thisDay.dailyFame,
					pointsDelta = (int)thisDay.dailyCP,
					previousFame = (int)(previousDay != null ? previousDay.entireFame : 0)
				};
				fameSummary.Reset();
				fameSummary.HideImmediate();
				Game.Coroutines.StartCoroutine(fameSummary.ShowFame(args, 0.5f));
			}
		}

		public override void OpenWindow()
		{
			base.OpenWindow();
			LanleTix.Singleton<GameManager>.Me.PauseTime();
			Accepted = false;
		}

		public override void CloseWindow()
		{
			base.CloseWindow();
			LanleTix.Singleton<GameManager>.Me.UnpauseTime();
			Accepted = true;
		}

		private void Update()
		{
			if (IsActive && Game.Input.Accept.GetButtonDown())
			{
				CloseWindow();
			}
		}
	}
}
