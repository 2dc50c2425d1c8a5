/*
 * Shows the details of one recipe and sets up the buy button beneath it. `Show` activates the
 * object and fills `recipeInfo` with either the recipe itself or, when `showUpgraded` is set, its
 * upgrade template looked up by `UpgradeID`. It then clears the back switcher, initialises the buy
 * button with the base recipe, and calls `SetInfoButtonData`. That makes the info button call
 * `Show` again with the flag flipped, so repeated clicks alternate between the base view and the
 * upgraded view.
 */
using System;
using CS.GUI.TV;
using UnityEngine;
using LanleTix;

namespace CS.GUI.ScreenUI {
	public class ScreenGUIRecipeInfoWrapper : MonoBehaviour {
		[SerializeField] private TVUIRecipeInfo recipeInfo;
		[SerializeField] private SelectedDeselectedSpriteSwitcher backSwitcher;
		private RecipeBuyButton rbb;

		[SerializeField] new private BuyRecipeButton buyRecipeButton;

		public bool IsActive { get { return gameObject.activeSelf; } }

		public void Hide() {
			gameObject.SetActive(false);
		}

		public void Show( Recipe r, bool showUpgraded, Action performOnClose = null ) {
			gameObject.SetActive(true);

			if ( showUpgraded ) {
				recipeInfo.SetData(TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(r.UpgradeID));
			} else {
				recipeInfo.SetData(r);
			}
			if ( backSwitcher != null ) {
				backSwitcher.SetSelected(false);
			}
			// Both buy and upgrade share this one callback; it ignores the recipe ID and only runs
			// `performOnClose`.
			Action<int> buyAction = (recipeID) => {
				performOnClose?.Invoke();
			};
			buyRecipeButton.Init(r, null, buyAction, buyAction);
			SetInfoButtonData(r, showUpgraded);
		}

		public void Show( Recipe r, bool showUpgraded, Action<int> buyAction, Action<int> upgradeAction, Action performOnClose = null ) {
			gameObject.SetActive(true);

			if ( showUpgraded ) {
				recipeInfo.SetData(TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(r.UpgradeID));
			} else {
				recipeInfo.SetData(r);
			}
			if ( backSwitcher != null ) {
				backSwitcher.SetSelected(false);
			}

			buyRecipeButton.Init(r, null, buyAction, upgradeAction);

			SetInfoButtonData(r, showUpgraded, buyAction, upgradeAction);
		}

		public void SetInfoButtonData( Recipe r, bool showsUpgraded, Action<int> buyAction, Action<int> upgradeAction ) {
			// The lambda captures `r` and the callbacks. Each toggle re-enters `Show` with the
			// same base recipe, so the buy button always targets `r`, not the upgrade being
			// displayed.
			buyRecipeButton.SetInfoButtonOnClick(() => {
				Show(r, !showsUpgraded, buyAction, upgradeAction);
			}, showsUpgraded);
		}

		public void SetInfoButtonData( Recipe r, bool showsUpgraded) {
			buyRecipeButton.SetInfoButtonOnClick(() => {
				Show(r, !showsUpgraded);
			}, showsUpgraded);
		}

		private void Update() {
			if ( rbb != null ) {
				rbb.Update();
			}
		}
	}
}
