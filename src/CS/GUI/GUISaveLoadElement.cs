/*
 * Shows one save as a row with its name and formatted date, and forwards clicks to the handler
 * given in SetData.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
	public class GUISaveLoadElement : MonoBehaviour
	{
		[SerializeField] private Text nameText;
		[SerializeField] private Text dateText;
		private Action<GUISaveLoadElement> onClick;
		public GUISaveLoad.BasicSavegameData Data { get; set; }

		public void SetData(GUISaveLoad.BasicSavegameData data, Action<GUISaveLoadElement> onClick)
		{
			Data = data;
			this.onClick = onClick;
			nameText.text = data.name;

			// MinValue marks the "new save" placeholder, which shows no date.
			if (data.date == DateTime.MinValue)
			{
				dateText.text = "";
			}
			else
			{
				// Day without a leading zero, abbreviated month and 24-hour time, formatted for
				// the current culture.
				dateText.text = Localization.Get("displ_SaveTime") + data.date.ToString("d MMM yyyy, HH:mm", CultureInfo.CurrentCulture);
			}
		}

		public void ClickAction()
		{
			// The handler can be null, as for a renamed placeholder row, and then clicks do
			// nothing.
			onClick?.Invoke(this);
		}
	}
}
