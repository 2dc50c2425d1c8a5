/*
 * Reverses the freezing done when cutting starts, for every part in the knife's cuttedParts list.
 * It turns physics back on for parts that no skewer holds and makes the rigidbody of any owning
 * SliceContainer non-kinematic, then initializes.
 */
using LanleTix;

public class ExitCuttingStrategy : BaseContextStrategy
{
	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		KnifeBetter knife = null;

		if (!SrcData.IsNull())
		{
			knife = SrcData.GetComponent<KnifeBetter>();
		}

		if (knife != null)
		{
			knife.cuttedParts.ForEach((part) =>
			{
				if (part.OwnerSkewer == null)
				{
					part.SetRigidbodiesKinematic(false, null);
				}

				if (part.Owner != null && part.Owner is SliceContainer)
				{
					(part.Owner as SliceContainer).PhysicsController.MoveRigidbody.isKinematic = false;
				}
			});
		}

		Initialize(true);
		return this;
	}
}
