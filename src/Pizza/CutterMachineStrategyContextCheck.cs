using UnityEngine;

namespace Pizza
{
	public class CutterMachineStrategyContextCheck
	{
		/// <summary>
		/// Lets a context action with an infinite product into a cutter spawn point go ahead only
		/// if the machine is not full, the product is valid for cutting and its quantity fits.
		/// Every other pairing passes.
		/// </summary>
		public static bool CheckStrategyContextObjects(ContextObjectData srcObjectData, ContextObjectData dstObjectData)
		{
			CutterMachineProductSpawnPoint productSpawnPoint = ((Component)dstObjectData)?.GetComponent<CutterMachineProductSpawnPoint>();
			if (productSpawnPoint == null)
			{
				return true;
			}
			InfiniteProduct infiniteProduct = ((Component)srcObjectData)?.GetComponent<InfiniteProduct>();
			if (productSpawnPoint.CutterMachine.IsFull && infiniteProduct != null)
			{
				return false;
			}
			if (infiniteProduct != null && !productSpawnPoint.CutterMachine.IsProductValidForCuttingType(infiniteProduct.ID))
			{
				return false;
			}
			if (!productSpawnPoint.CutterMachine.IsFull && infiniteProduct != null && !productSpawnPoint.CutterMachine.CanAddProduct(infiniteProduct.ID, infiniteProduct.stats.quantity))
			{
				return false;
			}
			return true;
		}
	}
}
