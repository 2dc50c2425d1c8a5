/*
 * Drives the recipes window, switching between the recipe list and the details wrapper. `Update`
 * also keeps the cooking points and fame readouts in step with `PlayerStats`. `ShowRecipeInfo`
 * hides the list and passes `BackFromDetails` as the close callback, so buying from the details
 * view returns to the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using WI;

namespace CS.GUI.ScreenUI {
	public class ScreenGUIRecipes : ScreenGUIWindowBase {
		[SerializeField] private ScreenGUIRecipesList list;
		[SerializeField] private ScreenGUIRecipeInfoWrapper recipeInfo;
		[SerializeField] private Text pointsText;
		[SerializeField] private Text fameText;
		[SerializeField] private Image fameStarsMask;
		[SerializeField] private Image fameFillMask;

		public ScreenGUIRecipesList List { get { return list; } }
		
		/// <summary>
		/// The window refuses to hide while the details view is open.
		/// </summary>
		public override bool CanHide {
			get { return !recipeInfo.gameObject.activeInHierarchy; }
		}
		
		/// <summary>
		/// Starting at -1 makes the first `Update` write the texts, since the stats are compared
		/// against these values.
		/// </summary>
		private int currentPoints = -1;
		private int currentFame = -1;

		protected void Update() {
		if (Player.Me.HasAbilityForSchool(PlayerActionAbility.RightClickNotebook) && Game.Input.RightClick.GetButtonDown() && recipeInfo.IsActive) {
				BackFromDetails();
			}
			if ( PlayerStats.Me.cookingPoints != currentPoints ) {
				currentPoints = PlayerStats.Me.cookingPoints;
				pointsText.text = currentPoints.ToString();
			}
			if ( PlayerStats.Me.fame != currentFame ) {
				currentFame = PlayerStats.Me.fame;
				fameText.text = currentFame.ToString();
				// Each fame level fills a fifth of the stars: level 3 gives 0.6, level 5 gives 1.
				fameStarsMask.fillAmount = PlayerStats.Me.fameLevel * 0.2f;
				fameFillMask.fillAmount = PlayerStats.Me.GetNextFameLevelProgress();
			}
		}

		public override void Show() {
			base.Show();
			recipeInfo.Hide();
			list.ShowRecipes();
		}

		public void BackFromDetails() {
			recipeInfo.Hide();
			list.ShowRecipes();
		}

		private void BackFromDetails(int recipeID)
		{
			BackFromDetails();
		}

		public void ShowRecipeInfo( Recipe r, bool showUpgraded ) {
			list.Hide();
			recipeInfo.Show(r, showUpgraded, BackFromDetails);
		}
	}
}
