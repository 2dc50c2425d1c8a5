/*
 * Pours fluid from an InfiniteFluidProduct at the destination into the Container held as the
 * source. ExecuteContext reads the delay and quantity from the strategy properties and caches both
 * components. It then starts a coroutine that waits the delay, moves the fluid in a single step,
 * completes the strategy and closes the current context.
 */
using System.Collections;
using UnityEngine;

public class FillContainerByInfinityProducts : BaseContextStrategy
{
	public float Context_FillDumpTime { get; set; }
	public float Context_Quantity { get; set; }
	
	private Container holdedContainer;
	private InfiniteFluidProduct targetInfinityProducts;

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);
		Initialize(false);
		
		SetReferences(srcData, destData, strategy);
		StartTransfer(destData, strategy, callback);

		return this;
	}

	private void SetReferences(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy)
	{
		Context_FillDumpTime = GetFloatPropertyValue(strategy, "Context_FillDumpTime");
		Context_Quantity = GetFloatPropertyValue(strategy, "Context_Quantity");
		
		holdedContainer = srcData.GetComponent<Container>();
		targetInfinityProducts = destData.GetComponent<InfiniteFluidProduct>();
	}

	private void StartTransfer(ContextObjectData destData, ContextStrategies strategy, System.Action callback)
	{
		StartCoroutine(StartFilling(holdedContainer, targetInfinityProducts, strategy, () =>
		{
			CompleteStrategy(strategy, callback);
		}));
	}

	private void CompleteStrategy(ContextStrategies strategy, System.Action callback)
	{
		Strategy.Complete();
		LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext(callback);
	}
	
	private IEnumerator StartFilling(Container holdenContainer, InfiniteFluidProduct targetInfinityProduct, ContextStrategies strategy, System.Action callback)
	{
		yield return new WaitForSeconds(Context_FillDumpTime);
		yield return Fill(holdenContainer, targetInfinityProduct);
		callback?.Invoke();
	}


	private IEnumerator Fill(Container holdedContainer, InfiniteFluidProduct targetInfinityProduct)
	{
		yield return null;

		var holdedQuantity = targetInfinityProduct.stats.quantity;
		var targetQuantity = 0f;
		// Moves at most Context_Quantity and never more than the product holds. With 10 held and a
		// quantity of 3, 3 move and 7 remain; with 2 held, both move and the product drops to 0.
		if (Context_Quantity < holdedQuantity)
		{
			holdedQuantity -= Context_Quantity;
			targetQuantity = Context_Quantity;
		}
		else
		{
			targetQuantity = holdedQuantity;
			holdedQuantity = 0;
		}

		// The moved stats are cloned for the transferred amount before the product's quantity is
		// lowered, then added to the container at the clone's temperature.
		var targetStats = targetInfinityProduct.stats.CloneToPartStats(targetInfinityProduct, targetQuantity);
		targetInfinityProduct.stats.quantity = holdedQuantity;
		holdedContainer.AddFluidToContainer(targetStats, targetQuantity, targetStats.temperature);
	}
}
