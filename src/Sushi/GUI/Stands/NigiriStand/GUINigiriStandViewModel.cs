/*
 * Turns the nigiri stand's interaction state into what its window shows: the current process step
 * (rice, shaping, ingredients or nori), whether that step is completed, whether the player can
 * move on, and a hint localization id. Update reads the state machine and the selected nigiri and
 * routes to one of the SetXState helpers. Each setter raises IsDirty only when its value changes,
 * and the window clears the flag after redrawing. ShapeProgress is a sub-model with its own dirty
 * flag and is reset whenever the step leaves Shaping.
 */
using Sushi.NigiriCreation;

namespace Sushi.GUI.Stands.NigiriStand
{
	public class GUINigiriStandViewModel
	{
		private readonly NigiriCreationStand nigiriStand;

		public NigiriProcessState CurrentState { get; private set; }
		public GUINigiriShapeProgressViewModel ShapeProgress { get; }

		public bool IsDirty { get; set; }

		public bool CanProgressState { get; private set; }
		public bool IsCurrentStateCompleted { get; private set; }

		public string HintLocId { get; private set; }
		public bool HintIsWarning { get; private set; }

		public Clickable CurrentlyHoveredClickable => nigiriStand.InteractionComponent.CurrentHoveredClickable;

		public GUINigiriStandViewModel(NigiriCreationStand nigiriStand)
		{
			this.nigiriStand = nigiriStand;
			ShapeProgress = new GUINigiriShapeProgressViewModel();
		}

		/// <summary>
		/// Shape progress is reset and the state evaluated once before the window opens; IsDirty is
		/// cleared because the window draws everything on open anyway.
		/// </summary>
		public void OnShowGui()
		{
			ShapeProgress.Update(null);
			Update();
			IsDirty = false;
		}

		public void Update()
		{
			var stateMachine = nigiriStand.InteractionStateMachine;

			// Without a state machine nothing is updated and the previous values remain.
			if (stateMachine == null)
			{
				return;
			}

			var currentState = stateMachine.CurrentState;
			var selectedNigiri = nigiriStand.InteractionComponent.GetSelectedNigiri();

			if (currentState is NigiriEmptyState)
			{
				SetState(NigiriProcessState.Rice);
				SetHint("DLC_Sushi_MakiStand_Hint_MissingRice", true);
				SetCanProgress(false);
				SetIsCompleted(false);
				return;
			}

			// While creating, or with no nigiri selected, the rice step counts as both completed
			// and passable as soon as any slot spawn point is filled.
			if (currentState is NigiriCreateState || selectedNigiri == null)
			{
				SetState(NigiriProcessState.Rice);
				SetHint(string.Empty, false);
				SetCanProgress(nigiriStand.SlotSpawnPointManager.HasAnyFilledSpawnPoint());
				SetIsCompleted(CanProgressState);
				return;
			}

			// Product providers come from the creation state's context and are null for state
			// types that are not NigiriCreationState.
			var productProviders = (currentState as NigiriCreationState)?.Context.Products;

			// During shaping or wasabi decorating, the shown step follows the nigiri itself: a
			// nori wrap means the nori step is done, attached products mean the ingredients step,
			// and otherwise it is still shaping.
			if (currentState is NigiriShapingState or NigiriWasabiDecoratingState)
			{
				if (selectedNigiri.HasNoriWrap)
				{
					SetNoriState(true);
				}
				else if (selectedNigiri.AttachedProducts.Count > 0)
				{
					SetIngredientState(selectedNigiri, productProviders);
				}
				else
				{
					SetShapingState(selectedNigiri, productProviders);
				}
			}
			else if (currentState is NigiriSashimiDecoratingState)
			{
				SetIngredientState(selectedNigiri, productProviders);
			}
			else if (currentState is NigiriNoriDecoratingState)
			{
				SetNoriState(false);
			}
		}

		private void SetShapingState(Nigiri selectedNigiri, ProductProviderCollection productsProvider)
		{
			SetState(NigiriProcessState.Shaping);
			ShapeProgress.Update(selectedNigiri);
			// The step counts as completed once progress passes the lower bound of the proper
			// range; for example, with range (0.4, 0.8), a progress of 0.5 counts as completed.
			SetIsCompleted(selectedNigiri.ShapeProgress > selectedNigiri.ProperShapeRange.x);

			// A shape that is not proper blocks progress only while below that bound; an
			// over-shaped nigiri above the range still falls through to the sashimi check.
			if (!selectedNigiri.HasProperShape && !IsCurrentStateCompleted)
			{
				SetCanProgress(false);
				SetHint("DLC_Sushi_NigiriStand_Hint_ShapeNigiri");
			}
			else if (!CanAddSashimiToNigiri(selectedNigiri, productsProvider))
			{
				SetCanProgress(false);
				SetHint("DLC_Sushi_MakiStand_Hint_MissingIngredients", true);
			}
			else
			{
				SetCanProgress(true);
				SetHint("DLC_Sushi_MakiStand_Hint_AddIngredients");
			}
		}

		private void SetIngredientState(Nigiri selectedNigiri, ProductProviderCollection productsProvider)
		{
			SetState(NigiriProcessState.Ingredients);
			SetHint(string.Empty);
			SetIsCompleted(selectedNigiri.AttachedProducts.Count > 0);

			if (selectedNigiri == null)
			{
				SetCanProgress(false);
			}
			else
			{
				SetCanProgress(CanAddNoriToNigiri(selectedNigiri, productsProvider));
			}
		}

		private void SetNoriState(bool isComplete)
		{
			SetState(NigiriProcessState.Nori);
			SetIsCompleted(isComplete);
			SetHint(string.Empty);
		}

		/// <summary>
		/// An unchanged step returns early, so ShapeProgress is not reset every frame; setDirty
		/// false would change the step without forcing a redraw.
		/// </summary>
		private void SetState(NigiriProcessState state, bool setDirty = true)
		{
			if (state == CurrentState)
			{
				return;
			}

			CurrentState = state;
			IsDirty |= setDirty;

			// Leaving Shaping clears shape progress, which makes the window hide the shaping bar.
			if (state != NigiriProcessState.Shaping)
			{
				ShapeProgress.Update(null);
			}
		}

		private void SetCanProgress(bool value)
		{
			// The |= keeps dirtiness already raised by earlier setters in the same Update.
			IsDirty |= CanProgressState != value;
			CanProgressState = value;
		}

		private void SetIsCompleted(bool value)
		{
			IsDirty |= IsCurrentStateCompleted != value;
			IsCurrentStateCompleted = value;
		}

		private void SetHint(string locId, bool isWarning = false)
		{
			// Only the id counts toward dirtiness; a warning flag change with the same id does not
			// trigger a redraw.
			IsDirty |= locId != HintLocId;
			HintLocId = locId;
			HintIsWarning = isWarning;
		}

		/// <summary>
		/// Nori needs the nigiri to accept a wrap and the stand's providers to supply product id
		/// 6048.
		/// </summary>
		private bool CanAddNoriToNigiri(Nigiri selectedNigiri, ProductProviderCollection productsProvider) =>
			selectedNigiri.CanWrapNori()
			&& productsProvider.CanGetOrCreateProduct(6048);

		private bool CanAddSashimiToNigiri(Nigiri selectedNigiri, ProductProviderCollection productsProvider) =>
			NigiriSashimiDecoratingState.IsNigiriValidForSelection(selectedNigiri) && AnySashimiProductOnStand(productsProvider);

		/// <summary>
		/// Returns true at the first product id that may go on a nigiri and whose provider can
		/// supply an instance; an empty collection gives false.
		/// </summary>
		private bool AnySashimiProductOnStand(ProductProviderCollection productProvidersCollection)
		{
			foreach (var productId in productProvidersCollection.ProductIds)
			{
				if (SushiProductUsabilityHelper.CanProductBePlacedOnNigiri(productId) &&
					productProvidersCollection.TryGetProvider(productId, out var provider) &&
					provider.CanGetOrCreateInstance())
				{
					return true;
				}
			}

			return false;
		}
	}
}
