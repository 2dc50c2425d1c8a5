/*
 * Sets up a knife cut. When the source has a KnifeBetter and the destination is a ProductPart or
 * SliceContainer, it collects the ProductParts that GetMovablesInRange returns within the hover
 * range into the knife's cuttedParts list. It makes the rigidbody of each owning SliceContainer
 * kinematic. The list is rebuilt on every call and is later read by the exit and hold cutting
 * strategies.
 */
using System.Collections.Generic;

public class EnterCuttingStrategy : BaseContextStrategy
{
	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		var clickable = DestData.GetComponent<IClickable>();
		var knife = SrcData.GetComponent<KnifeBetter>();

		// Without either component nothing is collected, and the strategy completes at once
		// without calling Initialize.
		if (clickable == null || knife == null)
		{
			Strategy.Complete();
			return this;
		}

		knife.cuttedParts = new List<ProductPart>();

		var partInner = clickable as ProductPart;
		var sliceCotainer = clickable as SliceContainer;

		var isClickableExists = partInner != null || sliceCotainer != null;
		if (isClickableExists)
		{
			IMovable movable;
			if (partInner != null)
				movable = partInner;
			else
				movable = sliceCotainer;

			var movegablesRange = (partInner != null ? partInner : sliceCotainer as Clickable).GetMovablesInRange(
				movable,
				Game.KitchenServices.KitchenInput.maxHoverRange,
				true,
				false,
				new System.Type[] { typeof(SliceContainer) }
			);

			// The clicked part is added when the range search did not return it, so it is cut too.
			if (partInner != null && !movegablesRange.Contains(partInner))
			{
				movegablesRange.Add(partInner);
			}

			foreach (var range in movegablesRange)
			{
				if (range is ProductPart)
				{
					var part = range as ProductPart;

					knife.cuttedParts.Add(part);

					if (range.Owner != null && range.Owner is SliceContainer)
					{
						(range.Owner as SliceContainer).PhysicsController.MoveRigidbody.isKinematic = true;
					}
				}
			}
		}

		Initialize(true);
		return this;
	}
}
