/*
 * Writes the day's money figures into four optional labels, each rounded to a whole number. A day
 * with no money record shows zeros, but dayData itself is dereferenced and must not be null.
 */
using Sushi.DataArchive;
using TMPro;
using UnityEngine;

namespace Sushi.GUI.DaySummary
{
    /// <summary>
    /// The day's income, expenses, their balance and the money held at the end of the day.
    /// </summary>
    public class GUISushiDaySummaryMoneyInfo : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text incomeLabel;

        [SerializeField]
        private TMP_Text expensesLabel;

        [SerializeField]
        private TMP_Text balanceLabel;

        [SerializeField]
        private TMP_Text totalMoneyLabel;

        public void Refresh(DayData dayData)
        {
            DayMoneyData money = dayData.Money;
            float income = money?.Income ?? 0f;
            float expenses = money?.Expenses ?? 0f;

            SetText(incomeLabel, Mathf.RoundToInt(income).ToString());
            SetText(expensesLabel, Mathf.RoundToInt(expenses).ToString());
            // The balance rounds the exact difference, not the two rounded labels: income 10.4 and
            // expenses 3.6 show 10, 4 and 7.
            SetText(balanceLabel, Mathf.RoundToInt(income - expenses).ToString());
            SetText(totalMoneyLabel, Mathf.RoundToInt(money?.TotalMoney ?? 0f).ToString());
        }

        private static void SetText(TMP_Text label, string text)
        {
            if (label != null)
            {
                label.text = text;
            }
        }
    }
}
