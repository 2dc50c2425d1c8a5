/// <summary>
/// While cutting, holding the advanced-controls button makes every part in the knife's cuttedParts
/// kinematic, and releasing it makes them non-kinematic. The strategy is initialized only when the
/// SteadyHand perk is unlocked. wasHoldingShift makes each press and release act once instead of
/// every frame.
/// </summary>
public class HoldWhileCuttingStrategy : BaseContextStrategy
{
	private KnifeBetter _knife;

	private bool wasHoldingShift;

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		_knife = SrcData.GetComponent<KnifeBetter>();

		if (SkillSystem.TryGetPerkStatic(out SteadyHand slowRotations) && slowRotations.IsUnlock)
		{
			IsInitialized = true;
		}
		else
		{
			IsInitialized = false;
		}

		// The callback runs whether or not the perk is unlocked.
		callback?.Invoke();

		return this;
	}

	protected override void Update()
	{
		if (!CanExecuteContext())
		{
			return;
		}

		if (_knife != null)
		{
			if (Game.Input.AdvancedControls.GetButton(true, "perk_SteadyHands") && !wasHoldingShift)
			{
				_knife.cuttedParts.ForEach((knifePart) =>
				{
					knifePart.SetRigidbodiesKinematic(true);
				});

				wasHoldingShift = true;
			}
			else if (!Game.Input.AdvancedControls.GetButton(false) && wasHoldingShift)
			{
				_knife.cuttedParts.ForEach((knifePart) =>
				{
					knifePart.SetRigidbodiesKinematic(false);
				});

				wasHoldingShift = false;
			}
		}
	}
}
