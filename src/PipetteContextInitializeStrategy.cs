/*
 * When a pipette is used on a target, records the target's relevant components, shows hover
 * information for the target together with the pipette, and completes the strategy in the same
 * call.
 */
using CS.GUI;
using LanleTix;
using UnityEngine;

public class PipetteContextInitializeStrategy : BaseContextStrategy
{
	private Pipette heldPipette;
	private Container targetContainer;
	private InfiniteProduct infiniteProduct;
	private Skewer skewer;

	private ProductPart targetProductPart;

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
		base.ExecuteContext(srcData, destData, strategy, callback);

		this.Initialize(false);

		CollectReferences();
		ShowHover();

		// The strategy completes right after the hover is shown.
		strategy.Complete();

		return this;
	}

	private void CollectReferences()
    {
		// The fields are reset first, so no reference from an earlier run survives when a
		// component is missing.
		this.targetProductPart	= null;
		this.heldPipette		= null;
		this.skewer				= null;
		this.targetContainer	= null;
		this.infiniteProduct	= null;

		this.skewer				  = this.DestData.GetComponent<Skewer>();
		this.heldPipette		  = this.SrcData.GetComponent<Pipette>();
		this.targetContainer	  = this.DestData.GetComponent<Container>();
		this.targetProductPart	  = this.DestData.GetComponent<ProductPart>();
		this.infiniteProduct	  = this.DestData.GetComponent<InfiniteProduct>();
    }

	private void ShowHover()
	{
		// A skewer target gets no hover.
		if (this.skewer != null)
		{
			return;
		}

		if (this.SrcData != null && this.SrcData.Type == ContextObjectsTypes.Pipette && this.DestData != null)
		{
			// Only the first match is shown, checked in the order container, product part,
			// infinite product.
			if (this.targetContainer != null)
			{
				GUIKitchen.Me.hoverWindow.Show(this.targetContainer);
			}
			else if(this.targetProductPart != null)
            {
				GUIKitchen.Me.hoverWindow.Show(this.targetProductPart);
			}
			else if (this.infiniteProduct != null)
			{
				GUIKitchen.Me.hoverWindow.Show(this.infiniteProduct);
			}

			// The pipette info attaches to whichever hover is current, which is one shown before
			// this call if no target component matched.
			GUIKitchen.Me.hoverWindow.ShowAdditive(this.heldPipette, GUIKitchen.Me.hoverWindow.CurrentHover.transform);
		}
	}
}
