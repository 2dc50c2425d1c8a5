/*
 * Allows a context action unless the destination is a full PizzaSauceMachine and the source is a
 * product part, a product, or a container that can hold movables.
 */
namespace Pizza
{
	public class PizzaSauceMachineStrategyContextCheck
	{
		public static bool CheckStrategyContextObjects(ContextObjectData srcObjectData, ContextObjectData dstObjectData) {
			PizzaSauceMachine sauceMachine = dstObjectData?.GetComponent<PizzaSauceMachine>();
			if(sauceMachine == null) return true;

			ProductPart srcPart = srcObjectData?.GetComponent<ProductPart>();
			Container srcContainer = srcObjectData?.GetComponent<Container>();
			Product srcProduct = srcObjectData?.GetComponent<Product>();

			if (sauceMachine != null) {
				// A container that cannot hold movables passes even when the machine is full.
				if(srcContainer != null && !srcContainer.CanContainMovables) return true;
				if (sauceMachine.IsFull && (srcPart != null || srcContainer != null || srcProduct!=null)) {
					return false;
				}
			}
			return true;
		}
	}
}
