using UnityEngine;

namespace Pizza
{
	/// <summary>
	/// Returning true means the pair is allowed; an unrelated destination never blocks it. Only
	/// infinite-product sources are restricted here.
	/// </summary>
	public class CutterMachineStrategyContextCheck
	{
		public static bool CheckStrategyContextObjects(ContextObjectData srcObjectData, ContextObjectData dstObjectData)
		{
			CutterMachineProductSpawnPoint component = ((Component)dstObjectData)?.GetComponent<CutterMachineProductSpawnPoint>();
			if (component == null)
			{
				return true;
			}
			InfiniteProduct component2 = ((Component)srcObjectData)?.GetComponent<InfiniteProduct>();
			// A full machine rejects infinite products outright, before the weight check runs.
			if (component.CutterMachine.IsFull && component2 != null)
			{
				return false;
			}
			if (component2 != null && !component.CutterMachine.IsProductValidForCuttingType(component2.ID))
			{
				return false;
			}
			if (!component.CutterMachine.IsFull && component2 != null && !component.CutterMachine.CanAddProduct(component2.ID, component2.stats.quantity))
			{
				return false;
			}
			return true;
		}
	}
}
