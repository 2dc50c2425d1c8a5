/*
 * Completes baking tutorial triggers from what the player handles. When the base tracker reports a
 * hand change with a false state, the handled object is passed to a series of checks. Each check
 * tests for one object type or condition, mostly through "as" casts that yield null for other
 * types, and completes its own serialized trigger on a match. Every check runs regardless of
 * earlier matches, so one object can complete several triggers at once.
 */
using Baking;
using Baking.Cream;
using UnityEngine;

public class PlayerMovableChangedBakingTutorialTracker : BaseBakingTutorialTracker
{
	[SerializeField]
	private BakingTutorialTriggerData pickUpContainerWithLooseProductsTrigger;

	[SerializeField]
	private BakingTutorialTriggerData pickUpBakingFormTrigger;

	[SerializeField]
	private BakingTutorialTriggerData pickUpDoughDispenserTrigger;

	[SerializeField]
	private BakingTutorialTriggerData pickUpCakeCoveringToolTrigger;

	[SerializeField]
	private BakingTutorialTriggerData pickUpToppingToolTrigger;

	[SerializeField]
	private BakingTutorialTriggerData pickUpKneadingMachineContainerTrigger;

	[SerializeField]
	private BakingTutorialTriggerData pickUpEggTrigger;

	[SerializeField]
	private BakingTutorialTriggerData pickUpFillingToolWithoutFillTrigger;

	[SerializeField]
	private BakingTutorialTriggerData pickUpFillingToolWithFillTrigger;

	[SerializeField]
	private BakingTutorialTriggerData pickUpToppingToolWithContentTrigger;

	[SerializeField]
	private BakingTutorialTriggerData pickUpDecorationFigurineTrigger;

	[SerializeField]
	private BakingTutorialTriggerData pickUpSyringeToolAttachmentTrigger;

	[SerializeField]
	private BakingTutorialTriggerData pickUpMeasuringCupTrigger;

	[SerializeField]
	private BakingTutorialTriggerData pickUpSyringeToolTrigger;

	[SerializeField]
	private BakingTutorialTriggerData pickUpYolkSplitterElementTrigger;

	[SerializeField]
	private BakingTutorialTriggerData pickUpFromWithBakedCakeTrigger;

	/// <summary>
	/// Only a false state leads to the checks; a true state is ignored.
	/// </summary>
	protected override void HandleOnChangePlayerHandMovable(IMovable movable, bool state)
	{
		if (!state)
		{
			TryCompleteTutorialsByPickMovable(movable);
		}
	}

	/// <summary>
	/// The checks run in a fixed order with no early exit. For example, a topping tool whose
	/// LooseProductID is not -1 completes both the topping-tool trigger and the
	/// topping-tool-with-content trigger. A baking form holding a baked cake completes both the
	/// baking-form trigger and the baked-cake trigger.
	/// </summary>
	private void TryCompleteTutorialsByPickMovable(IMovable movable)
	{
		TryCompletePickUpContainerWithLooseProductTutorial(movable as Container);
		TryCompletePickUpBakingFormTutorial(movable);
		TryCompletePickUpDoughDispenserTutorial(movable);
		TryCompletePickUpCakeCoveringToolTutorial(movable as ICakeCoveringTool);
		TryCompletePickUpToppingToolTutorial(movable as IToppingTool);
		TryCompletePickUpKneadingMachineContainerTutorial(movable as KneadingMachineContainer);
		TryCompletePickUpEggTutorial(movable as Egg);
		// The same filling tool goes to both fill checks, and its IsEmpty value decides which of
		// the two fires; exactly one does for any non-null tool.
		TryCompletePickUpFillingToolWithoutFill(movable as FillingDecorationTool);
		TryCompletePickUpFillingToolWithFill(movable as FillingDecorationTool);
		TryCompletePickUpToppingToolWithContent(movable as IToppingTool);
		TryCompletePickUpDecorationFigurine(movable as IFigurineDecorationItem);
		TryCompletePickUpSyringeToolAttachment(movable as ISyringeAttachement);
		TryCompletePickUpMeasuringCupTrigger(movable as MeasuringCup);
		TryCompletePickUpSyringeTool(movable as ISyringeTool);
		TryCompletePickUpYolkSplitterElementTrigger(movable);
		TryCompletePickUpFromWithBakedCake(movable);
	}

	private void TryCompletePickUpContainerWithLooseProductTutorial(Container container)
	{
		if (container != null && ContainerHasLooseProducts(container))
		{
			CompleteTutorial(pickUpContainerWithLooseProductsTrigger);
		}
	}

	/// <summary>
	/// Returns at the first part whose type is LooseProduct. A container with no parts yields
	/// false.
	/// </summary>
	private bool ContainerHasLooseProducts(Container container)
	{
		foreach (ProductPart part in container.Parts)
		{
			if (part.stats.type == ProductType.LooseProduct)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Both form kinds count, whatever they contain.
	/// </summary>
	private void TryCompletePickUpBakingFormTutorial(IMovable movable)
	{
		if (movable is ContainerBakingForm || movable is DummyBakingForm)
		{
			CompleteTutorial(pickUpBakingFormTrigger);
		}
	}

	/// <summary>
	/// The dispenser itself and any of its attachments complete the same trigger.
	/// </summary>
	private void TryCompletePickUpDoughDispenserTutorial(IMovable movable)
	{
		if (movable is BakingDoughDispenser || movable is IBakingDoughDispenserAttachment)
		{
			CompleteTutorial(pickUpDoughDispenserTrigger);
		}
	}

	private void TryCompletePickUpCakeCoveringToolTutorial(ICakeCoveringTool cakeCoveringTool)
	{
		if (cakeCoveringTool != null)
		{
			CompleteTutorial(pickUpCakeCoveringToolTrigger);
		}
	}

	private void TryCompletePickUpToppingToolTutorial(IToppingTool toppingTool)
	{
		if (toppingTool != null)
		{
			CompleteTutorial(pickUpToppingToolTrigger);
		}
	}

	private void TryCompletePickUpKneadingMachineContainerTutorial(KneadingMachineContainer kneadingMachineContainer)
	{
		if (kneadingMachineContainer != null)
		{
			CompleteTutorial(pickUpKneadingMachineContainerTrigger);
		}
	}

	private void TryCompletePickUpEggTutorial(Egg egg)
	{
		if (egg != null)
		{
			CompleteTutorial(pickUpEggTrigger);
		}
	}

	private void TryCompletePickUpFillingToolWithoutFill(FillingDecorationTool fillingDecorationTool)
	{
		if (fillingDecorationTool != null && fillingDecorationTool.IsEmpty)
		{
			CompleteTutorial(pickUpFillingToolWithoutFillTrigger);
		}
	}

	private void TryCompletePickUpFillingToolWithFill(FillingDecorationTool fillingDecorationTool)
	{
		if (fillingDecorationTool != null && !fillingDecorationTool.IsEmpty)
		{
			CompleteTutorial(pickUpFillingToolWithFillTrigger);
		}
	}

	private void TryCompletePickUpToppingToolWithContent(IToppingTool toppingTool)
	{
		// -1 is read as "no loose product loaded", so only a tool holding a product matches.
		if (toppingTool != null && toppingTool.LooseProductID != -1)
		{
			CompleteTutorial(pickUpToppingToolWithContentTrigger);
		}
	}

	private void TryCompletePickUpDecorationFigurine(IFigurineDecorationItem figurineDecorationItem)
	{
		if (figurineDecorationItem != null)
		{
			CompleteTutorial(pickUpDecorationFigurineTrigger);
		}
	}

	private void TryCompletePickUpSyringeToolAttachment(ISyringeAttachement syringeToolAttachment)
	{
		if (syringeToolAttachment != null)
		{
			CompleteTutorial(pickUpSyringeToolAttachmentTrigger);
		}
	}

	private void TryCompletePickUpMeasuringCupTrigger(MeasuringCup measuringCup)
	{
		if (measuringCup != null)
		{
			CompleteTutorial(pickUpMeasuringCupTrigger);
		}
	}

	private void TryCompletePickUpSyringeTool(ISyringeTool syringeTool)
	{
		if (syringeTool != null)
		{
			CompleteTutorial(pickUpSyringeToolTrigger);
		}
	}

	/// <summary>
	/// Either the splitter or its container completes the same trigger.
	/// </summary>
	private void TryCompletePickUpYolkSplitterElementTrigger(IMovable movable)
	{
		if (movable is YolkSplitter || movable is YolkSplitterContainer)
		{
			CompleteTutorial(pickUpYolkSplitterElementTrigger);
		}
	}

	/// <summary>
	/// The baked-cake trigger fires if either form type holds a baked cake. Each overload returns
	/// false for the null cast of the other type.
	/// </summary>
	private void TryCompletePickUpFromWithBakedCake(IMovable movable)
	{
		if (HasBakedCake(movable as ContainerBakingForm) || HasBakedCake(movable as DummyBakingForm))
		{
			CompleteTutorial(pickUpFromWithBakedCakeTrigger);
		}
	}

	private bool HasBakedCake(ContainerBakingForm containerBakingForm)
	{
		// A null form, slot or cake anywhere in the chain falls through to false.
		return containerBakingForm?.DoughSlot?.CurrentCake?.IsBaked() ?? false;
	}

	/// <summary>
	/// True as soon as any slot holds a baked cake; a form with no slots or only unbaked cakes
	/// gives false.
	/// </summary>
	private bool HasBakedCake(DummyBakingForm dummyBakingForm)
	{
		if (dummyBakingForm == null)
		{
			return false;
		}
		foreach (BakingFormDoughSlot doughSlot in dummyBakingForm.DoughSlots)
		{
			if (doughSlot.CurrentCake != null && doughSlot.CurrentCake.IsBaked())
			{
				return true;
			}
		}
		return false;
	}
}
