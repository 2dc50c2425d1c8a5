/*
 * Places sliced, maki-cut or prepared product parts from the rolling mat's product provider into
 * the product slots of the active mat content, once enough rice is spread. Starting the
 * interaction shows a placement hologram over the first slot that accepts the part. The player can
 * switch between accepting slots and press to place. Each placement moves the part to a free spawn
 * point and then asks the provider for the next matching part, so repeated presses keep filling
 * slots until no part or slot is left. The interaction also supplies outline targets, grouping
 * parts by their container so each container is outlined once.
 */
using System.Collections.Generic;
using System.Linq;
using Rewired;
using LanleTix;

namespace Sushi
{
	public class PlaceProductOnNoriInteraction : RollingMatInteraction
	{
		#region Constants

		private const string BACK_LOC_ID                 = "tut_back";
		private const string ADD_INGREDIENT_LOC_ID       = "sushi_add_ingredient";
		private const string MAKI_NEXT_ROW_LOC_ID        = "DLC_Sushi_makiChangeRowNext";
		private const string MAKI_PREVIOUS_ROW_LOC_ID    = "DLC_Sushi_makiChangeRowPrevious";

		#endregion

		#region Methods

		public override bool CanExecute(Clickable hoveredClickable)
		{
			// Only product parts qualify, and there must be an active content to place onto.
			ProductPart     productPart   = hoveredClickable as ProductPart;
			RollingMatContent activeContent = rollingMat.GetActiveContent();

			if (productPart == null || activeContent == null)
			{
				return false;
			}

			return CanExecute(activeContent) && CanExecuteOnPart(productPart, activeContent);
		}

		private bool CanExecute(RollingMatContent checkingContent)
		{
			// Ingredients may go on only after the rice quota is reached and the rice is spread
			// far enough.
			return checkingContent.RiceHolder.HasEnoughRice && checkingContent.RiceHolder.RiceSurface.IsRiceSpreadEnoughToPutIngredients();
		}

		private bool CanExecuteOnPart(ProductPart productPart, RollingMatContent checkingContent)
		{
			// A part already sitting in a slot is not offered again, and it needs at least one
			// slot that will take it.
			if (checkingContent.IsMovableAssignedToAnySlot(productPart) || !checkingContent.CanPlaceProductInAnySlot(productPart))
			{
				return false;
			}

			return IsValidCutProduct(productPart);
		}

		private bool IsValidCutProduct(ProductPart productPart)
		{
			SushiConfiguration configuration = Game.Configurations.Sushi;

			// A part qualifies if any one of the three configuration checks accepts its ID.
			return configuration.SlicedProducts.IsMatchingProduct(productPart.ID) || configuration.SushiCutProducts.IsMakiCut(productPart.ID) || configuration.SushiCutProducts.IsPreparedProduct(productPart.ID);
		}

		protected override bool HideCursor => true;

		protected override void StartExecution(Clickable hoveredClickable)
		{
			base.StartExecution(hoveredClickable);

			// Cleared so a new run never inherits a pending move from an earlier one.
			isPlacing       = false;
			selectedProductPart = (ProductPart)hoveredClickable;
			activeContent   = rollingMat.GetActiveContent();
			placementHologram.UpdateHologramVisibility(true);
			placementHologram.UpdateHologramMesh(selectedProductPart.PartMesh);

			// CanExecute has already confirmed some slot accepts this part, so the First lookup
			// inside GetFirstSlotToPlaceProduct finds a match.
			SelectSpot(activeContent.GetFirstSlotToPlaceProduct(selectedProductPart));
		}

		protected override void UpdateExecuting()
		{
			if (Game.Input.RightClick.GetButtonDown(true, BACK_LOC_ID))
			{
				Complete();
				return;
			}

			TryChangeSlot();

			// While a move is in flight, further presses are ignored so only one part travels at a
			// time.
			if (!isPlacing && Game.Input.SpecialAction.GetButtonDown(true, ADD_INGREDIENT_LOC_ID))
			{
				TryPlaceProductPart();
			}
		}

		private void TryChangeSlot()
		{
			if (activeContent.ProductSlots.Count <= 1)
			{
				return;
			}

			// Switching is pointless unless at least two slots accept the current part.
			if (GetNumberOfSlotsToPlaceCurrentProduct() < 2)
			{
				return;
			}

			// Downward input advances to the next row and upward input goes back, each skipping
			// slots that reject the part.
			if (Game.Input.MoveVertical.GetButtonDown(AxisRange.Negative, true, MAKI_NEXT_ROW_LOC_ID))
			{
				SelectSpot(activeContent.ProductSlots[GetNextPossibleSlotIndex()]);
			}

			if (Game.Input.MoveVertical.GetButtonDown(AxisRange.Positive, true, MAKI_PREVIOUS_ROW_LOC_ID))
			{
				SelectSpot(activeContent.ProductSlots[GetPreviousPossibleSlotIndex()]);
			}
		}

		private int GetNumberOfSlotsToPlaceCurrentProduct()
		{
			return activeContent.ProductSlots.Count(CanInsertSelectedProductToSlot);
		}

		private bool CanInsertSelectedProductToSlot(RollingMatProductSlot slot)
		{
			return CanPlaceProductInSlot(selectedProductPart, slot);
		}

		private bool CanPlaceProductInSlot(ProductPart productPart, RollingMatProductSlot slot)
		{
			return slot.CanPlaceProduct(productPart);
		}

		private int GetNextPossibleSlotIndex()
		{
			int currentSelectedSlotIndex = activeContent.ProductSlots.IndexOf(selectedSlot);

			for (int i = 1; i < activeContent.ProductSlots.Count; i++)
			{
				// Modular scan. With 3 slots and the current slot at 2, it tries 0 and then 1. If
				// neither accepts the part, the current index is returned.
				int index = (currentSelectedSlotIndex + i) % activeContent.ProductSlots.Count;

				if (activeContent.ProductSlots[index].CanPlaceProduct(selectedProductPart))
				{
					return index;
				}
			}

			return currentSelectedSlotIndex;
		}

		private int GetPreviousPossibleSlotIndex()
		{
			int currentSelectedSlotIndex = activeContent.ProductSlots.IndexOf(selectedSlot);

			for (int i = 1; i < activeContent.ProductSlots.Count; i++)
			{
				int index = currentSelectedSlotIndex - i;
				// Negative indices wrap around. With 3 slots and the current slot at 0, i = 1
				// gives -1, which becomes 2.
				index = index >= 0 ? index : index + activeContent.ProductSlots.Count;

				if (activeContent.ProductSlots[index].CanPlaceProduct(selectedProductPart))
				{
					return index;
				}
			}

			return currentSelectedSlotIndex;
		}

		private void TryPlaceProductPart()
		{
			if (selectedSlot.TryGetFreeSpawnPoint(out SpawnPoint freeSpawnPoint))
			{
				// Detaches the part from its container and from its previous spawn point before
				// moving it, so neither keeps tracking it.
				if (selectedProductPart.Owner is Container container)
				{
					container.MovableDetached(selectedProductPart);
				}

				if (selectedProductPart.OwnerSpawnPoint != null)
				{
					selectedProductPart.OwnerSpawnPoint.UnregisterMovable(selectedProductPart, false);
				}

				// The provider is told to ignore this part, which keeps it apart from the parts
				// still waiting to be placed.
				rollingMat.ProductsProvider.AddIgnoredProductPart(selectedProductPart);

				isPlacing = true;

				// TrySelectNextProduct is passed for both callbacks, so isPlacing is cleared
				// whichever callback Move invokes.
				ActionsManager.Me.Move(selectedProductPart, freeSpawnPoint, TrySelectNextProduct, TrySelectNextProduct);
			}
			else
			{
				// No free spawn point is left in the selected slot, so the run ends.
				Complete();
			}
		}

		private void TrySelectNextProduct()
		{
			isPlacing = false;

			// The out argument overwrites selectedProductPart with the next matching part from the
			// provider. All later slot checks use that new part.
			if (rollingMat.ProductsProvider.TryGetProduct(selectedProductPart, out selectedProductPart))
			{
				// The same slot is kept while it has room. Otherwise the next slot that accepts
				// the part is chosen, and the run ends when none does.
				if (!selectedSlot.IsFullyFilled())
				{
					SelectSpot(selectedSlot);
				}
				else if (GetNumberOfSlotsToPlaceCurrentProduct() > 0)
				{
					SelectSpot(activeContent.ProductSlots[GetNextPossibleSlotIndex()]);
				}
				else
				{
					Complete();
				}
			}
			else
			{
				Complete();
			}
		}

		private void SelectSpot(RollingMatProductSlot slot)
		{
			selectedSlot = slot;
			// The hologram marks where the next part will land in the slot.
			placementHologram.transform.position = slot.GetEmptySpawnPointPosition();
		}

		protected override void OnCompleted()
		{
			base.OnCompleted();

			placementHologram.UpdateHologramVisibility(false);
			selectedSlot = null;
			selectedProductPart = null;
		}

		protected override void GetObjectsToOutline(List<Clickable> targetList, Clickable hoveredClickable)
		{
			// Placement outlines are suppressed while the maki is ready to roll.
			if (RollMakiInteraction.CanRollMaki(rollingMat, out int _))
			{
				return;
			}

			RollingMatContent activeContent = rollingMat.GetActiveContent();

			if (!CanExecute(activeContent))
			{
				return;
			}

			// The set is reused across calls and rebuilt each time.
			outlinedContainers.Clear();

			// The hovered part's container is pre-added to the set, so it is not put into
			// targetList by the loop below.
			if (hoveredClickable is ProductPart productPart && productPart.AttachedMovable is Container container)
			{
				outlinedContainers.Add(container);
			}

			IReadOnlyList<ProductPart> availableProducts = rollingMat.ProductsProvider.AllAvailableProductParts;

			for (int i = 0; i < availableProducts.Count; i++)
			{
				ProductPart onEnumProductPart = availableProducts[i];

				// Parts inside a container are outlined through the container, once per container.
				// Loose parts are outlined individually.
				if (onEnumProductPart.AttachedMovable is Container addedContainer)
				{
					if (!outlinedContainers.Contains(addedContainer) && CanExecuteOnPart(onEnumProductPart, activeContent))
					{
						outlinedContainers.Add(addedContainer);
						targetList.Add(addedContainer);
					}
				}
				else if (CanExecuteOnPart(onEnumProductPart, activeContent))
				{
					targetList.Add(onEnumProductPart);
				}
			}
		}

		#endregion

		#region Fields

		[UnityEngine.SerializeField] private       SushiProductPlacementHologram placementHologram;
		private                                    ProductPart                   selectedProductPart;
		private                                    RollingMatProductSlot         selectedSlot;
		private                                    RollingMatContent             activeContent;
		/// <summary>
		/// True between a Move call and its callback.
		/// </summary>
		private                                    bool                          isPlacing;
		private readonly                           HashSet<Container>            outlinedContainers = new HashSet<Container>();

		#endregion
	}
}
