/*
 * Chooses, once per frame, which custom mouse cursor to show for what the player holds and what
 * the pointer hovers. Update builds an ordered list of candidate cursors from a long series of
 * checks on the hovered Clickable and the held IMovable. GetShelterCursor, GetSushiCursor,
 * HandlePuttingDown and the cake-covering helpers add further candidates. PickCursor then shows
 * only the first entry, so the order in which checks append decides priority. SetCursor shows a
 * cursor by activating the matching CustomCursorDisplay children and hiding the rest, and records
 * it in CurrentCursor. While a timed forced cursor is running, all of this evaluation is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Baking;
using Baking.Cream;
using Pizza;
using Pizza.Decoration;
using ProductsTransformation;
using Shelter;
using Shelter.Farm;
using Sushi;
using Spawnpoints;
using Spawnpoints.Baking;
using UnityEngine;
using LanleTix;
using Object = UnityEngine.Object;
using WI;

public class CustomCursorsController : MonoBehaviour
{
	/// <summary>
	/// Holds the last value passed to SetCursor, even when no display matched it; after PickCursor
	/// falls back, it reads None.
	/// </summary>
	public CustomCursor CurrentCursor { get; private set; }

	/// <summary>
	/// Sentinel timer: any negative value means no forced cursor. While it is zero or more, Update
	/// shows forcedCursor and subtracts frame time, so a value of 0.5 keeps the override for about
	/// half a second of scaled time. ResetCursorToDefault sets it back to -1.
	/// </summary>
	private float forcedCursorTime = -1f;

	/// <summary>
	/// Cursor shown each frame while forcedCursorTime is non-negative. It goes straight to
	/// SetCursor, so PickCursor and its Sandbox swap of Buy to PickUp don't apply to it.
	/// </summary>
	private CustomCursor forcedCursor;

	/// <summary>
	/// Every display that SetCursor toggles. Start replaces any list assigned in the inspector with
	/// the displays found under this object.
	/// </summary>
	public List<CustomCursorDisplay> displays = new List<CustomCursorDisplay>();

	private void Start()
	{
		// Passing true includes inactive children. This matters because SetCursor deactivates
		// every display that doesn't match, so displays hidden at startup would otherwise never be
		// found. Start runs once, so displays added under this object later are not picked up.
		displays = GetComponentsInChildren<CustomCursorDisplay>(true).ToList();
	}

	private void Update()
	{
		// Forced-cursor path: it reapplies the cursor every frame and returns before any hover
		// evaluation, so nothing can replace it until the timer drops below zero. Time.deltaTime
		// is scaled, so a zero time scale freezes the countdown.
		if (this.forcedCursorTime >= 0f)
		{
			this.SetCursor(this.forcedCursor);
			this.forcedCursorTime -= Time.deltaTime;
			return;
		}

		// Candidate cursors in priority order. PickCursor shows only the first entry, so a check
		// placed earlier in this method outranks every check below it.
		List<CustomCursor> list = new List<CustomCursor>();
		Clickable currentHovered = Game.KitchenServices.KitchenInput.CurrentHovered;
		// When the hovered object is attached to the held one, the method returns before
		// PickCursor. The cursor shown last frame therefore stays on screen unchanged rather than
		// being reset.
		if (currentHovered != null && currentHovered.IsAttachedToMovableInHand)
		{
			return;
		}
		IMovable movable = Player.Me.ActiveMovable;
		ContextObjectData heldData = null;
		ContextObjectData hoveredData = null;
		// heldData and hoveredData stay null when nothing is held or hovered, or when the object
		// has no ContextObjectData. Many checks below test them for null before reading Type or
		// Groups.
		if (Player.Me.ActiveMovable != null)
		{
			heldData = movable.gameObject.GetComponent<ContextObjectData>();
		}
		if (Game.KitchenServices.KitchenInput.CurrentHovered != null)
		{
			hoveredData = currentHovered.gameObject.GetComponent<ContextObjectData>();
		}
		// A throw whose progress bar is past 0.05 puts Throwing first in the list, so it outranks
		// every later candidate.
		if (CS.GUI.GUIKitchen.Me.throwProgressBar.Progress > 0.05f)
		{
			list.Add(CustomCursor.Throwing);
		}
		// Repair-mode icons are considered unless the player both holds a Phone and hovers a
		// PhoneBase. An iconMode outside the three listed cases adds nothing.
		if (!(movable is Phone) || !(currentHovered is PhoneBase))
		{
			switch (Singleton<RepairMode>.Me.iconMode)
			{
				case RepairMode.IconMode.Repair:
					list.Add(CustomCursor.CanFix);
					break;
				case RepairMode.IconMode.CantAfford:
					list.Add(CustomCursor.CantAffordFix);
					break;
				case RepairMode.IconMode.Fixed:
					list.Add(CustomCursor.IsFixed);
					break;
			}
		}

		Pizza.PizzaPeel heldPeel = movable as Pizza.PizzaPeel;
		// This else-if chain is keyed on the hovered type, so at most one of its branches
		// contributes; a hovered object matching several tests only gets the first. The Container
		// branches need a held peel with a pizza, or held dough. They use CheckDestination against
		// the container's main spawn point to choose Checkout or CheckoutNein.
		if (currentHovered is Pizza.Bell bell)
		{
			list.Add(bell.OrderingEnabled ? CustomCursor.PizzaBellOrder : CustomCursor.PizzaBellCantOrder);
		}
		else if (currentHovered is Pizza.RollingPinClickableComponent rollingPin)
		{
			list.Add(rollingPin.CanEnterDecoration ? CustomCursor.PizzaEnterDecoration : CustomCursor.PizzaCantEnterDecoration);
		}
		else if (currentHovered is PizzaOvenCombustor combustor)
		{
			list.Add(combustor.CanAddFuel ? CustomCursor.PizzaOvenAddFuel : CustomCursor.PizzaOvenCantAddFuel);
		}
		else if (currentHovered is Container && heldPeel != null && heldPeel.AttachedPizza != null)
		{
			list.Add(SpawnPoint.CheckDestination(heldPeel.AttachedPizza, (currentHovered as Container).MainSpawnPoint) ? CustomCursor.Checkout : CustomCursor.CheckoutNein);
		}
		else if (currentHovered is Container && movable is Pizza.PizzaDough heldDough)
		{
			list.Add(SpawnPoint.CheckDestination(heldDough, (currentHovered as Container).MainSpawnPoint) ? CustomCursor.Checkout : CustomCursor.CheckoutNein);
		}
		else if (currentHovered is Pizza.BemarBase hoveredBemar)
		{
			// Decoration cursors for a bemar apply only while some stand is locked and IsNot
			// reports that stand isn't a PizzaDecorationStand. A bemar ready to enter decoration
			// offers take-sauce or take-ingredient, depending on whether its contents have
			// PizzaSauceStats. A bemar that is merely ready gets the matching cant cursor, and an
			// empty bemar gets PizzaBemarCantTakeAnyToDecorate in both states.
			if (Stand.LockedStand != null && LanleTix.Extensions.IsNot<Pizza.Decoration.PizzaDecorationStand>(Stand.LockedStand))
			{
				if (hoveredBemar.IsInDecorationStandReadyToEnterDecoration)
				{
					if (!hoveredBemar.IsEmpty)
					{
						list.Add(hoveredBemar.BemarContains.PizzaSauceStats != null ? CustomCursor.PizzaBemarTakeSauceToDecorate : CustomCursor.PizzaBemarTakeIngredientToDecorate);
					}
					else
					{
						list.Add(CustomCursor.PizzaBemarCantTakeAnyToDecorate);
					}
				}
				else if (hoveredBemar.IsInDecorationStandReady)
				{
					if (!hoveredBemar.IsEmpty)
					{
						list.Add(hoveredBemar.BemarContains.PizzaSauceStats != null ? CustomCursor.PizzaBemarCantTakeSauceToDecorate : CustomCursor.PizzaBemarCantTakeIngredientToDecorate);
					}
					else
					{
						list.Add(CustomCursor.PizzaBemarCantTakeAnyToDecorate);
					}
				}
			}
		}
		else if (currentHovered is Pizza.Decoration.PizzaDecorationSpot decorationSpot)
		{
			// A loaded peel over a free decoration spot, whose spawn is null, suggests putting the
			// pizza down; an occupied spot adds nothing here.
			if (heldPeel != null && heldPeel.AttachedPizza != null && decorationSpot.spawn == null)
			{
				list.Add(CustomCursor.PuttingDown);
			}
		}
		else if (currentHovered is Pizza.PizzaDough hoveredDough)
		{
			if (Stand.LockedStand != null && LanleTix.Extensions.IsNot<Pizza.Decoration.PizzaDecorationStand>(Stand.LockedStand) && hoveredDough.OwnerSpawnPoint != null && hoveredDough.OwnerSpawnPoint is Pizza.Decoration.PizzaDecorationSpot)
			{
				list.Add(Player.Me.ActiveMovable == null ? CustomCursor.PizzaEnterDecoration : CustomCursor.PizzaCantEnterDecoration);
			}
		}
		else if (currentHovered is Pizza.PizzaBase hoveredPizzaBase)
		{
			// When a peel is held, an empty peel can interact with the hovered pizza and a loaded
			// one can't. Without a peel, a pizza sitting on a decoration spot offers pickup only
			// when the hands are empty.
			if (Stand.LockedStand != null && LanleTix.Extensions.IsNot<Pizza.Decoration.PizzaDecorationStand>(Stand.LockedStand))
			{
				if (heldPeel != null)
				{
					list.Add(heldPeel.AttachedPizza == null ? CustomCursor.PizzaPeelInteract : CustomCursor.PizzaPeelInterractNein);
				}
				else if (hoveredPizzaBase.OwnerSpawnPoint != null && hoveredPizzaBase.OwnerSpawnPoint is Pizza.Decoration.PizzaDecorationSpot)
				{
					list.Add(Player.Me.ActiveMovable == null ? CustomCursor.PizzaDecorationPickUp : CustomCursor.PizzaDecorationCantPickUp);
				}
			}
		}
		else if (currentHovered is Pizza.PizzaOvenStand ovenStand)
		{
			if (heldPeel != null)
			{
				// A trash block takes precedence. Otherwise the peel can interact in two cases: it
				// is empty while a pizza is in the oven, or it is loaded while a spot is free. For
				// example, a loaded peel when AnyFreeSpot is false gives PizzaPeelInterractNein.
				if (ovenStand.PizzaOvenFlowManager.InteractionBlockedDueToTrash)
				{
					list.Add(CustomCursor.PizzaPeelNoPickup);
				}
				else
				{
					bool canUseOven = (ovenStand.PizzaOvenFlowManager.AnyPizzaInOven && heldPeel.AttachedPizza == null) || (ovenStand.PizzaOvenFlowManager.AnyFreeSpot && heldPeel.AttachedPizza != null);
					list.Add(canUseOven ? CustomCursor.PizzaPeelInteract : CustomCursor.PizzaPeelInterractNein);
				}
			}
		}
		else if (currentHovered is PizzaPlate hoveredPlate)
		{
			if (heldPeel != null && hoveredPlate.HasPizza)
			{
				list.Add(heldPeel.AttachedPizza == null ? CustomCursor.PizzaPeelInteract : CustomCursor.PizzaPeelInterractNein);
			}
		}
		else if (currentHovered is Shelter.BoosterSpawnSpot)
		{
			// A BoosterSpawnSpot offers pickup only with empty hands; holding anything blocks it.
			list.Add(movable == null ? CustomCursor.PickUp : CustomCursor.BlockPicking);
		}

		// The shelter and sushi helpers each return at most one cursor, and None when nothing
		// applies. None is filtered out here so it never takes a slot in the list.
		CustomCursor shelterCursor = GetShelterCursor(currentHovered, movable);
		if (shelterCursor != CustomCursor.None)
		{
			list.Add(shelterCursor);
		}
		CustomCursor sushiCursor = GetSushiCursor(currentHovered, movable);
		if (sushiCursor != CustomCursor.None)
		{
			list.Add(sushiCursor);
		}

		// These flags record whether the context blocks below already produced a spatula or knife
		// cursor. The fallbacks near the end of the method run only when those blocks said
		// nothing.
		bool spatulaHandled = false;
		bool knifeHandled = false;
		IMovable hoveredMovable = currentHovered as IMovable;
		Baking.Cake heldCake = movable as Baking.Cake;
		Baking.Cake hoveredCake = currentHovered as Baking.Cake;
		Baking.LooseProductsDispenser hoveredDispenser = currentHovered as Baking.LooseProductsDispenser;
		IDecorationItem decorationItem = movable as IDecorationItem;
		// A held chaos tool supplies its own cursor through its Visuals, but only when
		// CursorEnabled is set.
		if (movable is CS.ChaosTool.ChaosTool chaosTool && chaosTool.Visuals != null && chaosTool.Visuals.CursorEnabled)
		{
			list.Add(chaosTool.Visuals.Cursor);
		}

		// The (null, null, null) query gates this block. Inside it, executable contexts add
		// cursors keyed on the held object's ContextObjectsTypes. Non-executable ones fall to the
		// else branch further down, which adds the matching cant cursors for a few held types.
		if (Singleton<ContextStrategyController>.Me.IsAvailableContext(null, null, null))
		{
			if (Singleton<ContextStrategyController>.Me.CanExecuteAvailableContext())
			{
				if (Player.Me.ActiveMovable != null)
				{
					if (heldData != null)
					{
						// Cases are keyed on the held object's context type and test the hovered
						// object inside each case. A case whose hovered condition doesn't match
						// adds nothing.
						switch (heldData.Type)
						{
							case ContextObjectsTypes.Fluids:
							case ContextObjectsTypes.PlasticCup:
								// Pouring fluid or a plastic cup is offered onto anything except a
								// LimitedProduct.
								if (!(currentHovered is LimitedProduct))
								{
									list.Add(CustomCursor.Fluid);
								}
								break;
							case ContextObjectsTypes.Spices:
								if (currentHovered is ProductPart || currentHovered is Container)
								{
									list.Add(CustomCursor.Spice);
								}
								break;
							case ContextObjectsTypes.Blender:
								list.Add(CustomCursor.Blender);
								break;
							case ContextObjectsTypes.Knife:
								// Sets knifeHandled along with Knife, so the later
								// Slicing-container fallback does not add the knife cursor again.
								if (currentHovered is ProductPart)
								{
									if (Singleton<ContextStrategyController>.Me.CanExecuteAvailableContext())
									{
										list.Add(CustomCursor.Knife);
										knifeHandled = true;
									}
									else
									{
										list.Add(CustomCursor.CantKnife);
									}
								}
								break;
							case ContextObjectsTypes.Fork:
								// Fork and spatula cursors are not shown when the hovered movable
								// is the one attached to the held object. A spatula also shows its
								// cursor over anything that isn't a movable. spatulaHandled is set
								// in every spatula case, even when nothing is added, so the later
								// CantSpatula fallback is skipped.
								if (hoveredMovable != null && hoveredMovable.AttachedMovable != Player.Me.ActiveMovable)
								{
									list.Add(CustomCursor.Fork);
								}
								break;
							case ContextObjectsTypes.Spatula:
								if (hoveredMovable != null && hoveredMovable.AttachedMovable != Player.Me.ActiveMovable)
								{
									list.Add(CustomCursor.Spatula);
								}
								else if (hoveredMovable == null)
								{
									list.Add(CustomCursor.Spatula);
								}
								spatulaHandled = true;
								break;
							case ContextObjectsTypes.MeasuringCup:
								// Over a dispenser, an empty measuring cup, or one already holding
								// the same LooseProductID, can fill; a cup holding another product
								// can't. Over a container, a cup that carries something drops it.
								// An empty cup fills only when the container holds some loose
								// product or fluid.
								if (movable is Baking.MeasuringCup measuringCup)
								{
									if (currentHovered is Baking.LooseProductsDispenser cupDispenser)
									{
										if (!measuringCup.TransferSomething || measuringCup.LooseProductID == cupDispenser.LooseProductID)
										{
											list.Add(CustomCursor.MeasuringCupsFill);
										}
										else
										{
											list.Add(CustomCursor.MeasuringCupsCant);
										}
									}
									else if (currentHovered is Container cupContainer)
									{
										if (measuringCup.TransferSomething)
										{
											list.Add(CustomCursor.MeasuringCupsDrop);
										}
										else if (cupContainer.parts.Any(p => p.stats.type == ProductType.LooseProduct) || cupContainer.IsAnyFluid)
										{
											list.Add(CustomCursor.MeasuringCupsFill);
										}
										else
										{
											list.Add(CustomCursor.MeasuringCupsCant);
										}
									}
								}
								break;
							case ContextObjectsTypes.DoughDispenserTool:
								Baking.BakingDoughDispenser dispenserTool = movable as Baking.BakingDoughDispenser;
								Baking.BakingDeepFryerBasket fryerBasket = currentHovered as Baking.BakingDeepFryerBasket;
								Baking.BakingDoughDispenserAttachment dispenserAttachment = currentHovered as Baking.BakingDoughDispenserAttachment;
								// A dough dispenser over a fryer basket shows Use only when it can
								// produce a cake, the basket has an empty dough slot and its cover
								// is open. Over a dispenser attachment it offers changing the
								// attachment.
								if (dispenserTool != null && fryerBasket != null)
								{
									if (dispenserTool.CanProduceCake() && fryerBasket.GetEmptyFillAvailableDoughSlot() != null && fryerBasket.IsCoverOpened)
									{
										list.Add(CustomCursor.DoughDispenserUse);
									}
								}
								else if (dispenserTool != null && dispenserAttachment != null)
								{
									list.Add(CustomCursor.DoughDispenserAttachmentChange);
								}
								break;
							case ContextObjectsTypes.SmallPot:
							case ContextObjectsTypes.BigPot:
							case ContextObjectsTypes.Basket:
								// Pots and baskets feed the sauce machine when at least one of
								// their parts passes CanTransferProductPart. For example, a pot
								// holding one accepted part and one rejected part still shows
								// PizzaSauceMachineAdd.
								if (currentHovered is Pizza.PizzaSauceMachine sauceMachine && movable is Container heldPot)
								{
									list.Add(heldPot.Parts.Any(p => sauceMachine.CanTransferProductPart(p)) ? CustomCursor.PizzaSauceMachineAdd : CustomCursor.PizzaSauceMachineCantAddContainer);
								}
								break;
							case ContextObjectsTypes.Spawn:
								// For spawn-type held items these three checks are independent
								// ifs, so more than one cursor can be added; only the earliest one
								// wins in PickCursor.
								if (currentHovered is Pizza.PizzaDoughMachineMixerContainer && movable is InfiniteSpawnProduct)
								{
									list.Add(CustomCursor.PizzaAddProduct);
								}
								if (hoveredData.Type == ContextObjectsTypes.Bemar && currentHovered is Pizza.BemarBase spawnBemar)
								{
									list.Add(!spawnBemar.BlockContextsExceptPick ? CustomCursor.PizzaAddProductToBemar : CustomCursor.PizzaCantAddProductToBemar);
								}
								if (hoveredData.Groups == ContextObjectsGroups.Containers)
								{
									list.Add(CustomCursor.ContainerToContainer);
								}
								break;
							case ContextObjectsTypes.ParticleProduct:
								if (hoveredData.Type == ContextObjectsTypes.Bemar && currentHovered is Pizza.BemarBase particleBemar)
								{
									list.Add(!particleBemar.BlockContextsExceptPick ? CustomCursor.PizzaAddProductToBemar : CustomCursor.PizzaCantAddProductToBemar);
								}
								break;
							case ContextObjectsTypes.PizzaDoughBag:
								// A dough bag can go into either the dough machine or the sauce
								// machine.
								if (hoveredData.Type == ContextObjectsTypes.PizzaDoughMachine || hoveredData.Type == ContextObjectsTypes.PizzaSauceMachine)
								{
									list.Add(CustomCursor.PizzaAddDoughBag);
								}
								break;
						}
					}
					// Any of the three sink types gives the Sink cursor, whatever is held, as long
					// as something is held and the context can execute.
					if (hoveredData != null && (hoveredData.Type == ContextObjectsTypes.Sink || hoveredData.Type == ContextObjectsTypes.ModernSink || hoveredData.Type == ContextObjectsTypes.ShelterSink))
					{
						list.Add(CustomCursor.Sink);
					}
					// Container-to-container transfer needs held and hovered objects in the same
					// group. A PizzaJug over either pizza machine counts as pouring fluid. This is
					// an else-if chain, so only its first match is added.
					if (heldData != null && hoveredData != null)
					{
						if (heldData.Groups == ContextObjectsGroups.Containers && hoveredData.Groups == ContextObjectsGroups.Containers)
						{
							list.Add(CustomCursor.ContainerToContainer);
						}
						else if (heldData.Groups == ContextObjectsGroups.MovableOnlyContainers && hoveredData.Groups == ContextObjectsGroups.MovableOnlyContainers)
						{
							list.Add(CustomCursor.ContainerToContainer);
						}
						else if (heldData.Type == ContextObjectsTypes.PizzaJug && hoveredData.Type == ContextObjectsTypes.PizzaDoughMachine)
						{
							list.Add(CustomCursor.Fluid);
						}
						else if (heldData.Type == ContextObjectsTypes.PizzaJug && hoveredData.Type == ContextObjectsTypes.PizzaSauceMachine)
						{
							list.Add(CustomCursor.Fluid);
						}
						else if (heldData.Groups == ContextObjectsGroups.MovableOnlyContainers && hoveredData.Type == ContextObjectsTypes.PizzaDoughMachine)
						{
							list.Add(CustomCursor.ContainerToContainer);
						}
						else if (currentHovered is ObjectsLauncherController)
						{
							list.Add(CustomCursor.PuttingDown);
						}
					}
				}
			}
			else if (Player.Me.ActiveMovable != null && heldData != null)
			{
				// Non-executable context while holding something: adds the refusal counterpart for
				// a few held types. heldData.Type selects at most one branch, and the
				// ObjectsLauncherController test is reached only when the held type matches none
				// of them.
				if (heldData.Type == ContextObjectsTypes.MeasuringCup)
				{
					if (movable is Baking.MeasuringCup)
					{
						list.Add(CustomCursor.MeasuringCupsCant);
					}
				}
				else if (heldData.Type == ContextObjectsTypes.Fluids)
				{
					if (currentHovered is Pizza.PizzaSauceMachine || currentHovered is Pizza.PizzaDoughMachineMixerContainer)
					{
						list.Add(CustomCursor.PizzaCantAddProduct);
					}
				}
				else if (heldData.Type == ContextObjectsTypes.Spawn)
				{
					if (currentHovered is Pizza.BemarBase)
					{
						list.Add(CustomCursor.PizzaCantAddProductToBemar);
					}
				}
				else if (heldData.Type == ContextObjectsTypes.ParticleProduct)
				{
					if (currentHovered is Pizza.BemarBase)
					{
						list.Add(CustomCursor.PizzaCantAddProductToBemar);
					}
				}
				else if (heldData.Type == ContextObjectsTypes.PizzaDoughBag)
				{
					if (hoveredData.Type == ContextObjectsTypes.PizzaDoughMachine || hoveredData.Type == ContextObjectsTypes.PizzaSauceMachine)
					{
						list.Add(CustomCursor.PizzaCantAddDoughBag);
					}
				}
				else if (currentHovered is ObjectsLauncherController)
				{
					list.Add(CustomCursor.BlockPuttingDown);
				}
			}
		}

		// Second context pass, entered whenever a context is available and something is held,
		// whether or not it can execute. Its cases choose between the positive and the cant cursor
		// themselves by calling CanExecuteAvailableContext. The Knife case repeats the first pass,
		// so Knife may appear twice, which doesn't change the winner.
		if (Singleton<ContextStrategyController>.Me.IsAvailableContext(null, null, null) && Player.Me.ActiveMovable != null)
		{
			if (heldData != null)
			{
				switch (heldData.Type)
				{
					case ContextObjectsTypes.Knife:
						if (currentHovered is ProductPart)
						{
							if (Singleton<ContextStrategyController>.Me.CanExecuteAvailableContext())
							{
								list.Add(CustomCursor.Knife);
								knifeHandled = true;
							}
							else
							{
								list.Add(CustomCursor.CantKnife);
							}
						}
						break;
					case ContextObjectsTypes.ParticleProduct:
						if (hoveredData.Type == ContextObjectsTypes.PizzaSauceMachine || hoveredData.Type == ContextObjectsTypes.PizzaDoughMachine)
						{
							list.Add(Singleton<ContextStrategyController>.Me.CanExecuteAvailableContext() ? CustomCursor.PizzaAddProduct : CustomCursor.PizzaCantAddProduct);
						}
						break;
					case ContextObjectsTypes.ProductPart:
					case ContextObjectsTypes.Sashimi:
						// For product parts and sashimi, a hot plate or grill means putting down
						// and a skewer means skewering. The sauce machine depends on
						// CanTransferProductPart, and the dough machine always takes the part. Any
						// other hovered type falls back to Putting.
						if (hoveredData.Type == ContextObjectsTypes.HotPlate || hoveredData.Type == ContextObjectsTypes.Grill)
						{
							list.Add(CustomCursor.PuttingDown);
						}
						else if (hoveredData.Type == ContextObjectsTypes.Skewer)
						{
							list.Add(Singleton<ContextStrategyController>.Me.CanExecuteAvailableContext() ? CustomCursor.Skewer : CustomCursor.SkewerCant);
						}
						else if (hoveredData.Type == ContextObjectsTypes.PizzaSauceMachine)
						{
							if (currentHovered is Pizza.PizzaSauceMachine productSauceMachine && movable is ProductPart heldProductPart)
							{
								list.Add(productSauceMachine.CanTransferProductPart(heldProductPart) ? CustomCursor.PizzaSauceMachineAdd : CustomCursor.PizzaSauceMachineCantAdd);
							}
						}
						else if (hoveredData.Type == ContextObjectsTypes.PizzaDoughMachine)
						{
							list.Add(CustomCursor.PizzaAddProduct);
						}
						else
						{
							list.Add(CustomCursor.Putting);
						}
						break;
					case ContextObjectsTypes.Cake:
						list.Add(CustomCursor.Putting);
						break;
					case ContextObjectsTypes.FillingDecorationTool:
						// A filling tool works on a cake only when the context can execute and
						// DecorationPhase is 0. It fills from a fluid source only if that source
						// also carries a FillingContainerComponent.
						if ((movable as Baking.FillingDecorationTool) != null)
						{
							Baking.Cake fillingCake = currentHovered as Baking.Cake;
							InfiniteFluidProductWithFill fillSource = currentHovered as InfiniteFluidProductWithFill;
							if (fillingCake != null)
							{
								list.Add(Singleton<ContextStrategyController>.Me.CanExecuteAvailableContext() && fillingCake.DecorationPhase == 0 ? CustomCursor.FillingToolCakeUse : CustomCursor.FillingToolCakeCantUse);
							}
							else if (fillSource != null && fillSource.gameObject.GetComponent<Baking.FillingContainerComponent>() != null)
							{
								list.Add(Singleton<ContextStrategyController>.Me.CanExecuteAvailableContext() ? CustomCursor.FillingToolFill : CustomCursor.FillingToolCantFill);
							}
						}
						break;
					case ContextObjectsTypes.PastrySyringeTool:
						if (movable is Baking.ISyringeTool && currentHovered is Baking.Cake syringeCake)
						{
							// This parses as (context executable and not GetMaxFlag of the phase >
							// 16) ? Use : CantUse. A cake whose phase gives 16 or less, with an
							// executable context, accepts the syringe.
							CustomCursor syringeCursor = Singleton<ContextStrategyController>.Me.CanExecuteAvailableContext() && !(LanleTix.Extensions.GetMaxFlag<Baking.DecorationPhase>(syringeCake.DecorationPhase) > 16) ? CustomCursor.SyringeToolCakeUse : CustomCursor.SyringeToolCakeCantUse;
							list.Add(syringeCursor);
						}
						break;
					case ContextObjectsTypes.ToppingDecorationTool:
						// For the topping tool, the phase is read from the top cake of the hovered
						// cake's stack, not from the hovered cake itself. An empty tool or a cake
						// with interaction disabled also refuses. Over a loose-product dispenser,
						// a zero buyable quantity shows CantAfford before CanAddProduct is asked.
						Baking.ToppingDecorationTool toppingTool = movable as Baking.ToppingDecorationTool;
						if (hoveredCake != null)
						{
							if (LanleTix.Extensions.GetMaxFlag<Baking.DecorationPhase>(hoveredCake.StackingComponent.StackTopCake.DecorationPhase) > 8 || toppingTool.IsEmpty || !hoveredCake.InteractionEnabled)
							{
								list.Add(CustomCursor.ToppingToolCakeCantUse);
							}
							else
							{
								list.Add(CustomCursor.ToppingToolCakeUse);
							}
						}
						else if (hoveredDispenser != null)
						{
							if (hoveredDispenser.GetMaximumQuantityPlayerCanBuy() == 0f)
							{
								list.Add(CustomCursor.CantAfford);
							}
							else if (toppingTool.CanAddProduct(hoveredDispenser.LooseProductID))
							{
								list.Add(CustomCursor.ToppingToolFill);
							}
							else
							{
								list.Add(CustomCursor.ToppingToolCantFill);
							}
						}
						break;
					case ContextObjectsTypes.Skewer:
						// A skewer held over a product part mirrors the case where a part is held
						// over a skewer.
						if (hoveredData.Type == ContextObjectsTypes.ProductPart)
						{
							list.Add(Singleton<ContextStrategyController>.Me.CanExecuteAvailableContext() ? CustomCursor.Skewer : CustomCursor.SkewerCant);
						}
						break;
				}
			}
			// This pass can add the Sink cursor a second time, which does no harm because only the
			// first list entry is used.
			if (hoveredData != null && (hoveredData.Type == ContextObjectsTypes.Sink || hoveredData.Type == ContextObjectsTypes.ModernSink || hoveredData.Type == ContextObjectsTypes.ShelterSink))
			{
				list.Add(CustomCursor.Sink);
			}
		}

		// The pizza clock shows whether the day can be ended.
		if (currentHovered is Pizza.PizzaClock pizzaClock)
		{
			list.Add(pizzaClock.CanEndDay ? CustomCursor.PizzaClock : CustomCursor.PizzaClockCant);
		}
		// Over the objects launcher, putting down is offered if a context exists between the held
		// and hovered data in either order; otherwise putting down is blocked.
		if (movable != null && currentHovered is ObjectsLauncherController)
		{
			if (Singleton<ContextStrategyController>.Me.IsAvailableContext(heldData, hoveredData, null))
			{
				list.Add(CustomCursor.PuttingDown);
			}
			else if (Singleton<ContextStrategyController>.Me.IsAvailableContext(hoveredData, heldData, null))
			{
				list.Add(CustomCursor.PuttingDown);
			}
			else
			{
				list.Add(CustomCursor.BlockPuttingDown);
			}
		}
		// Buying loose product into a held container; a held BakingCakeTray is excluded from this.
		if (hoveredDispenser != null && movable is Container && !(movable is Baking.BakingCakeTray))
		{
			if (hoveredDispenser.GetMaximumQuantityPlayerCanBuy() > 0f)
			{
				list.Add(CustomCursor.Buy);
			}
			else
			{
				list.Add(CustomCursor.CantAfford);
			}
		}
		// The covering helpers run when the held tool isn't also a provider, or when the hovered
		// object is a provider but not a tool. Each helper returns without adding anything when
		// its own cast is null.
		if ((movable is Baking.ICakeCoveringTool && !(movable is Baking.ICakeCoveringProvider)) || (!(currentHovered is Baking.ICakeCoveringTool) && currentHovered is Baking.ICakeCoveringProvider))
		{
			ProcessCakeCoveringTool(movable as Baking.ICakeCoveringTool, currentHovered, list);
		}
		if (decorationItem != null && hoveredCake != null)
		{
			// A decoration item can be placed while GetMaxFlag of the stack's top cake phase gives
			// 32 or less; above that it is refused.
			if (LanleTix.Extensions.GetMaxFlag<Baking.DecorationPhase>(hoveredCake.StackingComponent.StackTopCake.DecorationPhase) <= 32)
			{
				list.Add(CustomCursor.DecorationItemPlace);
			}
			else
			{
				list.Add(CustomCursor.DecorationItemCantPlace);
			}
		}
		// Picking up a parcel at an interactable door needs empty hands and applies only while the
		// door's current interaction is a DoorParcelInteraction.
		if (currentHovered is CS.InteractableDoor.InteractableDoorController interactableDoor && interactableDoor.IsAnyInteraction && interactableDoor.CurrentAvailableInteraction is CS.InteractableDoor.DoorParcelInteraction)
		{
			list.Add(movable == null ? CustomCursor.DoorParcelPickUp : CustomCursor.DoorParcelCantPickUp);
		}
		if (movable is Baking.ISyringeTool syringeTool && currentHovered is Baking.Cream.ISyringeAttachement)
		{
			list.Add(syringeTool.CanChangeAttachment ? CustomCursor.SyringeToolAttachmentChange : CustomCursor.SyringeToolAttachmentCantChange);
		}
		// At kneading-machine tool spots, the held DummyMovable must list the KneadingMachineTools
		// destination, and its tool component type picks the cursor pair. A spot that already
		// holds something (spawn is set) gives the cant variant. A DummyMovable with none of the
		// three components adds nothing.
		if (currentHovered is SpawnPoint hoveredSpawnPoint && hoveredSpawnPoint.movableDestinations.Contains(MovableDestination.KneadingMachineTools))
		{
			if (movable is DummyMovable dummyTool && dummyTool.PossibleDestinations.Contains(MovableDestination.KneadingMachineTools))
			{
				Baking.KneadingMachineTool kneadingTool = dummyTool.GetComponent<Baking.KneadingMachineTool>();
				if (kneadingTool is Baking.Whisk)
				{
					list.Add(hoveredSpawnPoint.spawn != null ? CustomCursor.KneadingMachineWhiskCantPut : CustomCursor.KneadingMachineWhiskPut);
				}
				else if (kneadingTool is Baking.Beater)
				{
					list.Add(hoveredSpawnPoint.spawn != null ? CustomCursor.KneadingMachineBeaterCantPut : CustomCursor.KneadingMachineBeaterPut);
				}
				else if (kneadingTool is Baking.Hook)
				{
					list.Add(hoveredSpawnPoint.spawn != null ? CustomCursor.KneadingMachineHookCantPut : CustomCursor.KneadingMachineHookPut);
				}
			}
		}
		// A BemarsFrame can be moved only when both CanBeMoved and Pushable are true.
		if (currentHovered != null && currentHovered is Pizza.BemarsFrame bemarsFrame)
		{
			if (bemarsFrame.CanBeMoved && bemarsFrame.Pushable)
			{
				list.Add(CustomCursor.PizzaBemarsFrameMove);
			}
			else
			{
				list.Add(CustomCursor.PizzaBemarsFrameCantMove);
			}
		}
		// Spatula and knife fallbacks, used only when the context passes above didn't handle those
		// tools. A knife over a container whose category is Slicing still gets Knife.
		if (!spatulaHandled && heldData != null && heldData.Type == ContextObjectsTypes.Spatula && currentHovered is Container && hoveredMovable.AttachedMovable != Player.Me.ActiveMovable)
		{
			list.Add(CustomCursor.CantSpatula);
		}
		if (!knifeHandled && heldData != null && heldData.Type == ContextObjectsTypes.Knife && currentHovered is Container && (currentHovered as Container).category == UtensilCategory.Slicing)
		{
			list.Add(CustomCursor.Knife);
		}
		// HandlePuttingDown's candidates are appended here, so every cursor added above outranks
		// the put-down, checkout and dumping cursors.
		list.AddRange(HandlePuttingDown(currentHovered, movable));

		Fork heldFork = movable as Fork;
		SpatulaController heldSpatula = movable as SpatulaController;
		// A purchase within the last 0.25 s of Time.unscaledTime shows JustBought. Because this is
		// an if/else, the whole hovered-object block below is skipped during that window.
		if (Time.unscaledTime - PlayerStats.Me.LastExpenseTime < 0.25f)
		{
			list.Add(CustomCursor.JustBought);
		}
		else if (currentHovered != null)
		{
			Stack stack = currentHovered as Stack;
			// Stacks are bought with empty hands when the school ability allows it. Cash equal to
			// the cost is enough: cash 10 against cost 10 gives Buy.
			if (stack != null && Player.Me.HasAbilityForSchool(PlayerActionAbility.BuyContainers) && movable == null)
			{
				list.Add(PlayerStats.Me.Cash >= stack.Cost ? CustomCursor.Buy : CustomCursor.CantAfford);
			}
			CustomSpawner customSpawner = currentHovered as CustomSpawner;
			if (customSpawner != null && Player.Me.HasAbilityForSchool(PlayerActionAbility.BuyContainers))
			{
				// Custom spawners: WillPay chooses between the buy cursors and the free pickup
				// cursors, and CanSpawnItem decides the positive or refused one in each pair.
				if (customSpawner.WillPay)
				{
					list.Add(customSpawner.CanSpawnItem() ? CustomCursor.Buy : CustomCursor.CantAfford);
				}
				else
				{
					list.Add(customSpawner.CanSpawnItem() ? CustomCursor.PickUp : CustomCursor.BlockPicking);
				}
			}
			Product product = currentHovered as Product;
			Baking.ProductSpawner.ProductPlate productPlate = currentHovered as Baking.ProductSpawner.ProductPlate;
			// A product plate with parts left offers pickup and skips the buying logic. Template
			// products are bought only when the ability allows it and the hovered object isn't a
			// Skewer.
			if (productPlate != null && productPlate.partToSpawnCount > 0)
			{
				list.Add(CustomCursor.PickUp);
			}
			else if (productPlate == null && product != null && product.Template && Player.Me.HasAbilityForSchool(PlayerActionAbility.BuyProducts) && !(Game.KitchenServices.KitchenInput.CurrentHovered is Skewer))
			{
				float cost = product.group.Cost;
				// Limited products: a held GrillSkewer asks CanBeAttach with the product group's
				// type. Otherwise pickup needs CanSpawnProduct plus empty hands or a held
				// container that isn't a Pipette.
				if (product is LimitedProduct limitedProduct && !(movable is Skewer))
				{
					if (movable is GrillSkewer grillSkewer)
					{
						bool canAttach = grillSkewer.CanBeAttach(null, TemporalSingleton<ProductsManager>.Me.GetProductGroup(limitedProduct.ID).type);
						list.Add(canAttach ? CustomCursor.Skewer : CustomCursor.SkewerCant);
					}
					else if (limitedProduct.CanSpawnProduct() && ((movable is Container && !(movable is Pipette)) || movable == null))
					{
						list.Add(CustomCursor.PickUp);
					}
					else
					{
						list.Add(CustomCursor.BlockPicking);
					}
				}
				else if (movable != null)
				{
					// With something in hand, buying is possible only when containerId is -1; any
					// other value gives BlockPicking. A held fork needs a spawn point, nothing
					// attached, no held item, and a CheckHeight pass for the product's height;
					// otherwise it shows Fork_Forbiden.
					if (product.containerId == -1)
					{
						if (heldFork != null && heldFork.MainSpawnPoint != null && heldFork.AttachedMovable == null)
						{
							if (!heldFork.HoldsItem() && heldFork.CheckHeight(product.ProductHeight))
							{
								list.Add(PlayerStats.Me.Cash >= cost ? CustomCursor.Buy : CustomCursor.CantAfford);
							}
							else
							{
								list.Add(CustomCursor.Fork_Forbiden);
							}
						}
						else if ((movable is Container && !(movable is Pipette) && (movable as Container).CanContainMovables) || movable is SpatulaController)
						{
							list.Add(PlayerStats.Me.Cash >= cost ? CustomCursor.Buy : CustomCursor.CantAfford);
						}
					}
					else
					{
						list.Add(CustomCursor.BlockPicking);
					}
				}
				else if (!(product is InfiniteFluidProduct))
				{
					// With empty hands, any template product that isn't an infinite fluid shows
					// Buy or CantAfford, depending on cash.
					list.Add(PlayerStats.Me.Cash >= cost ? CustomCursor.Buy : CustomCursor.CantAfford);
				}
			}
			// A canned product onto a grill skewer needs CanBeSpearOnSkewer, IsTurnedDown false, a
			// non-empty can, and a skewer holding no products yet.
			if (product is CannedProduct cannedProduct && movable is GrillSkewer cannedSkewer)
			{
				list.Add(cannedProduct.CanBeSpearOnSkewer(cannedSkewer) && !cannedProduct.IsTurnedDown() && !cannedProduct.IsEmpty && cannedSkewer.AttachedProducts.Count == 0 ? CustomCursor.Skewer : CustomCursor.SkewerCant);
			}
			ProductPart hoveredPart = currentHovered as ProductPart;
			// Hot parts show TooHot unless a container, fork or spatula is held, or the
			// HeatProofGloves perk is found and unlocked.
			if (hoveredPart != null && hoveredPart.TemperatureRange == TemperatureRange.Hot)
			{
				HeatProofGloves gloves;
				bool hasGloves = SkillSystem.TryGetPerkStatic<HeatProofGloves>(out gloves) && gloves.IsUnlock;
				if (!(movable is Container) && !(movable is Fork) && !(movable is SpatulaController) && !hasGloves)
				{
					list.Add(CustomCursor.TooHot);
				}
			}
			FracturedDummyMovable fractured = currentHovered as FracturedDummyMovable;
			// Fractured pieces, multi-selectable objects and cakes in dough slots can be scooped
			// into a held container that isn't a Pipette. Each needs CheckDestination to accept it
			// against the container's main spawn point.
			if (fractured != null && movable != null && movable is Container && !(movable is Pipette) && SpawnPoint.CheckDestination(fractured, (movable as Container).MainSpawnPoint))
			{
				list.Add(CustomCursor.PickUp);
			}
			if (currentHovered is IRangeMultiSelectable && movable is Container && !(movable is Pipette) && SpawnPoint.CheckDestination(currentHovered as IMovable, (movable as Container).MainSpawnPoint))
			{
				list.Add(CustomCursor.PickUp);
			}
			Baking.BakingFormDoughSlot doughSlot = currentHovered as Baking.BakingFormDoughSlot;
			if (doughSlot != null && movable is Container && !(movable is Pipette) && SpawnPoint.CheckDestination(doughSlot.CurrentCake, (movable as Container).MainSpawnPoint))
			{
				list.Add(CustomCursor.PickUp);
			}
			else if (doughSlot != null && doughSlot.CurrentCake != null && movable == null)
			{
				// A dough slot holding a cake also offers pickup with empty hands.
				list.Add(CustomCursor.PickUp);
			}
			Baking.IRawDough rawDough = movable as Baking.IRawDough;
			Baking.DummyBakingForm dummyBakingForm = currentHovered as Baking.DummyBakingForm;
			Baking.ContainerBakingForm containerBakingForm = currentHovered as Baking.ContainerBakingForm;
			// Raw dough can go on a slot at a valid angle, on a dummy form whose first empty slot
			// is usable, or on a container form whose slot is at a valid angle.
			if ((doughSlot != null && doughSlot.IsValidAngle()) || (dummyBakingForm != null && dummyBakingForm.CanInteractWithFirstEmptyDoughSlot()) || (containerBakingForm != null && containerBakingForm.DoughSlot.IsValidAngle()))
			{
				if (rawDough != null)
				{
					list.Add(CustomCursor.PuttingDown);
				}
			}
			// Dough dispenser and raw dough work both ways: a held dispenser picks dough up, and a
			// hovered dispenser takes held dough. Both are refused while the dispenser IsFull.
			if (movable is Baking.BakingDoughDispenser heldDoughDispenser && currentHovered is Baking.IRawDough)
			{
				list.Add(!heldDoughDispenser.IsFull ? CustomCursor.PickUp : CustomCursor.BlockPicking);
			}
			if (currentHovered is Baking.BakingDoughDispenser hoveredDoughDispenser && rawDough != null)
			{
				list.Add(!hoveredDoughDispenser.IsFull ? CustomCursor.PuttingDown : CustomCursor.BlockPuttingDown);
			}
			Baking.BakingDoughDispenser doughDispenser = movable as Baking.BakingDoughDispenser;
			Baking.BakingDeepFryerBasket deepFryerBasket = currentHovered as Baking.BakingDeepFryerBasket;
			if (doughDispenser != null && deepFryerBasket != null)
			{
				// The refusal shows when the dispenser can't produce a cake, or when the basket
				// has no empty slot and isn't valid for dough insertion. The positive
				// DoughDispenserUse comes from the context pass above.
				if (!doughDispenser.CanProduceCake() || (deepFryerBasket.GetEmptyFillAvailableDoughSlot() == null && !deepFryerBasket.IsValidForDoughInsertion))
				{
					list.Add(CustomCursor.DoughDispenserCantUse);
				}
			}
			if (heldCake != null && hoveredCake != null)
			{
				// Cake over cake: CanStackCake, called with true as its second argument, decides
				// whether stacking is offered.
				list.Add(hoveredCake.StackingComponent.CanStackCake(heldCake, true) ? CustomCursor.CakeStackAction : CustomCursor.CakeStackActionNotAvailable);
			}
			if (currentHovered is Baking.YolkSplitter)
			{
				// The yolk splitter accepts only an Egg. Any other held object shows CantUse, and
				// empty hands add nothing.
				if (movable is Egg)
				{
					list.Add(CustomCursor.YolkSplitterUse);
				}
				else if (movable != null)
				{
					list.Add(CustomCursor.YolkSplitterCantUse);
				}
			}
			if (currentHovered is Baking.Clock bakingClock)
			{
				list.Add(bakingClock.CanSkip() ? CustomCursor.BakingClockSkip : CustomCursor.BakingClockCantSkip);
			}
		}

		// Picking up product parts works with empty hands or with a held container that can
		// contain movables. A predicted collision blocks the pickup only when the hands are empty.
		if (movable == null || (movable is Container holdingContainer && holdingContainer.CanContainMovables))
		{
			if ((currentHovered is ProductPart || currentHovered is InfiniteProduct) && Player.Me.HasAbilityForSchool(PlayerActionAbility.PickUpProductParts))
			{
				if (!currentHovered.CanBeClicked)
				{
					list.Add(CustomCursor.BlockPicking);
				}
				else if (Singleton<ActionsManager>.Me.CPController != null && movable == null)
				{
					list.Add(Singleton<ActionsManager>.Me.CPController.IsCollision ? CustomCursor.BlockPicking : CustomCursor.PickUp);
				}
				else
				{
					list.Add(CustomCursor.PickUp);
				}
			}
		}
		// A held fork with nothing attached and its own spawn point needs the hovered part to pass
		// CheckDestination; a fork without a spawn point shows Fork regardless. A held spatula
		// reuses the Fork cursor but needs a spawn point.
		if (heldFork != null && currentHovered is ProductPart && heldFork.AttachedMovable == null)
		{
			SpawnPoint forkSpawnPoint = (movable as Fork).MainSpawnPoint;
			if (forkSpawnPoint != null)
			{
				list.Add(SpawnPoint.CheckDestination(currentHovered as IMovable, forkSpawnPoint) ? CustomCursor.Fork : CustomCursor.Fork_Forbiden);
			}
			else
			{
				list.Add(CustomCursor.Fork);
			}
		}
		if (heldSpatula != null && currentHovered is ProductPart && heldSpatula.AttachedMovable == null && heldSpatula.MainSpawnPoint != null)
		{
			list.Add(CustomCursor.Fork);
		}
		// Picking up a mop or sponge needs empty hands and no mop already active.
		if (movable == null && !Mop.IsActive && (currentHovered is Mop || currentHovered is Sponge))
		{
			list.Add(CustomCursor.Mop);
		}
		// Generic pickup with empty hands; tools and containers also need their school abilities.
		// Pizzas show pickup only when on a PizzaPlate and a collision controller exists. Burning
		// boxes add nothing. Other movables are blocked when CanBeClicked is false or cantPickup
		// is set.
		if (movable == null && currentHovered is IMovable
			&& (!(currentHovered is Tool) || Player.Me.HasAbilityForSchool(PlayerActionAbility.PickUpTools))
			&& (!(currentHovered is Container) || Player.Me.HasAbilityForSchool(PlayerActionAbility.PickUpContainers)))
		{
			if (currentHovered is Pizza.PizzaBase hoveredPizza)
			{
				if (hoveredPizza.AttachedMovable is PizzaPlate && Singleton<ActionsManager>.Me.CPController != null)
				{
					list.Add(Singleton<ActionsManager>.Me.CPController.IsCollision ? CustomCursor.BlockPicking : CustomCursor.PickUp);
				}
			}
			else if (currentHovered is BoxOfStuff)
			{
				if (!(currentHovered as BoxOfStuff).IsBurning)
				{
					list.Add(CustomCursor.PickUp);
				}
			}
			else
			{
				DummyMovable hoveredDummy = currentHovered as DummyMovable;
				if (!currentHovered.CanBeClicked || (hoveredDummy != null && hoveredDummy.cantPickup))
				{
					list.Add(CustomCursor.BlockPicking);
				}
				else if (Singleton<ActionsManager>.Me.CPController != null)
				{
					list.Add(Singleton<ActionsManager>.Me.CPController.IsCollision ? CustomCursor.BlockPicking : CustomCursor.PickUp);
				}
				else
				{
					list.Add(CustomCursor.PickUp);
				}
			}
		}

		// This chain is else-if, so only one of door, switch, knob, button, radio or screen
		// trigger applies. A door whose parent has a SinkDoubleTap moves the sink instead of
		// opening or closing.
		Door door = currentHovered as Door;
		if (door != null)
		{
			if (door.transform != null && door.transform.parent != null && door.transform.parent.GetComponent<SinkDoubleTap>() != null)
			{
				list.Add(CustomCursor.MoveSink);
			}
			else if (door.IsDoorOpened)
			{
				list.Add(CustomCursor.DoorClose);
			}
			else
			{
				list.Add(CustomCursor.DoorOpen);
			}
		}
		else if (currentHovered is Switch)
		{
			Switch hoveredSwitch = currentHovered as Switch;
			// Locked switches: SwitchCustomType None blocks picking. Custom types whose numeric
			// value is up to 5 ask the CanClick delegate for its own can and cant pair, or give
			// BlockPicking when no delegate is set. Types above 5 add nothing.
			if (hoveredSwitch.LockState)
			{
				SwitchCustomType lockedType = hoveredSwitch.SwitchCustomType;
				if (lockedType == SwitchCustomType.None)
				{
					list.Add(CustomCursor.BlockPicking);
				}
				else if ((int)lockedType <= 5)
				{
					CustomCursor lockedCanCursor;
					CustomCursor lockedCantCursor;
					list.Add(hoveredSwitch.CanClick == null ? CustomCursor.BlockPicking : hoveredSwitch.CanClick(out lockedCanCursor, out lockedCantCursor) ? lockedCanCursor : lockedCantCursor);
				}
			}
			else if (!hoveredSwitch.OwnerDisabled)
			{
				// Unlocked switches whose owner is enabled, with no custom type, use the cursor
				// for their usage. Custom types up to 5 use CanClick, or SwitchButton when the
				// delegate is null. A switch whose owner is disabled adds nothing.
				SwitchCustomType customType = hoveredSwitch.SwitchCustomType;
				if (customType == SwitchCustomType.None)
				{
					if (hoveredSwitch.usage == SwitchUsage.Twist)
					{
						list.Add(CustomCursor.SwitchTwist);
					}
					else if (hoveredSwitch.usage == SwitchUsage.Press)
					{
						list.Add(CustomCursor.SwitchButton);
					}
					else if (hoveredSwitch.usage == SwitchUsage.Switch)
					{
						list.Add(CustomCursor.SwitchSwitch);
					}
				}
				else if ((int)customType <= 5)
				{
					CustomCursor canCursor;
					CustomCursor cantCursor;
					list.Add(hoveredSwitch.CanClick == null ? CustomCursor.SwitchButton : hoveredSwitch.CanClick(out canCursor, out cantCursor) ? canCursor : cantCursor);
				}
			}
		}
		else if (currentHovered is Knob || currentHovered is CS.Timer.TimerComponent)
		{
			list.Add(CustomCursor.SwitchTwist);
		}
		else if (currentHovered is PushButton || currentHovered is FrierButton || currentHovered is DartsShieldButton)
		{
			PushButton pushButton = currentHovered as PushButton;
			if (pushButton != null)
			{
				// Cutter and sauce machine buttons consult CanClick the same way switches do, and
				// their empty-machine buttons show Dumping. Any other push button, and the frier
				// and darts buttons, show SwitchButton.
				if (pushButton.CurrentTypeButton == PushButton.TypeOfPushButton.PizzaCutterMachineButton || pushButton.CurrentTypeButton == PushButton.TypeOfPushButton.PizzaSauceMachineButton)
				{
					CustomCursor buttonCanCursor;
					CustomCursor buttonCantCursor;
					list.Add(pushButton.CanClick == null ? CustomCursor.SwitchButton : pushButton.CanClick(out buttonCanCursor, out buttonCantCursor) ? buttonCanCursor : buttonCantCursor);
				}
				else if (pushButton.CurrentTypeButton == PushButton.TypeOfPushButton.PizzaCutterEmptyMachineButton || pushButton.CurrentTypeButton == PushButton.TypeOfPushButton.PizzaSauceEmptyMachineButton)
				{
					list.Add(CustomCursor.Dumping);
				}
				else
				{
					list.Add(CustomCursor.SwitchButton);
				}
			}
			else
			{
				list.Add(CustomCursor.SwitchButton);
			}
		}
		else if (currentHovered is Radio)
		{
			list.Add(CustomCursor.SwitchButton);
		}
		else if (currentHovered is CS.GUI.ScreenUI.ScreenGUITrigger && CS.GUI.ScreenUI.ScreenGUI.Me != null && !CS.GUI.ScreenUI.ScreenGUI.Me.IsActive)
		{
			// The laptop cursor appears only while the screen GUI exists and isn't already active.
			list.Add(CustomCursor.Laptop);
		}

		// Over a microwave stand, a held object that the stand's main spawn point won't accept is
		// blocked.
		if (movable != null && currentHovered is MicrowaveStand)
		{
			MicrowaveStand microwaveStand = currentHovered as MicrowaveStand;
			if (!SpawnPoint.CheckDestination(movable, microwaveStand.MainSpawnPoint))
			{
				list.Add(CustomCursor.BlockPuttingDown);
			}
		}
		// A held object over a container that can't be clicked is blocked. A hovered part inside a
		// container is blocked when a non-container is held and the context can't run on its owner
		// container.
		if (currentHovered is Container && movable != null)
		{
			if (!currentHovered.CanBeClicked)
			{
				list.Add(CustomCursor.BlockPicking);
			}
		}
		else if (currentHovered is ProductPart)
		{
			Container ownerContainer = (currentHovered as ProductPart).Owner as Container;
			if (ownerContainer != null && movable != null && !(movable is Container) && !Singleton<ContextStrategyController>.Me.CanExecuteContextOnContainer(ownerContainer))
			{
				list.Add(CustomCursor.BlockPicking);
			}
		}
		if (currentHovered is DummyMovableSpawner && movable == null)
		{
			list.Add(CustomCursor.PickUp);
		}
		if (currentHovered is ContainersStand)
		{
			// A containers stand first tries giving a container, then taking one. If neither works
			// and the player holds something, putting down is blocked; empty hands add nothing.
			ContainersStand containersStand = currentHovered as ContainersStand;
			IMovable playerMovable = Player.Me != null ? Player.Me.ActiveMovable : null;
			if (containersStand.CanGiveContainerToPlayer())
			{
				list.Add(CustomCursor.PickUp);
			}
			else if (containersStand.CanTakeContainerFromPlayer())
			{
				list.Add(CustomCursor.PuttingDown);
			}
			else if (playerMovable != null)
			{
				list.Add(CustomCursor.BlockPuttingDown);
			}
		}
		Container heldPartsContainer = movable as Container;
		// A held container with at least one part that can be chopped can be emptied into the
		// automatic cutter's spawn point.
		if (heldPartsContainer != null && heldPartsContainer.GetPartsThatCanBeChopped().Count > 0 && currentHovered is AutomaticCutterProductSpawnPoint)
		{
			list.Add(CustomCursor.ContainerToContainer);
		}
		if (heldPartsContainer != null && currentHovered is Skewer)
		{
			list.Add(CustomCursor.PickUp);
		}
		if (movable is Skewer heldSkewer && currentHovered != null)
		{
			// With a held Skewer, the CannedProduct test comes first, so a canned product gets
			// SkewerCant whatever CanBeSpearOnSkewer would say. Trash spawn points offer dumping.
			if (currentHovered is CannedProduct)
			{
				list.Add(CustomCursor.SkewerCant);
			}
			else if (currentHovered is Product skewerProduct)
			{
				list.Add(skewerProduct.CanBeSpearOnSkewer(heldSkewer) ? CustomCursor.Skewer : CustomCursor.SkewerCant);
			}
			else if (currentHovered is TrashSpawnPoint)
			{
				list.Add(CustomCursor.Dumping);
			}
		}
		if (currentHovered is CookingNinjaMinigameTrigger)
		{
			// The minigame trigger offers pickup only with empty hands.
			if (Player.Me.ActiveMovable == null)
			{
				list.Add(CustomCursor.PickUp);
			}
			else
			{
				list.Add(CustomCursor.BlockPicking);
			}
		}
		// All candidates have been gathered; PickCursor shows the first one or falls back to None.
		PickCursor(list);
	}

	/// <summary>
	/// Collision prediction counts only for TableSpawnPoint targets that the held object may
	/// legally go to. Callers combine this with the controller's IsCollision, so a predicted
	/// collision over any other spawn point type is ignored.
	/// </summary>
	private bool CanPredictCollision(SpawnPoint spawnPoint, IMovable held)
	{
		return held != null && spawnPoint is TableSpawnPoint && SpawnPoint.CheckDestination(held, spawnPoint);
	}

	/// <summary>
	/// Shows the first candidate; in the Sandbox game state a winning Buy is shown as PickUp. If no
	/// display exists for the chosen cursor, SetCursor is called with None, which shows a None
	/// display if one exists and otherwise hides them all. An empty list takes the same path.
	/// </summary>
	void PickCursor(List<CustomCursor> cursors)
	{
		if (cursors.Count > 0)
		{
			CustomCursor cursor = cursors.First();
			if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox) && cursor == CustomCursor.Buy)
			{
				cursor = CustomCursor.PickUp;
			}
			if (!this.SetCursor(cursor))
			{
				this.SetCursor();
			}
		}
		else
		{
			this.SetCursor();
		}
	}

	/// <summary>
	/// Finds the first display registered for the cursor and has it fit its frame lengths to the
	/// given duration. A cursor with no display is silently ignored.
	/// </summary>
	public void SetCursorAnimationTime(CustomCursor cursor, float animationTime)
	{
		CustomCursorDisplay customCursorDisplay = Enumerable.FirstOrDefault<CustomCursorDisplay>(this.displays, (CustomCursorDisplay dd) => dd.cursorType == cursor);
		if (customCursorDisplay != null)
		{
			customCursorDisplay.SetFrameLengthsForAnimationTime(animationTime);
		}
	}

	/// <summary>
	/// Activates every display whose cursorType matches and deactivates all the others, so several
	/// displays can show together for one cursor. Returns whether any matched; CurrentCursor is
	/// updated either way.
	/// </summary>
	private bool SetCursor(CustomCursor cursor = CustomCursor.None)
	{
		bool result = false;
		using (List<CustomCursorDisplay>.Enumerator enumerator = this.displays.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				CustomCursorDisplay customCursorDisplay = enumerator.Current;
				if (customCursorDisplay.cursorType == cursor)
				{
					result = true;
					customCursorDisplay.gameObject.SetActive(true);
				}
				else
				{
					customCursorDisplay.gameObject.SetActive(false);
				}
			}
		}
		this.CurrentCursor = cursor;
		return result;
	}

	/// <summary>
	/// Cancels a forced cursor by restoring the -1 sentinel; the next Update goes back to normal
	/// evaluation.
	/// </summary>
	public void ResetCursorToDefault()
	{
		this.forcedCursorTime = -1f;
	}

	/// <summary>
	/// Returns the first shelter cursor that applies. Hovered types are tested in a fixed order:
	/// radio, map, clock, teleport, seedlings, plant pot. Then come checks based on the held
	/// pipette, grill skewer and rifle. Returns None when nothing applies, and Update discards
	/// None.
	/// </summary>
	private CustomCursor GetShelterCursor(Clickable hovered, IMovable held)
	{
		FastDeliveryRadio fastDeliveryRadio;
		if ((fastDeliveryRadio = (hovered as FastDeliveryRadio)) != null)
		{
			if (!fastDeliveryRadio.CanInteract)
			{
				return CustomCursor.ShelterShopCant;
			}
			return CustomCursor.ShelterShop;
		}
		ShelterWorldMap shelterWorldMap;
		if ((shelterWorldMap = (hovered as ShelterWorldMap)) != null)
		{
			if (!shelterWorldMap.CanOpenMap)
			{
				return CustomCursor.ShelterMapCant;
			}
			return CustomCursor.ShelterMap;
		}
		ShelterClock shelterClock;
		if ((shelterClock = (hovered as ShelterClock)) != null)
		{
			if (!shelterClock.CanEndDay)
			{
				return CustomCursor.ShelterClockCant;
			}
			return CustomCursor.ShelterClock;
		}
		PlayerTeleport playerTeleport;
		// A teleport that can't be used falls through to later checks. Any environment type other
		// than Outdoor shows the ladder-down cursor.
		if ((playerTeleport = (hovered as PlayerTeleport)) != null && playerTeleport.CanUseTeleport())
		{
			if (playerTeleport.EnvironmentType != Shelter.EnvironmentScene.EnvironmentSceneType.Outdoor)
			{
				return CustomCursor.ShelterLadderDown;
			}
			return CustomCursor.ShelterLadderUp;
		}
		if (hovered is SeedlingGrown)
		{
			return CustomCursor.ShelterFarmHarvest;
		}
		Seedling seedling;
		// Monster seedling: a KnifeBetter against a live monster gives Knife, a live monster
		// otherwise blocks picking, and a dead one can be picked up.
		if ((seedling = (hovered as Seedling)) != null && seedling.CurrentState == Seedling.SeedlingState.Monster)
		{
			if (held is KnifeBetter && !seedling.Monster.IsDead)
			{
				return CustomCursor.Knife;
			}
			if (!seedling.Monster.IsDead)
			{
				return CustomCursor.BlockPicking;
			}
			return CustomCursor.PickUp;
		}
		PlantPot plantPot;
		if ((plantPot = (hovered as PlantPot)) != null)
		{
			// Plant pot cursors depend on what is held. A held Seedling is planted if
			// CanPlaceSeedling. Fluid sources and containers share one rule: watering wins when
			// CanWaterPot, then covering a seed when CanPlantSeedling, otherwise WaterPlantCant.
			if (held is Seedling)
			{
				if (!plantPot.CanPlaceSeedling)
				{
					return CustomCursor.ShelterFarmPlantCant;
				}
				return CustomCursor.ShelterFarmPlant;
			}
			else if (held is InfiniteFluidProduct)
			{
				if (!plantPot.CanWaterPot)
				{
					if (!plantPot.CanPlantSeedling)
					{
						return CustomCursor.ShelterFarmWaterPlantCant;
					}
					return CustomCursor.ShelterFarmCoverSeed;
				}
				else
				{
					return CustomCursor.ShelterFarmWaterPlant;
				}
			}
			else if (held is Container)
			{
				if (!plantPot.CanWaterPot)
				{
					if (!plantPot.CanPlantSeedling)
					{
						return CustomCursor.ShelterFarmWaterPlantCant;
					}
					return CustomCursor.ShelterFarmCoverSeed;
				}
				else
				{
					return CustomCursor.ShelterFarmWaterPlant;
				}
			}
			else
			{
				// With anything else held, or nothing, a Placed pot covers a seed, else takes one
				// out, else refuses. A Planted pot gives harvest cursors according to its
				// seedling's state. Other states fall through to the checks below.
				if (plantPot.CurrentState == PlantPot.PlantPotStates.Placed)
				{
					if (!plantPot.CanPlantSeedling)
					{
						if (!plantPot.CanTakeOutSeedling)
						{
							return CustomCursor.ShelterFarmCoverSeedCant;
						}
						return CustomCursor.ShelterFarmTakeSeed;
					}
					else
					{
						return CustomCursor.ShelterFarmCoverSeed;
					}
				}
				else if (plantPot.CurrentState == PlantPot.PlantPotStates.Planted)
				{
					if (plantPot.Seedling.CurrentState == Seedling.SeedlingState.FirstDayGrown)
					{
						return CustomCursor.ShelterFarmHarvestCant;
					}
					if (plantPot.Seedling.CurrentState == Seedling.SeedlingState.Grown)
					{
						return CustomCursor.ShelterFarmHarvest;
					}
				}
			}
		}
		Pipette pipette;
		if ((pipette = (held as Pipette)) != null)
		{
			// Pipette over trash means dumping. Over a container that isn't turned down, a
			// container with fluid can be drawn from unless the pipette would be full. A container
			// without fluid can be poured into if the pipette holds fluid.
			if (hovered is TrashSpawnPoint)
			{
				return CustomCursor.Dumping;
			}
			Container container;
			if ((container = (hovered as Container)) != null)
			{
				if (container.IsTurnedDown())
				{
					return CustomCursor.ShelterPipetPourCant;
				}
				if (container.IsAnyFluid)
				{
					if (pipette.WouldBeFull)
					{
						return CustomCursor.ShelterPipetFillCant;
					}
					return CustomCursor.ShelterPipetFill;
				}
				else
				{
					if (!pipette.IsAnyFluid)
					{
						return CustomCursor.ShelterPipetPourCant;
					}
					return CustomCursor.ShelterPipetPour;
				}
			}
			else
			{
				Skewer skewer;
				if ((skewer = (hovered as Skewer)) != null)
				{
					if (skewer.CanPipetteBeUsed() && pipette.IsAnyFluid)
					{
						return CustomCursor.ShelterPipetPour;
					}
					return CustomCursor.ShelterPipetPourCant;
				}
				else if (hovered is ProductPart)
				{
					if (pipette.IsAnyFluid)
					{
						return CustomCursor.ShelterPipetPour;
					}
					return CustomCursor.ShelterPipetPourCant;
				}
				else
				{
					// Tools other than table spawn points and switches refuse pouring. An infinite
					// fluid source can be drawn from only when it isn't turned down, the pipette
					// wouldn't be full, and the first stored product part holds at least one use.
					// For example, quantity 3 against SingleUseVolume 5 gives FillCant.
					if (hovered is Tool && !(hovered is TableSpawnPoint) && !(hovered is Switch))
					{
						return CustomCursor.ShelterPipetPourCant;
					}
					InfiniteFluidProduct infiniteFluidProduct;
					if ((infiniteFluidProduct = (hovered as InfiniteFluidProduct)) != null)
					{
						if (infiniteFluidProduct.IsTurnedDown())
						{
							return CustomCursor.ShelterPipetFillCant;
						}
						ProductPartStats productPartStats = infiniteFluidProduct.virtualProductTransporter.currentProducts.Keys.FirstOrDefault<ProductPartStats>();
						if (pipette.WouldBeFull || productPartStats.quantity < pipette.SingleUseVolume)
						{
							return CustomCursor.ShelterPipetFillCant;
						}
						return CustomCursor.ShelterPipetFill;
					}
				}
			}
		}
		if (held is GrillSkewer)
		{
			SkewerSpawnPoint skewerSpawnPoint;
			// A held grill skewer over a skewer spawn point is put down only onto an empty point
			// that accepts the held movable.
			if ((skewerSpawnPoint = (hovered as SkewerSpawnPoint)) != null)
			{
				if (skewerSpawnPoint.spawn == null && skewerSpawnPoint.CanInteractWithHeldMovable())
				{
					return CustomCursor.PuttingDown;
				}
				return CustomCursor.BlockPuttingDown;
			}
		}
		if (hovered is WeaponHolder)
		{
			// A weapon holder offers pickup unless a Rifle is held; a held Rifle is put down
			// instead.
			if (Player.Me.ActiveMovable == null || !(Player.Me.ActiveMovable is Rifle))
			{
				return CustomCursor.PickUp;
			}
			return CustomCursor.PuttingDown;
		}
		if (hovered is AmmoSpawner)
		{
			// Ammo is always pickable in sandbox mode. Otherwise zero or negative available rifle
			// ammo blocks picking.
			if (Singleton<GameManager>.Me.IsSandboxMode)
			{
				return CustomCursor.PickUp;
			}
			if (Game.CurrentShelterGameService.WeaponManager.CurrentAvailableAmmo(WeaponManager.WeaponType.Rifle) <= 0)
			{
				return CustomCursor.BlockPicking;
			}
			return CustomCursor.PickUp;
		}
		if (held is Rifle && hovered != null)
		{
			// With a rifle held, the hovered object's CustomHoverBehaviour can dictate the cursor.
			// Its DesiredCursor is returned as is, so None still means Update adds nothing.
			CustomHoverBehaviour component = hovered.GetComponent<CustomHoverBehaviour>();
			if (component != null)
			{
				return component.DesiredCursor;
			}
		}
		return CustomCursor.None;
	}

	/// <summary>
	/// Sushi cursors apply only in the Sushi game state, and the method returns a single value.
	/// Each local function handles one hovered station, and the dispatch order below decides which
	/// handler runs when an object matches several.
	/// </summary>
	private CustomCursor GetSushiCursor(Clickable hovered, IMovable held)
	{
		CustomCursor HandleRiceCooker(RiceCooker cooker, IMovable heldMovable)
		{
			RiceCookerError error;
			// The return value of CanCookRice is ignored; only the error it reports decides. The
			// type checks are exact equality, so a subclass of InfiniteFluidProduct or
			// InfiniteLooseProductDispenser won't match.
			cooker.CanCookRice(out error);
			if (error == RiceCookerError.Working)
				return CustomCursor.SushiMachineWorking;
			else if (!heldMovable.IsNull() && cooker.CanAddAnything())
			{
				Type hType = heldMovable.GetType();
				if (hType == typeof(InfiniteFluidProduct))
					return CustomCursor.Fluid;
				else if (hType == typeof(Pizza.InfiniteLooseProductDispenser))
					return CustomCursor.SushiPourRice;
			}
			return CustomCursor.None;
		}
		CustomCursor HandleCutterMachine(SushiCuttingMachine cutter, IMovable heldMovable)
		{
			CustomCursor failCursor;
			CuttingMachineError error;
			CuttingMachineProductAddResult result;
			// A start button that can cut but reports an error returns failCursor, and one that
			// can't cut while Working shows the machine as busy. In every other case the held
			// movable's add result decides.
			if (cutter.CanCutStartButton(out CustomCursor passCursor, out failCursor, out error))
			{
				if (error != CuttingMachineError.None)
					return failCursor;
			}
			else if (error == CuttingMachineError.Working)
				return CustomCursor.SushiMachineWorking;
			cutter.IsCorrectActiveMovable(heldMovable, out result);
			switch (result)
			{
				case CuttingMachineProductAddResult.Ok:
					return CustomCursor.SushiAddProduct;
				case CuttingMachineProductAddResult.DifferentProduct:
				case CuttingMachineProductAddResult.ProductNotValid:
				case CuttingMachineProductAddResult.ContainerProductNotValid:
					return CustomCursor.SushiCantAddProduct;
				case CuttingMachineProductAddResult.Unknown:
				case CuttingMachineProductAddResult.ContainerEmpty:
					return CustomCursor.None;
			}
			return CustomCursor.None;
		}
		CustomCursor HandleRollingMat(RollingMat rollingMatLocal, IMovable heldMovable)
		{
			// Empty hands interact only with a mat that has active content. When the cutting
			// conditions hold, an available context between the held object and the mat gives
			// Knife. A held object with a SushiKnifeContextTrigger but no such context gives
			// CantKnife; otherwise evaluation continues.
			bool hasActiveContent = rollingMatLocal.HasActiveContent();
			if (heldMovable.IsNull())
			{
				if (hasActiveContent)
					return CustomCursor.SushiMakiStationInteract;
				else
					return CustomCursor.None;
			}
			// matIsEmpty is true when the maki spawn point is empty. Cutting is offered only for a mat
			// with no active content and something on it.
			bool matIsEmpty = Extensions.None(rollingMatLocal.MakiSpawnPoint.Movables);
			ContextObjectData objectData = heldMovable.gameObject.GetComponent<ContextObjectData>();
			ContextObjectData matData = rollingMatLocal.GetComponent<ContextObjectData>();
			bool canCut = LanleTix.Singleton<ContextStrategyController>.Me.IsAvailableContext(objectData, matData, null);
			if (!hasActiveContent && !matIsEmpty)
			{
				if (canCut)
					return CustomCursor.Knife;
				else if (heldMovable.gameObject.GetComponent<SushiKnifeContextTrigger>() != null)
					return CustomCursor.CantKnife;
			}
			if (heldMovable != null)
			{
				// On a mat without active content, a Maki is put down, and an active movable with
				// either of two fixed asset ids adds nori. A held KnifeBetter can't cut here. A
				// mat with active content refuses any held object.
				if (!hasActiveContent)
				{
					if (heldMovable is Maki)
						return CustomCursor.PuttingDown;
					else
					{
						if (Player.Me.ActiveMovable.AssetId == 6002 || Player.Me.ActiveMovable.AssetId == 6057)
							return CustomCursor.SushiPutNori;
						else
						{
							if (heldMovable is KnifeBetter)
								return CustomCursor.CantKnife;
							else
								return CustomCursor.None;
						}

					}
				}
				else
					return CustomCursor.SushiMakiStationCantInteract;
			}
			return CustomCursor.None;
		}
		CustomCursor HandleNigiriStand(NigiriCreationStand nigiriStand, IMovable heldMovable)
		{
			// Nigiri stand: empty hands interact, and a held sushi plate picks up when at least
			// one slot is filled.
			if (heldMovable == null)
				return CustomCursor.SushiNigiriStationInteract;
			else if (nigiriStand.SlotSpawnPointManager.GetNumFilledSlots() > 0 && heldMovable is SushiPlateContainer)
				return CustomCursor.PickUp;
			else
				return CustomCursor.None;
		}
		CustomCursor HandleWasabiGrater(WasabiGrater hoveredWasabiGrater, IMovable heldMovable)
		{
			// A held part can be grated only while the grater holds no grated wasabi and the
			// part's ID equals one fixed id. A held container collects wasabi when
			// CollectWasabiStrategy allows.
			ProductPart heldProductPart = heldMovable as ProductPart;
			if (heldProductPart != null)
			{
				if (hoveredWasabiGrater.ContainsGratedWasabi)
					return CustomCursor.SushiCantGrateWasabi;
				else if (heldProductPart.ID == 6026)
					return CustomCursor.SushiGrateWasabi;
				else
					return CustomCursor.SushiCantGrateWasabi;
			}
			Container container = heldMovable as Container;
			if (container != null && CollectWasabiStrategy.CanCollectWasabi(hoveredWasabiGrater, container))
				return CustomCursor.PickUp;
			return CustomCursor.None;
		}
		CustomCursor HandleClock()
		{
			// Used for both the sushi clock and the shutters; whether the phase can be skipped
			// depends only on the sushi time service.
			if (Game.CurrentSushiGameService.SushiTime.CanSkipCurrentPhase())
				return CustomCursor.SushiSkipPhase;
			else
				return CustomCursor.SushiCantSkipPhase;
		}
		CustomCursor HandleMaki(Maki maki, IMovable heldMovable)
		{
			// Empty hands pick up a maki. Cutting needs CanStartCutting to report a rolling mat
			// and a context between the held object and that mat; a held KnifeBetter that fails
			// those checks gets CantKnife.
			if (heldMovable == null)
				return CustomCursor.PickUp;
			ContextObjectData objectData = heldMovable.gameObject.GetComponent<ContextObjectData>();
			RollingMat rollingMat;
			if (maki.CanStartCutting(out rollingMat) && LanleTix.Singleton<ContextStrategyController>.Me.IsAvailableContext(objectData, rollingMat.GetComponent<ContextObjectData>(), null))
				return CustomCursor.Knife;
			else if (heldMovable.gameObject.GetComponent<KnifeBetter>() != null)
				return CustomCursor.CantKnife;
			else
				return CustomCursor.None;
		}
		CustomCursor HandleKnifeCutableProductPart(SushiKnifeCuttableProductPart cutableProductPart, IMovable heldMovable)
		{
			// Containers and spatulas leave cuttable parts to other checks. Any other held object
			// shows Knife or CantKnife, depending on CanCut.
			if (heldMovable == null || heldMovable is Container || heldMovable is SpatulaController)
				return CustomCursor.None;
			
			if (cutableProductPart.CanCut())
				return CustomCursor.Knife;
			else return CustomCursor.CantKnife;
		}
		CustomCursor HandleSushiOkeInteraction(SushiOke sushiOke, IMovable heldMovable)
		{
			// Blob parts are put down into the oke. Only a SushiMixingSpoon mixes, and
			// CanExecuteMixContext decides whether it can.
			if (heldMovable is BlobProductPart)
				return CustomCursor.PuttingDown;
			if (!(heldMovable is SushiMixingSpoon))
				return CustomCursor.None;
			if (sushiOke.CanExecuteMixContext())
				return CustomCursor.SushiOkeMix;
			else
				return CustomCursor.SushiOkeCantMix;
		}
		CustomCursor HandleTempuraInteraction(TempuraContainer tempuraContainer, IMovable heldMovable)
		{
			// For held objects that aren't parts, a spoon that passes the mix strategy mixes,
			// dispensers pour, containers transfer, and anything else is blocked. Parts are put in
			// while there is no tempura; after that, dipping or rolling decides.
			if (heldMovable == null)
				return CustomCursor.None;
			if (heldMovable.gameObject.GetComponent<ProductPart>() == null)
			{
				SushiMixingSpoon mixingSpoon = heldMovable as SushiMixingSpoon;
				if (mixingSpoon != null && SushiSpoonMixStrategy.CanExecute(mixingSpoon, tempuraContainer))
					return CustomCursor.SushiTempuraMix;
				if (heldMovable is Pizza.InfiniteLooseProductDispenser || heldMovable is OpenableInfiniteSpawnProduct)
					return CustomCursor.SushiPourRice;
				if (heldMovable is Container)
					return CustomCursor.ContainerToContainer;
				return CustomCursor.BlockPuttingDown;
			}
			if (!tempuraContainer.ContainsTempura)
				return CustomCursor.Putting;
			if (tempuraContainer.CanDipProductPartInTempura() || tempuraContainer.CanRollProductPartInFlour())
				return CustomCursor.SushiTempuraInteract;
			else
				return CustomCursor.SushiTempuraCantInteract;
		}
		CustomCursor HandleFishCuttingBoardInteraction(FishCuttingBoard fishCuttingBoard, IMovable heldMovable)
		{
			// Cuttable parts and containers are left to other checks, and parts or infinite
			// products are placed if the board allows. Only a KnifeBetter can start a cut, and it
			// needs both the board's standard cut context and an available context.
			if (heldMovable == null)
				return CustomCursor.None;
			if (heldMovable is SushiKnifeCuttableProductPart || heldMovable is Container)
				return CustomCursor.None;
			if (heldMovable is ProductPart || heldMovable is InfiniteProduct)
			{
				if (fishCuttingBoard.CanMovableBePlaced(heldMovable))
					return CustomCursor.Putting;
				else
					return CustomCursor.BlockPuttingDown;
			}
			if (!(heldMovable is KnifeBetter))
				return CustomCursor.None;
			ContextObjectData heldData = heldMovable.gameObject.GetComponent<ContextObjectData>();
			ContextObjectData boardData = fishCuttingBoard.GetComponent<ContextObjectData>();
			bool contextAvailable = LanleTix.Singleton<ContextStrategyController>.Me.IsAvailableContext(heldData, boardData, null);
			if (fishCuttingBoard.CanEnterStandardCutContext() && contextAvailable)
				return CustomCursor.Knife;
			else
				return CustomCursor.CantKnife;
		}
		
		if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sushi))
		{
			NigiriCreationStand nigiriStand;
			// Hovered stations are checked in this order and each match returns, so a later test
			// never sees an object that an earlier one handled.
			if ((nigiriStand = (hovered as NigiriCreationStand)) != null)
				return HandleNigiriStand(nigiriStand, held);
			SushiCheckoutSpawnPoint checkout;
			if ((checkout = (hovered as SushiCheckoutSpawnPoint)) != null)
			{
				// With empty hands, an empty checkout gives nothing, an unlocked dish can be
				// picked up and a locked one blocks. While holding something, a locked dish
				// blocks; otherwise CanBeginLaunch chooses between Checkout and blocked.
				if (held.IsNull())
				{
					if (checkout.GetFirstMovable() == null)
						return CustomCursor.None;
					else if (!checkout.IsDishLocked)
						return CustomCursor.PickUp;
					else
						return CustomCursor.BlockPicking;
				}
				else
				{
					if (checkout.IsDishLocked)
						return CustomCursor.BlockPuttingDown;
					else
					{
						ICheckoutStandCursorProvider standCursor = checkout;
						if (standCursor != null && standCursor.CanBeginLaunch)
							return CustomCursor.Checkout;
						else
							return CustomCursor.BlockPuttingDown;
					}
				}
			}
			SushiCheckoutFlag flag;
			if ((flag = (hovered as SushiCheckoutFlag)) != null)
			{
				if (!flag.CanLockDish)
					return CustomCursor.SushiCheckoutFlagInactive;
				else
					return CustomCursor.SushiCheckoutFlagActive;
			}
			SushiCuttingMachine cutter;
			if ((cutter = (hovered as SushiCuttingMachine)) != null)
				return HandleCutterMachine(cutter, held);
			Container hoveredContainer;
			if ((hoveredContainer = (hovered as Container)) != null)
			{
				#region Sushi same handling containers and hovered container

				// Any hovered container in sushi mode returns from this block, so the station
				// checks after it are never reached for containers. Both objects need
				// ContextObjectData, or None is returned.
				if (held.IsNull())
					return CustomCursor.None;

				ContextObjectData heldContextObjectData = held.gameObject.GetComponent<ContextObjectData>();
				ContextObjectData hoveredContextObjectData = hoveredContainer.GetComponent<ContextObjectData>();

				if (heldContextObjectData == null || hoveredContextObjectData == null)
					return CustomCursor.None;
				ContextObjectsTypes heldContextType = heldContextObjectData.Type;

				// Fluid, spice and wasabi-collection rules shared by several container types.
				// Returns true with the cursor when one of them applies.
				bool HandleHeldAnotherHoveredContainer(out CustomCursor cursor)
				{
					if (heldContextType == ContextObjectsTypes.SushiFluids)
					{
						cursor = CustomCursor.Fluid;
						return true;
					}
					if (heldContextType == ContextObjectsTypes.Spices)
					{
						cursor = CustomCursor.Spice;
						return true;
					}
					WasabiGrater heldWasabiGrater = held as WasabiGrater;
					if (heldWasabiGrater != null && CollectWasabiStrategy.CanCollectWasabi(heldWasabiGrater, hoveredContainer))
					{
						cursor = CustomCursor.Putting;
						return true;
					}
					cursor = CustomCursor.None;
					return false;
				}

				switch (hoveredContextObjectData.Type)
				{
					#region Plates

					case (ContextObjectsTypes.Plate):
						SushiPlateContainer sushiPlateContainer = hoveredContainer as SushiPlateContainer;
						// A plate that can't be left-clicked blocks putting down. Otherwise
						// ContainerInserting needs CheckDestination to accept the held object on
						// the plate's main spawn point; a refusal falls through to None.
						if (!sushiPlateContainer.CanBeLeftClicked())
							return CustomCursor.BlockPuttingDown;
						if (SpawnPoint.CheckDestination(held, sushiPlateContainer.MainSpawnPoint))
							return CustomCursor.ContainerInserting;

						break;

					#endregion

					#region Sushi products container

					case (ContextObjectsTypes.SushiProductsContainer):
						CustomCursor sushiFluidsCursor;
						if (HandleHeldAnotherHoveredContainer(out sushiFluidsCursor))
							return sushiFluidsCursor;
						if (held is ProductPart)
							return CustomCursor.Putting;

						break;
					#endregion

					#region Frying pan

					case (ContextObjectsTypes.TamagoyakiPan):
						// The pan's own GetCustomCursor wins. The shared rules and the ProductPart
						// fallback apply only when it returns None.
						CustomCursor permittedCursor = (hoveredContainer as TamagoyakiPan).GetCustomCursor(held, heldContextType);
						if (permittedCursor != CustomCursor.None)
							return permittedCursor;

						else if (HandleHeldAnotherHoveredContainer(out sushiFluidsCursor))
							return sushiFluidsCursor;
						if (held is ProductPart)
							return CustomCursor.Putting;

						break;

					#endregion

					#region Sushi Oke

					case (ContextObjectsTypes.SushiOke):
						if (HandleHeldAnotherHoveredContainer(out sushiFluidsCursor))
							return sushiFluidsCursor;
						if (held is ProductPart)
							return CustomCursor.Putting;
						return HandleSushiOkeInteraction(hoveredContainer as SushiOke, held);

					#endregion

					#region Tempura Container

					case (ContextObjectsTypes.TempuraContainer):
						TempuraContainer tempuraContainer = hoveredContainer as TempuraContainer;
						// The shared fluid and spice rules apply only while the container holds no
						// tempura; after that HandleTempuraInteraction decides alone.
						if (!tempuraContainer.ContainsTempura)
						{
							if (HandleHeldAnotherHoveredContainer(out sushiFluidsCursor))
							{
								if (sushiFluidsCursor != CustomCursor.None)
									return sushiFluidsCursor;
							}
						}
						return HandleTempuraInteraction(tempuraContainer, held);

					#endregion

					#region Fish Cutting Board
					case (ContextObjectsTypes.SashimiBoard):
						return HandleFishCuttingBoardInteraction(hoveredContainer as FishCuttingBoard, held);

					#endregion

					#region Sushi Rice Colander
					case (ContextObjectsTypes.SushiRiceColander):
						if (held is Pizza.InfiniteLooseProductDispenser)
							return CustomCursor.SushiPourRice;
						else if (heldContextType == ContextObjectsTypes.SushiFluids)
							return CustomCursor.Fluid;
						else if (held is ProductPart)
							return CustomCursor.Putting;
						return CustomCursor.None;
					#endregion

					#region Sushi Additions Bowl

					case (ContextObjectsTypes.SushiAdditionsBowl):
						InfiniteFluidProduct sourceInFluid = held as InfiniteFluidProduct;
						// Additions bowls accept only infinite fluid sources that the pour
						// strategy allows; anything else breaks out to None.
						if (sourceInFluid == null || !SushiPourLiquidStrategy.CanExecute(sourceInFluid, hoveredContainer))
							break;
						return CustomCursor.Fluid;

					#endregion
				}
				return CustomCursor.None;
				#endregion
			}

			// A held container in sushi mode always returns from this branch. The rolling mat and
			// later checks therefore run only when the held object isn't a Container.
			if (held is Container)
			{
				Container container = held as Container;
				#region Wasabi Grater

				WasabiGrater wasabiGrater;
				if ((wasabiGrater = hovered as WasabiGrater) != null)
				{
					if (CollectWasabiStrategy.CanCollectWasabi(wasabiGrater, container))
						return CustomCursor.PickUp;
				}

				#endregion

				#region Sushi Cutting Machine

				SushiCuttingMachine sushiCuttingMachine;
				if ((sushiCuttingMachine = hovered as SushiCuttingMachine) != null)
				{
					SpawnPoint bemarSp = null;
					SpawnPoint possibleSp;
					if (sushiCuttingMachine.CanInteractWith(held, out possibleSp))
						bemarSp = possibleSp;
					if (bemarSp?.spawn != null)
						return CustomCursor.SushiCantAddBemarToMachine;
					else if (SpawnPoint.CheckDestination(held, bemarSp) && bemarSp.uniqueId.Contains(held.UniqueId))
						return CustomCursor.SushiBemarToMachine;
					else
						return CustomCursor.None;
				}
				else if (hovered is PizzaMachineBemarSpawnPoint machineBemarSpawnPoint)
				{
					// A machine's bemar spawn point accepts the held container only when the point
					// is empty.
					if (machineBemarSpawnPoint.spawn == null)
						return CustomCursor.SushiBemarToMachine;
					return CustomCursor.SushiCantAddBemarToMachine;
				}
				#endregion

				#region Rice Cookers
				RiceCooker riceCooker;
				// Taking cooked rice out needs a context between the held container and the
				// cooker; otherwise the refusal is shown.
				if ((riceCooker = (hovered as RiceCooker)) != null && riceCooker.HasCookedRice)
				{
					ContextObjectData containerData = container.gameObject.GetComponent<ContextObjectData>();
					ContextObjectData hoveredData = hovered.GetComponent<ContextObjectData>();
					if (LanleTix.Singleton<ContextStrategyController>.Me.IsAvailableContext(containerData, hoveredData, null))
						return CustomCursor.SushiTakeOutRice;
					else return CustomCursor.SushiCantTakeOutRice;
				}
				#endregion

				#region Sink washing rice
				if (hovered != null)
				{
					var hoveredContextData = hovered.GetComponent<ContextObjectData>();
					if (hoveredContextData != null && hoveredContextData.Type == ContextObjectsTypes.Sink)
					{
						var heldContextData = container.GetComponent<ContextObjectData>();
						// A held rice colander over a sink rinses rice.
						if (heldContextData.Type == ContextObjectsTypes.SushiRiceColander)
							return CustomCursor.SushiRinseRice;
					}
				}
				#endregion

				IMovable hoveredMovable;
				if ((hoveredMovable = hovered as IMovable) != null)
				{
					MoveCode moveCode;
					// A nonzero move code from CheckMove means the hovered movable can't go into
					// the held container, so picking is blocked.
					Singleton<ActionsManager>.Me.CheckMove(hoveredMovable, container.MainSpawnPoint, out moveCode);
					if (moveCode != 0)
						return CustomCursor.BlockPicking;
				}
				return CustomCursor.None;
			}
			else
			{
				#region Rice Cookers
				RiceCooker riceCooker;
				if ((riceCooker = (hovered as RiceCooker)) != null)
				{
					// When no container is held, rice cookers go through HandleRiceCooker.
					return HandleRiceCooker(riceCooker, held);
				}
				#endregion
			}
			RollingMat rollingMat;
			if ((rollingMat = (hovered as RollingMat)) != null)
			{
				return HandleRollingMat(rollingMat, held);
			}

			WasabiGrater hoveredWasabiGrater;
			if ((hoveredWasabiGrater = hovered as WasabiGrater) != null)
			{
				return HandleWasabiGrater(hoveredWasabiGrater, held);
			}

			if (hovered is SushiClockInteractable)
				return HandleClock();
			if (hovered is SushiShutters)
				return HandleClock();

			SushiKnifeCuttableProductPart knifeCutableProductPart;
			if ((knifeCutableProductPart = hovered as SushiKnifeCuttableProductPart) != null)
			{
				return HandleKnifeCutableProductPart(knifeCutableProductPart, held);
			}

			Maki maki;
			if ((maki = hovered as Maki) != null)
			{
				return HandleMaki(maki, held);
			}
			SlotSpawnPoint slot;
			// An empty slot spawn point supplies its own CustomCursor.
			if ((slot = hovered as SlotSpawnPoint) != null && slot.spawn == null)
			{
				return slot.CustomCursor;
			}
			// Any hovered object with a SushiCustomer component offers customer interaction.
			if (hovered != null && hovered.GetComponent<SushiCustomer>() != null)
				return CustomCursor.SushiCustomerInteract;
		}
		return CustomCursor.None;
	}

	/// <summary>
	/// Builds put-down candidates for the hovered spawn point, in priority order within this list;
	/// Update appends them after its own checks. A held object with BlockPuttingDown gets an empty
	/// list.
	/// </summary>
	private List<CustomCursor> HandlePuttingDown(Clickable Hovered, IMovable held)
	{
		List<CustomCursor> cursors = new List<CustomCursor>();
		if (held != null && held.BlockPuttingDown)
		{
			return cursors;
		}
		SpawnPoint spawnPoint = Hovered as SpawnPoint;
		IMovable movableFromBehavior;
		if ((movableFromBehavior = held) != null)
		{
			CustomSpawner customSpawner;
			if ((customSpawner = (Hovered as CustomSpawner)) != null)
			{
				// Holding anything over a custom spawner offers putting it back when CanPutBack
				// allows.
				cursors.Add(customSpawner.CanPutBack(movableFromBehavior) ? CustomCursor.Checkout : CustomCursor.CheckoutNein);
			}
		}
		Baking.MeasuringCup measuringCup = held as Baking.MeasuringCup;
		// A measuring cup holding something, over a trash point, returns only Dumping and skips
		// every check below.
		if (measuringCup != null && measuringCup.TransferSomething && spawnPoint != null && spawnPoint is TrashSpawnPoint)
		{
			cursors.Add(CustomCursor.Dumping);
			return cursors;
		}
		Pizza.CutterMachine cutterMachine = Hovered as Pizza.CutterMachine;
		SpawnPoint possibleSpawnPoint;
		// The target spawn point is redirected for machines: a cutter machine uses the point from
		// CanInteractWith, and a sauce machine its bemar point when a bemar is held. The
		// transformation controller uses its fluid-surface point for anything held.
		if (cutterMachine != null && cutterMachine.CanInteractWith(held, out possibleSpawnPoint))
		{
			spawnPoint = possibleSpawnPoint;
		}
		else if (Hovered is Pizza.PizzaSauceMachine && held is Pizza.BemarBase)
			spawnPoint = (Hovered as Pizza.PizzaSauceMachine).BemarSpawnPoint;
		if (Hovered is ProductsTransformation.MagicalObjectsTransformationController && held != null)
		{
			spawnPoint = (Hovered as ProductsTransformation.MagicalObjectsTransformationController).FluidSurfaceSpawnPoint;
		}
		CollisionPredictionController cpController = Singleton<ActionsManager>.Me.CPController;
		// No collision is predicted when there is no collision controller.
		bool anyCollisionPredicted = cpController != null && cpController.IsCollision;

		if (spawnPoint != null && !spawnPoint.OwnerDisabled)
		{
			// A locked point, or an occupied single-object point, adds BlockPuttingDown first.
			// Checks continue, but that first entry still wins.
			if (spawnPoint.IsLocked || (spawnPoint.spawn != null && spawnPoint.OnlyOneObjectOnSpawnPoint))
			{
				cursors.Add(CustomCursor.BlockPuttingDown);
			}
			if (SpawnPoint.CheckDestination(held, spawnPoint))
			{
				// The pizza checkout takes only plates, full or empty; anything else shows
				// PizzaCheckoutNein.
				if (spawnPoint is Pizza.PizzaCheckoutSpawnpoint)
				{
					PizzaPlate plate;
					if ((plate = held as PizzaPlate) != null)
						cursors.Add(plate.HasPizza ? CustomCursor.PizzaPlateFull : CustomCursor.PizzaPlateEmpty);
					else
						cursors.Add(CustomCursor.PizzaCheckoutNein);
				}
				if (held is Pizza.BemarBase)
				{
					// A held bemar goes to the drawer or the machine according to the point's
					// MainDestination.
					if (spawnPoint.MainDestination == MovableDestination.BemarInDrawer)
						cursors.Add(CustomCursor.PizzaBemarToDrawer);
					else if (spawnPoint.MainDestination == MovableDestination.BemarInMachine)
						cursors.Add(CustomCursor.PizzaBemarToMachine);
				}
				ICheckoutStandCursorProvider standCursor = spawnPoint as ICheckoutStandCursorProvider;
				if (standCursor != null && standCursor.CanBeginLaunch)
					cursors.Add(CustomCursor.Checkout);
				if (spawnPoint is TrashSpawnPoint && held != null && SpawnPoint.CheckDestination(held, spawnPoint))
					cursors.Add(CustomCursor.Dumping);
				if (held is Phone && spawnPoint is PhoneBase)
					cursors.Add(CustomCursor.PuttingDown);
				if (held is Extinguisher && spawnPoint is ExtinguisherSpawnPoint
					&& !(held as Extinguisher).Active)
					cursors.Add(CustomCursor.PuttingDown);
				// Mop spawn points add a cursor only while a mop is active. The else-if chain
				// starting here picks one of three: mop point, cutter product point or the general
				// cases.
				if (spawnPoint is MopSpawnPoint)
				{
					if (Mop.IsActive)
						cursors.Add(CanPredictCollision(spawnPoint, held) && anyCollisionPredicted ? CustomCursor.CheckoutNein : CustomCursor.PuttingDown);
				}
				else if (spawnPoint is Pizza.CutterMachineProductSpawnPoint)
				{
					Pizza.PizzaMachineProductAddResult result;
					var productSpawnpoint = ((Pizza.CutterMachineProductSpawnPoint)spawnPoint);
					// When the cutter refuses, the result flags are tested in order: a different
					// product outranks wrong mass, and any other failure shows the generic cant
					// cursor.
					if (productSpawnpoint.IsCorrectActiveMovable(out result))
						cursors.Add(CustomCursor.PizzaAddProduct);
					else
					{
						if (result.HasFlag(Pizza.PizzaMachineProductAddResult.DifferentProduct)
							|| result.HasFlag(Pizza.PizzaMachineProductAddResult.ContainerDifferentProduct))
							cursors.Add(CustomCursor.PizzaCantAddProductDifferent);
						else if (result.HasFlag(Pizza.PizzaMachineProductAddResult.WrongMass))
							cursors.Add(CustomCursor.PizzaCantAddProductMass);
						else
							cursors.Add(CustomCursor.PizzaCantAddProduct);
					}
				}
				else
				{
					Baking.BakingCakeTray bakingCakeTray = held as Baking.BakingCakeTray;
					Baking.Cake cake;
					Spawnpoints.Baking.BakingCheckoutTray bakingCheckoutTray;
					if (bakingCakeTray != null && Hovered is RackCartSpawnPoint)
					{
						// GetPredictionPath is called before PredictionPath is read; the tray's
						// collision test uses the transform of that path's child at index 2.
						Singleton<ActionsManager>.Me.GetPredictionPath(held, Hovered as RackCartSpawnPoint);
						cursors.Add(bakingCakeTray.CheckCollision(held, Singleton<ActionsManager>.Me.PredictionPath.transform.GetChild(2)) ? CustomCursor.CheckoutNein : CustomCursor.PuttingDown);
					}
					else if (held is Container)
					{
						cursors.Add(CanPredictCollision(spawnPoint, held) && anyCollisionPredicted ? CustomCursor.CheckoutNein : CustomCursor.PuttingDown);
					}
					else if ((cake = held as Baking.Cake) != null && (bakingCheckoutTray = Hovered as Spawnpoints.Baking.BakingCheckoutTray) != null)
					{
						// This parses as (predicted table collision) or (cake fails the tray's
						// height check); either one gives CheckoutNein.
						cursors.Add(CanPredictCollision(spawnPoint, held) && anyCollisionPredicted || !bakingCheckoutTray.CheckCakeHeight(cake) ? CustomCursor.CheckoutNein : CustomCursor.Checkout);
					}
					else if (held is DummyMovable)
					{
						// Dummy movables get no cursor here while repair mode or a mop is active.
						if (!Singleton<RepairMode>.Me.IsActive && !Mop.IsActive)
							cursors.Add(CanPredictCollision(spawnPoint, held) && anyCollisionPredicted ? CustomCursor.CheckoutNein : CustomCursor.Checkout);
					}
					else
					{
						Pizza.PizzaPeel pizzaPeel;
						if ((pizzaPeel = held as Pizza.PizzaPeel) != null)
						{
							// An empty peel checks out onto its own spawn point. Elsewhere, a
							// loaded peel is judged by where its pizza may go, and an empty peel
							// by where the peel itself may go.
							if (spawnPoint is Pizza.PizzaPeelSpawnPoint)
							{
								cursors.Add(pizzaPeel.AttachedPizza == null ? CustomCursor.Checkout : CustomCursor.CheckoutNein);
							}
							else if (pizzaPeel.AttachedPizza != null)
							{
								bool refused = !SpawnPoint.CheckDestination(pizzaPeel.AttachedPizza, spawnPoint) || (CanPredictCollision(spawnPoint, pizzaPeel.AttachedPizza) && anyCollisionPredicted);
								cursors.Add(refused ? CustomCursor.PizzaPeelInterractNein : CustomCursor.PizzaPeelInteract);
							}
							else
							{
								bool refused = !SpawnPoint.CheckDestination(pizzaPeel, spawnPoint) || (CanPredictCollision(spawnPoint, held) && anyCollisionPredicted);
								cursors.Add(refused ? CustomCursor.CheckoutNein : CustomCursor.Checkout);
							}
						}
						else if (held != null && !(Hovered is Stack))
						{
							// Any other held object, except over a Stack, gets Checkout unless a
							// table collision is predicted.
							cursors.Add((CanPredictCollision(spawnPoint, held) && anyCollisionPredicted) ? CustomCursor.CheckoutNein : CustomCursor.Checkout);
						}
					}
				}
			}
			else if (spawnPoint.Owner != null && spawnPoint.Owner is MicrowaveStand)
			{
				// A rejected destination that belongs to a microwave stand blocks putting down.
				cursors.Add(CustomCursor.BlockPuttingDown);
			}
			else
			{
				Baking.ContainerBakingForm bakingForm;
				if ((bakingForm = held as Baking.ContainerBakingForm) != null)
				{
					// A held baking form whose slot holds a cake may still check out onto a baking
					// checkout tray after CheckDestination refused it.
					if (Hovered is Spawnpoints.Baking.BakingCheckoutTray && !bakingForm.DoughSlot.CurrentCake.IsNull())
						cursors.Add(CanPredictCollision(spawnPoint, held) && anyCollisionPredicted ? CustomCursor.CheckoutNein : CustomCursor.Checkout);
				}
			}
		}
		if (Hovered is Container)
		{
			Container container = Hovered as Container;
			if (held is ProductPart && !container.IsTurnedDown())
			{
				// A part may go into a container that has no main spawn point or one that accepts
				// it. Mixer containers take the product; other containers need an owner spawn
				// point whose transfer context isn't locked.
				if (container.MainSpawnPoint == null || (container.MainSpawnPoint != null && SpawnPoint.CheckDestination(held, container.MainSpawnPoint)))
				{
					if (container is Pizza.PizzaDoughMachineMixerContainer)
						cursors.Add(CustomCursor.PizzaAddProduct);
					else if (container.OwnerSpawnPoint != null && !container.OwnerSpawnPoint.LockTransferContext)
						cursors.Add(CustomCursor.ContainerInserting);
				}
			}
			else if (held is MovableTool && container.OwnerSpawnPoint != null && !container.OwnerSpawnPoint.LockTransferContext
				&& SpawnPoint.CheckDestination(held, container.MainSpawnPoint))
				cursors.Add(CustomCursor.PuttingDown);
			else
			{
				Baking.Cake cake;
				if ((cake = held as Baking.Cake) != null && container is Baking.BakingCakeTray)
				{
					// A cake over a cake tray runs its own collision check against the prediction
					// path's child at index 2 before IsCollision is read.
					Singleton<ActionsManager>.Me.GetPredictionPath(held, container.MainSpawnPoint);
					cake.PhysicsController.CPController.CheckCollisions(cake, Singleton<ActionsManager>.Me.PredictionPath.transform.GetChild(2));
					cursors.Add(cake.PhysicsController.CPController.IsCollision ? CustomCursor.CheckoutNein : CustomCursor.Checkout);
				}
				else if (held == null && !container.CanBeClicked)
					cursors.Add(CustomCursor.BlockPicking);
			}
		}

		return cursors;
	}

	#region ForMachines

	/// <summary>
	/// Runs both covering helpers. Each returns without adding when its cast fails, so normally
	/// only the one matching the hovered object contributes.
	/// </summary>
	void ProcessCakeCoveringTool(Baking.ICakeCoveringTool heldTool, Clickable hovered, List<CustomCursor> cursors)
	{
		ProcessCakeCoveringForProvider(heldTool, hovered as Baking.ICakeCoveringProvider, cursors);
		ProcessCakeCoveringForCakeCovering(heldTool, hovered as Baking.CakeCovering, cursors);
	}

	/// <summary>
	/// A tool that isn't full can borrow from a provider when it has no covering or the same one. A
	/// provider without a covering gives CantBorrow; otherwise money decides between Borrow and
	/// CantAfford. A full tool, or one with a different covering, gives CantFill.
	/// </summary>
	void ProcessCakeCoveringForProvider(Baking.ICakeCoveringTool heldTool, Baking.ICakeCoveringProvider hoveredCakeCoveringDispenser, List<CustomCursor> cursors)
	{
		if (heldTool == null || hoveredCakeCoveringDispenser == null)
			return;
		bool toolIsFull = heldTool.IsFull;
		Baking.CakeCoveringDefinitionInstance heldToolCCDInstance = heldTool.CurrentCoveringDefinitionInstance;
		Baking.CakeCoveringDefinitionInstance hoveredProviderCCDInstance = hoveredCakeCoveringDispenser.GetCakeCoveringDefinitionInstance();
		if (!toolIsFull)
		{
			if (heldToolCCDInstance == null || heldToolCCDInstance.IsSameAs(hoveredProviderCCDInstance))
				cursors.Add(hoveredCakeCoveringDispenser.GetCakeCoveringDefinitionInstance() == null ? CustomCursor.CakeCoveringToolCantBorrow : hoveredCakeCoveringDispenser.HasPlayerEnoughMoneyToBuy() ? CustomCursor.CakeCoveringToolBorrow : CustomCursor.CantAfford);
			else
				cursors.Add(CustomCursor.CakeCoveringToolCantFill);
		}
		else
			cursors.Add(CustomCursor.CakeCoveringToolCantFill);
	}

	void ProcessCakeCoveringForCakeCovering(Baking.ICakeCoveringTool heldTool, Baking.CakeCovering hoveredCakeCovering, List<CustomCursor> cursors)
	{
		if (heldTool == null || hoveredCakeCovering == null)
			return;
		bool toolIsEmpty = heldTool.IsEmpty;
		bool toolIsFull = heldTool.IsFull;
		bool coveringIsApplied = hoveredCakeCovering.CoveringApplied;
		bool coveringCanBeAltered = hoveredCakeCovering.CanModifyCovering;
		Baking.CakeCoveringDefinitionInstance heldToolCCDInstance = heldTool.CurrentCoveringDefinitionInstance;
		Baking.CakeCoveringDefinitionInstance hoveredCoveringCCDInstance = hoveredCakeCovering.CakeCoveringDefinitionInstance;
		// Cursors follow four states of the hovered covering. Not applied and locked: a non-empty
		// tool can't apply. Applied and locked: a tool that isn't full can't take. Applied and
		// modifiable: taking needs a non-full tool with the same covering or none. Not applied and
		// modifiable: applying needs a full tool or CurrentPortionCount at least
		// CoveringPortionSize (3 against 2 applies, 1 against 2 can't). Other combinations add
		// nothing.
		if (!coveringIsApplied && !coveringCanBeAltered && !toolIsEmpty)
			cursors.Add(CustomCursor.CakeCoveringToolCantApply);
		else if (coveringIsApplied && !coveringCanBeAltered && !toolIsFull)
			cursors.Add(CustomCursor.CakeCoveringToolCantTake);
		else if (coveringIsApplied && coveringCanBeAltered)
		{
			if (toolIsFull || (heldToolCCDInstance != null && !heldToolCCDInstance.IsSameAs(hoveredCoveringCCDInstance)))
				cursors.Add(CustomCursor.CakeCoveringToolCantTake);
			else
				cursors.Add(CustomCursor.CakeCoveringToolTake);
		}
		else if (!coveringIsApplied && coveringCanBeAltered)
		{
			if (toolIsFull || heldTool.CurrentPortionCount >= hoveredCakeCovering.CoveringPortionSize)
				cursors.Add(CustomCursor.CakeCoveringToolApply);
			else
				cursors.Add(CustomCursor.CakeCoveringToolCantApply);
		}
	}
	#endregion
}
