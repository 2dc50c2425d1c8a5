using System.Collections.Generic;
using UnityEngine;

namespace CS.GUI
{
	/// <summary>
	/// Kitchen photo mode UI with category tabs: ShowCategory opens the panel of the picked category
	/// and marks its button as selected. Showing the photo mode opens the first category.
	/// </summary>
	public class GUIPhotoMode : GUIPhotoModeBase
	{
		[SerializeField]
		private List<GUICategoryAtPhotoModeButton> categoryButtons = new List<GUICategoryAtPhotoModeButton>();

		[SerializeField]
		private List<GameObject> categoryPanels = new List<GameObject>();

		public int CurrentCategory { get; private set; }

		public override void Show()
		{
			base.Show();
			ShowCategory(0);
		}

		/// <summary>
		/// The id is the index of the panel; an id outside the panels hides them all.
		/// </summary>
		public void ShowCategory(int id)
		{
			CurrentCategory = id;
			for (int i = 0; i < categoryPanels.Count; i++)
			{
				if (categoryPanels[i] != null)
				{
					categoryPanels[i].SetActive(i == id);
				}
			}
			foreach (GUICategoryAtPhotoModeButton button in categoryButtons)
			{
				if (button != null)
				{
					button.SetSelected(button.PickedID == id);
				}
			}
		}
	}
}
