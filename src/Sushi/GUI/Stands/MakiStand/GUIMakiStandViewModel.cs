/*
 * Derives the maki stand GUI state from the rolling mat each time Update runs: the current step,
 * whether the player can move on, which hint to show and how many ingredients the roll holds. Each
 * setter raises IsDirty only when a value actually changes, so the view can redraw just when
 * needed and then reset the flag itself. OnShowGui runs one Update and clears the flag. Rice
 * spreading progress goes to a separate view model, which is set up when spreading starts.
 */
using Configuration;

namespace Sushi.GUI.Stands.MakiStand
{
	public class GUIMakiStandViewModel
	{
		private readonly RollingMat mat;

		public MakiProcessState CurrentState { get; private set; }
		public bool IsDirty { get; set; }
		public bool IsSpreadingRice { get; private set; }
		public GUIRiceSpreadingViewModel RiceSpreadingViewModel { get; }
		public bool CanProgressState { get; private set; }
		public string HintLocId { get; private set; }
		public bool IsHintWarning { get; private set; }
		public int? MakiIngredientCount { get; private set; }

		public Clickable CurrentlyHoveredClickable => mat.RunningLogic.CurrentHoveredClickable;

		public GUIMakiStandViewModel(RollingMat mat)
		{
			this.mat = mat;
			RiceSpreadingViewModel = new GUIRiceSpreadingViewModel();
		}

		public void OnShowGui()
		{
			Update();
			IsDirty = false;
		}

		public void Update()
		{
			var activeInteraction = mat.RunningLogic.InteractionsSystem.CurrentActiveInteraction;
			var content = mat.GetActiveContent();

			// The order of checks sets the priority. Rolling wins, then any placed product or a
			// product being placed, then nori with no rice and no blob being placed; anything else
			// is the rice step.
			if (activeInteraction is RollMakiInteraction)
			{
				SetRollingState(content);
			}
			else if (content.HasAnyProductPlaced() || activeInteraction is PlaceProductOnNoriInteraction)
			{
				SetIngredientsState(activeInteraction);
			}
			else if (!content.RiceHolder.HasAnyRice && !(activeInteraction is PlaceRiceBlobOnNoriInteraction))
			{
				SetNoriState();
			}
			else
			{
				SetRiceState(activeInteraction, content);
			}
		}

		private void SetRiceState(StandInteraction activeInteraction, RollingMatContent content)
		{
			SetState(MakiProcessState.Rice);
			UpdateSpreadingRice(activeInteraction);

			// Not enough rice yet: no hint while a blob is being placed, otherwise the add rice
			// hint, and progress stays blocked.
			if (!content.RiceHolder.HasEnoughRice)
			{
				if (activeInteraction is PlaceRiceBlobOnNoriInteraction)
				{
					SetHint(string.Empty);
				}
				else
				{
					SetAddRiceHint();
				}

				SetCanProgress(false);
				return;
			}

			// With enough rice, progress waits until the surface is spread enough; no hint is
			// shown while spreading.
			SetCanProgress(content.RiceHolder.RiceSurface.IsRiceSpreadEnoughToPutIngredients());
			if (IsSpreadingRice)
			{
				SetHint(string.Empty);
			}
			else if (CanProgressState)
			{
				SetAddIngredientHint();
			}
			else // Rice is not spread thin enough to place ingredients
			{
				SetHint("DLC_Sushi_MakiStand_Hint_SpreadRice");
			}
		}

		private void SetNoriState()
		{
			SetState(MakiProcessState.Nori);
			SetCanProgress(true);
			SetAddRiceHint();
		}

		private void SetIngredientsState(StandInteraction activeInteraction)
		{
			SetState(MakiProcessState.Ingredients);

			// CanRollMaki also returns how many ingredients would be rolled, and that count is
			// shown as the roll name only when rolling is possible.
			SetCanProgress(RollMakiInteraction.CanRollMaki(mat, out var ingredientCount));

			if (CanProgressState)
			{
				SetHint("DLC_Sushi_MakiStand_Hint_RollMaki");
				SetRollName(ingredientCount);
			}
			else
			{
				if (activeInteraction is PlaceProductOnNoriInteraction)
				{
					SetHint(string.Empty);
				}
				else
				{
					SetAddIngredientHint();
				}

				SetRollName(null);
			}
		}

		private void SetRollingState(RollingMatContent content)
		{
			// The rolling step is set up once; later updates during the same roll change nothing.
			if (CurrentState == MakiProcessState.Rolling)
			{
				return;
			}

			SetState(MakiProcessState.Rolling);
			SetCanProgress(false);
			SetHint(string.Empty);

			var ingredientCount = RollMakiInteraction.GetMakiFilledSlotCount(content);
			SetRollName(ingredientCount);
		}

		private void SetRollName(int? value)
		{
			// Once raised, the dirty flag stays set; null versus a number counts as a change.
			IsDirty = IsDirty || value != MakiIngredientCount;
			MakiIngredientCount = value;
		}

		private void SetHint(string value, bool isWarning = false)
		{
			IsDirty = IsDirty || value != HintLocId;
			HintLocId = value;
			// The warning flag alone does not mark the view dirty.
			IsHintWarning = isWarning;
		}

		private void SetState(MakiProcessState state, bool setDirty = true)
		{
			if (state == CurrentState)
			{
				return;
			}

			CurrentState = state;
			IsDirty = IsDirty || setDirty;

			// Leaving the rice step ends spreading, and steps without a roll clear the ingredient
			// count.
			if (state != MakiProcessState.Rice)
			{
				IsSpreadingRice = false;
			}

			if (state != MakiProcessState.Ingredients && state != MakiProcessState.Rolling)
			{
				SetRollName(null);
			}
		}

		private void UpdateSpreadingRice(StandInteraction activeInteraction)
		{
			var wasSpreadingRice = IsSpreadingRice;

			if (activeInteraction is SpreadRiceOnNoriInteraction spreadRiceInteraction)
			{
				SetSpreadingRice(true);

				// The spreading view model gets its surface only when spreading starts, not on
				// every update.
				if (!wasSpreadingRice)
				{
					SetupSpreadingViewModel(spreadRiceInteraction);
				}
			}
			else
			{
				SetSpreadingRice(false);
			}
		}

		private void SetSpreadingRice(bool value)
		{
			// Marks dirty when the value differs: with IsSpreadingRice false and value true,
			// !false == true raises the flag, while equal values leave it unchanged.
			IsDirty |= !IsSpreadingRice == value;
			IsSpreadingRice = value;
		}

		private void SetCanProgress(bool value)
		{
			IsDirty |= !CanProgressState == value;
			CanProgressState = value;
		}

		private void SetupSpreadingViewModel(SpreadRiceOnNoriInteraction spreadRiceInteraction)
		{
			RiceSpreadingViewModel.SetSurface(spreadRiceInteraction.NoriRiceSurface);
		}

		private void SetAddRiceHint()
		{
			if (StandHasAvailableRice())
			{
				SetHint("DLC_Sushi_MakiStand_Hint_AddRice");
			}
			else
			{
				// When the stand offers no rice, the hint becomes a warning.
				SetHint("DLC_Sushi_MakiStand_Hint_MissingRice", true);
			}
		}

		private void SetAddIngredientHint()
		{
			if (StandHasAvailableIngredients())
			{
				SetHint("DLC_Sushi_MakiStand_Hint_AddIngredients");
			}
			else
			{
				SetHint("DLC_Sushi_MakiStand_Hint_MissingIngredients", true);
			}
		}

		private bool StandHasAvailableRice()
		{
			foreach (var activePart in mat.ProductsProvider.AllAvailableProductParts)
			{
				if (PlaceRiceBlobOnNoriInteraction.CanTakeFromProduct(activePart))
				{
					return true;
				}
			}

			return false;
		}

		private bool StandHasAvailableIngredients()
		{
			var cutProducts = Game.Configurations.Sushi.SushiCutProducts;

			foreach (var activePart in mat.ProductsProvider.AllAvailableProductParts)
			{
				var productID = activePart.ID;
				if (cutProducts.IsMakiCut(productID))
				{
					return true;
				}
			}
			return false;
		}
	}
}
