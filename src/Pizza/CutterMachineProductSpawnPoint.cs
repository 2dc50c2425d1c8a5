/*
 * Acts as the product entry point of a cutter machine: it filters what the player holds, opens and
 * closes the lid through the animation controller, and passes registered product parts to the
 * machine. A held infinite product goes through the context strategy controller. Other objects are
 * handled by opening the lid, running the base move logic and closing again, and the close raises
 * Closed, which makes the machine destroy the part objects it is tracking. Containers are checked
 * so that only parts of a single product the machine can take are moved, one pick at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pizza
{
	public class CutterMachineProductSpawnPoint : AutomaticCutterProductSpawnPoint, IOpenable
	{
		[SerializeField]
		private CutterMachine cutterMachine;

		[SerializeField]
		private CutterMachineAnimationController cutterMachineAnimationController;

		public CutterMachine CutterMachine => cutterMachine;

		public bool IsOpened => cutterMachineAnimationController.IsOpened;

		public event Action Closed;

		public void OpenClose(bool shouldOpen = true, Action onEnd = null)
		{
			if (shouldOpen)
			{
				Open(onEnd);
			}
			else
			{
				Close(onEnd);
			}
		}

		public void Open(Action finishedCallback)
		{
			cutterMachineAnimationController.TryLiftTopBase(finishedCallback);
		}

		public void Close(Action finishedCallback)
		{
			// The Closed subscribers present at call time run before the caller's callback; a null
			// callback leaves only the event.
			Action action = (Action)Delegate.Combine(this.Closed, finishedCallback);
			cutterMachineAnimationController.TryLowerTopBase(action);
		}

		public override void OnLeftClick()
		{
			// Clicks are ignored during a run or when the held object fails
			// IsCorrectActiveMovable.
			if (cutterMachine.IsRunning || !IsCorrectActiveMovable())
			{
				return;
			}
			if (Player.Me.ActiveMovable is InfiniteProduct infiniteProduct)
			{
				ContextObjectData sourceData = infiniteProduct.GetComponent<ContextObjectData>();
				ContextObjectData destinationData = GetComponent<ContextObjectData>();
				ContextStrategyController.Me.Execute(sourceData, destinationData);
			}
			else
			{
				// Opens the lid, moves the held object, then always closes the lid, including when
				// DetermineWhatToDoWithMovable rejects it.
				Open(delegate
				{
					DetermineWhatToDoWithMovable(Player.Me.ActiveMovable, delegate
					{
						Close(null);
					});
				});
			}
		}

		public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
		{
			base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
			if (toRegister is ProductPart pp)
			{
				// Each part registered here is also added to the machine's batches.
				cutterMachine.AddProduct(pp);
			}
		}

		public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
		{
			if (IsCorrectActiveMovable())
			{
				base.OnHover(over, beforeClick, lookForRange);
			}
		}

		public bool IsCorrectActiveMovable()
		{
			return IsCorrectActiveMovable(out var _);
		}

		public bool IsCorrectActiveMovable(out PizzaMachineProductAddResult result)
		{
			ProductPart productPart = Player.Me.ActiveMovable as ProductPart;
			if (productPart != null)
			{
				return cutterMachine.CanAddProduct(productPart, out result);
			}
			// Infinite products are read from ActiveProduct, not ActiveMovable.
			InfiniteProduct infiniteProduct = Player.Me.ActiveProduct as InfiniteProduct;
			if (infiniteProduct != null)
			{
				return cutterMachine.CanAddProduct(infiniteProduct.ID, infiniteProduct.stats.quantity, out result);
			}
			Container container = Player.Me.ActiveMovable as Container;
			if (container != null)
			{
				return ContainerContainsCorrectProduct(container, out result);
			}
			result = PizzaMachineProductAddResult.Unknown;
			return false;
		}

		protected override void DetermineWhatToDoWithMovable(IMovable movable, OnMoveEndCallback callback)
		{
			if (!IsCorrectActiveMovable())
			{
				callback?.Invoke();
			}
			else
			{
				base.DetermineWhatToDoWithMovable(movable, callback);
			}
		}

		private bool ContainerContainsCorrectProduct(Container container)
		{
			return ContainerContainsCorrectProduct(container, out var _);
		}

		private bool ContainerContainsCorrectProduct(Container container, out PizzaMachineProductAddResult result)
		{
			int currentProductID = cutterMachine.CurrentProductID;
			List<ProductPart> partsThatCanBeChopped = container.GetPartsThatCanBeChopped();
			// With a product already in the machine, one chopping-ready part that CanAddProduct
			// accepts is enough.
			if (currentProductID != int.MinValue)
			{
				result = PizzaMachineProductAddResult.Ok;
				bool anyPartFits = partsThatCanBeChopped.Any((ProductPart element) => cutterMachine.CanAddProduct(element));
				if (!anyPartFits)
				{
					result = PizzaMachineProductAddResult.ContainerDifferentProduct;
				}
				return anyPartFits;
			}
			HashSet<int> uniqueProducts = new HashSet<int>();
			partsThatCanBeChopped.ForEach(delegate (ProductPart element)
			{
				uniqueProducts.Add(element.ID);
			});
			result = PizzaMachineProductAddResult.Ok;
			// An empty machine needs exactly one distinct product ID that is valid for cutting;
			// parts with IDs 7 and 9 give a count of 2 and are refused.
			bool isSingleValidProduct = uniqueProducts.Count == 1 && uniqueProducts.Any((int element) => cutterMachine.IsProductValidForCuttingType(element));
			if (!isSingleValidProduct)
			{
				result = PizzaMachineProductAddResult.ContainerProductNotValid;
			}
			return isSingleValidProduct;
		}

		private bool IsProductInSliceConfiguration(int id)
		{
			return Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductDefinition(id, out var _);
		}

		protected override IEnumerator MoveProductsToAutomaticCutter(List<ProductPart> productPartsInContainer, OnMoveEndCallback callback)
		{
			// The loop runs over a copy, so changes to the passed list during the picks do not
			// affect it.
			List<ProductPart> productPartsToMove = new List<ProductPart>(productPartsInContainer);
			for (int i = 0; i < productPartsToMove.Count; i++)
			{
				if (!cutterMachine.CanAddProduct(productPartsToMove[i]))
				{
					// The callback goes only with the last part: it is passed to the last pick, or
					// called directly if that part is refused. Each pick is followed by the base
					// delay.
					if (i == productPartsToMove.Count - 1)
					{
						callback?.Invoke();
					}
					continue;
				}
				if (i != productPartsToMove.Count - 1)
				{
					ActionsManager.Me.Pick(productPartsToMove[i], null, this, false, false);
				}
				else
				{
					ActionsManager.Me.Pick(productPartsToMove[i], callback, this, false, false);
				}
				yield return movingMultipleProductPartsDelay;
			}
		}
	}
}
