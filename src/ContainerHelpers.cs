/*
 * Extension and static helpers for reading and emptying Container objects. Flavour quantities are
 * summed into int-to-float dictionaries through SafeAdd. The clear functions remove fluids,
 * spices, cake and custom virtual products in place, and either send movable parts to a spawn
 * point through ActionsManager or detach and destroy them, each reporting whether anything was
 * removed. Other helpers find the highest surface Y from water and loose objects, and add or take
 * fluid by quantity.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ContainerHelpers
{
	/// <summary>
	/// Missing keys are created at zero before adding, so adding 2 to an absent key stores 2 and
	/// adding 3 more gives 5.
	/// </summary>
	public static void SafeAdd(this Dictionary<int, float> dictionary, int key, float value)
	{
		if (!dictionary.ContainsKey(key))
		{
			dictionary.Add(key, 0);
		}
		dictionary[key] += value;
	}
	public static void SafeAdd(this Dictionary<int, int> dictionary, int key, int value)
	{
		if (!dictionary.ContainsKey(key))
		{
			dictionary.Add(key, 0);
		}
		dictionary[key] += value;
	}

	/// <summary>
	/// Merges by summing, so keys present in both dictionaries add their values instead of
	/// throwing.
	/// </summary>
	public static void Add(this Dictionary<int, float> dictionary, Dictionary<int, float> toAdd)
	{
		foreach (KeyValuePair<int, float> taken in toAdd)
			SafeAdd(dictionary, taken.Key, taken.Value);
	}

	public static void Add(this Dictionary<int, float> dictionary, KeyValuePair<int, float> toAdd)
		=> SafeAdd(dictionary, toAdd.Key, toAdd.Value);

	public static Dictionary<int, float> TransformContentsToIngredientsQuantitiesCollection(this Container container)
	{
		var result = new Dictionary<int, float>();
		foreach (var part in container.Parts)
			result.Add(part.CondenseTastes());

		// Fluid flavours and virtual part flavours are mutually exclusive: virtual parts count
		// only when no fluid is present.
		if (container.IsAnyFluid)
		{
			var fluid = container.GetFluid();
			result.Add(fluid.CondenseTakenFlavoursQuantity());
		}
		else
		{
			foreach (var virtualPart in container.virtualProductPartStats)
				result.Add(virtualPart.CondenseFlavourQuantity());
		}
		return result;
	}

	/// <summary>
	/// Uses non-short-circuit | so the movable clear still runs when the unmovable clear already
	/// removed something.
	/// </summary>
	public static bool ClearAllContains(Container container, SpawnPoint movablesMoveTo = null)
	   => ClearUnmovableContains(container)
		| ClearMovableContains(container, movablesMoveTo);

	public static bool ClearUnmovableContains(Container container)
	{
		bool removedSomething = false;

		RemoveFluids(container, ref removedSomething);
		RemoveSpices(container, ref removedSomething);
		RemoveCake(container, ref removedSomething);
		RemoveCustomVirtualProducts(container, ref removedSomething);

		return removedSomething;
	}

	public static bool ClearMovableContains(this Container container, SpawnPoint moveTo = null)
	{
		bool removedSomething = false;

		RemoveProductParts(container, ref removedSomething, moveTo);
		RemoveMovables(container, ref removedSomething, moveTo);

		return removedSomething;
	}

	private static SpawnPoint SetStartMoveSpawnPoint(ProductPart movableToDrop)
	{
		var movedToSpawn = SpawnPoint.CreateTemporarySpawnPointDestroyedOnRegisterMovable(movableToDrop.transform.position);
		// A temporary spawn point at the part's current position, limited to the Movables
		// destination, serves as the first hop of the move.
		movedToSpawn.movableDestinations = new List<MovableDestination> { MovableDestination.Movables };
		return movedToSpawn;
	}

	private static void RemoveProductParts(Container container, ref bool removedSomething, SpawnPoint moveTo = null)
	{
		foreach (var productPart in container.GetPartsThatCanBeMoved())
		{
			TransportBonesIntoProduct(productPart);
			if (moveTo != null)
			{
				var from = SetStartMoveSpawnPoint(productPart);
				// The part first moves to its own position, then on success or failure goes on to
				// moveTo, clearing IsMoving before the second move.
				LanleTix.Singleton<ActionsManager>.Me.Move(productPart, from,
					moveSuccessful: () => { productPart.IsMoving = false; LanleTix.Singleton<ActionsManager>.Me.Move(productPart, moveTo); },
					moveUnsuccessful: () => { productPart.IsMoving = false; LanleTix.Singleton<ActionsManager>.Me.Move(productPart, moveTo); });

				container.parts.Remove(productPart);
			}
			else
			{
				// With no destination, the part is detached from the container and its spawn point
				// and then destroyed.
				container.MovableDetached(productPart);
				productPart.OwnerSpawnPoint?.UnregisterMovable(productPart);
				Object.Destroy(productPart.gameObject);
			}

			removedSomething = true;
		}
	}

	private static void TransportBonesIntoProduct(ProductPart productPart)
	{
		// Bone rigidbodies are made kinematic and parented under the move rigidbody so they travel
		// with the part instead of simulating separately.
		var jointCorrections = productPart.JointCorrection;

		if (jointCorrections != null && jointCorrections.Bones.Any())
		{
			var updateTransform = productPart.GetComponent<UpdateTransform>();
			if (updateTransform != null)
			{
				updateTransform.enabled = false;
			}

			jointCorrections.SetKinematic(true);
			var moveRigidbody = productPart.PhysicsController.MoveRigidbody;
			var bones = jointCorrections.BonesRigidbodies.Where(x => x != null);
			foreach (Rigidbody rigidbody in bones)
			{
				if (rigidbody != moveRigidbody)
				{
					rigidbody.transform.SetParent(moveRigidbody.transform);
				}
			}
		}
	}

	private static void RemoveMovables(Container container, ref bool removedSomething, SpawnPoint moveTo = null)
	{
		// Iterates backward so removing an item doesn't shift the indices still to be visited.
		for (int i = container.movables.Count - 1; i >= 0; i--)
		{
			IMovable item = container.movables[i];
			// Items without a PhysicsController, or tied to their spawning container, are left in
			// place.
			if (item.PhysicsController != null && !item.PhysicsController.ShouldBeTiedToSpawningContainer)
			{
				if (moveTo != null)
				{
					LanleTix.Singleton<ActionsManager>.Me.Move(item, moveTo);
					container.movables.Remove(item);
				}
				else
				{
					container.MovableDetached(item);
					item.OwnerSpawnPoint?.UnregisterMovable(item);
					Object.Destroy(item.gameObject);
				}
				removedSomething = true;
			}
		}
	}

	private static void RemoveFluids(Container container, ref bool removedSomething)
	{
		bool wasFluid = container.IsAnyFluid;
		container.ClearContaierFromFluid();

		// Reports a removal only when fluid was present before and is gone after the clear.
		if (wasFluid != container.IsAnyFluid)
			removedSomething = true;
	}

	private static void RemoveCake(Container container, ref bool removedSomething)
	{
		if (container is Baking.ContainerBakingForm formContainer)
		{
			if (formContainer.DoughSlot.CurrentCake != null)
			{
				Object.Destroy(formContainer.DoughSlot.PickCurrentCake().gameObject);
				removedSomething = true;
			}
		}
	}

	private static void RemoveCustomVirtualProducts(Container container, ref bool removedSomething)
	{
		if (container.RemoveCustomVirtualProducts())
			removedSomething = true;
	}

	private static void RemoveSpices(Container container, ref bool removedSomething)
	{
		int mixtureId = Constants.Me.fluidInfos.MixtureID;

		var virtualProductParts = container.virtualProductPartStats;
		// Removes every virtual part except the mixture entry, iterating backward for the same
		// index reason as RemoveMovables.
		for (int i = virtualProductParts.Count - 1; i >= 0; i--)
		{
			if (virtualProductParts[i].productID != mixtureId)
			{
				virtualProductParts.Remove(virtualProductParts[i]);
				removedSomething = true;
			}
		}
	}

	/// <summary>
	/// Called to get basic starting empty level of water (not exact level, just where water is interesting)
	/// For now it works on outside scripts scope of knowledge
	/// </summary>
	/// <returns>world position Y where top (containers surface) should be zero</returns>
	public static float GetContainerSurfacesWorldPositionY(Container container)
	{
		// Starts at 0, so when water and loose objects both sit below Y 0 the result is still 0.
		var beginSurface = 0f;

		if (TryGetContainerWaterSurfaceWorldPositionY(container, out var waterSurfaceWorldY))
		{
			beginSurface = Mathf.Max(beginSurface, waterSurfaceWorldY);
		}

		if (TryGetContainerLooseObjectsMaximumWorldPositionY(container, out var looseObjectsMaxWorldY))
		{
			beginSurface = Mathf.Max(beginSurface, looseObjectsMaxWorldY);
		}

		return beginSurface;
	}

	private static bool TryGetContainerWaterSurfaceWorldPositionY(Container container, out float result)
	{
		result = 0;
		if (container.WaterSurface != null)
		{
			result = container.WaterSurface.transform.position.y;
			return true;
		}
		return false;
	}

	private static bool TryGetContainerLooseObjectsMaximumWorldPositionY(Container container, out float result)
	{
		// The maximum also starts at 0, so loose objects entirely below Y 0 still return true with
		// 0.
		result = 0;
		var looseObjectsHolder = container.GetComponentInChildren<LooseObjectsHolder>();
		if (looseObjectsHolder == null || looseObjectsHolder.LooseProductsRead.Count < 1)
		{
			return false;
		}

		foreach (var looseProduct in looseObjectsHolder.LooseProductsRead)
		{
			var transformedBounds = LanleTix.Utils.GetTransformedBounds(looseProduct.TargetProductPart.LocalSpaceBounds, looseProduct.TargetProductPart.transform.localToWorldMatrix);
			if (transformedBounds.max.y > result)
			{
				result = transformedBounds.max.y;
			}
		}

		return true;
	}

	public static void AddLiquidToContainer(Container container, int liquidId, float quantity)
	{
		var productConfiguration = Game.Configurations.Common.Products;
		var liquidProduct = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(liquidId);
		var mixtureProduct = productConfiguration.GetProductByID(Constants.Me.fluidInfos.MixtureID);

		// If either product lookup returns null, nothing is added and no error is reported.
		if (liquidProduct != null && mixtureProduct != null)
		{
			var liquidStats = liquidProduct.stats.CloneToPartStats(liquidProduct.id, ProductType.Liquid, quantity);
			// The single liquid is wrapped into the mixture product, so the container always
			// receives fluid in mixture form.
			var mixtureStats = ProductPartStats.PrepareFluid(new List<ProductPartStats> { liquidStats }, mixtureProduct.stats, out var _);
			container.AddFluidToContainer(mixtureStats, quantity, mixtureStats.temperature);
		}
	}

	/// <returns>True if success, false if not enough water in container</returns>
	public static bool TryRemoveFluidFromContainer(Container container, float quantity)
	{
		var fluid = container.GetFluid();
		if (fluid == null)
			return false;
		if (fluid.quantity < quantity)
			return false;

		// Example: removing 25 from 100 gives a share of 0.25, used to clone the removed part of
		// the fluid.
		var percent = quantity / fluid.quantity;
		var removedStats = fluid.Clone(percent);

		// Keys are copied first because writing through the indexer while enumerating the
		// dictionary invalidates the enumerator.
		foreach (var takenFlavor in new List<int>(fluid.takenFlavours.Keys))
			fluid.takenFlavours[takenFlavor] -= removedStats.takenFlavours[takenFlavor];

		fluid.quantity -= quantity;
		// A remainder below 1 is treated as empty and the fluid is cleared entirely.
		if (fluid.quantity < 1)
		{
			container.ClearContaierFromFluid();
		}

		// The water height is lowered by the full requested quantity even when the fluid was
		// cleared.
		container.water.ChangeHeight(-quantity, true);

		return true;
	}
}
