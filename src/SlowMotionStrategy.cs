/*
 * Enters or leaves slow motion by setting the stands' simulation tick multiplier and playing the
 * matching 3D sound at this object. It does this only when the SlowMotion perk exists and is
 * unlocked, and it finishes immediately either way.
 */
using System;
using DarkTonic.MasterAudio;

public class SlowMotionStrategy : BaseContextStrategy
{
	public float Context_IsEnterStrategy { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		Context_IsEnterStrategy = GetFloatPropertyValue(strategy, "Context_IsEnterStrategy");

		SlowMotion perk;

		// Without the perk, or while it is locked, the strategy finishes with no change to the
		// multiplier and no sound.
		if (!SkillSystem.TryGetPerkStatic(out perk) || !perk.IsUnlock)
		{
			Initialize(true);
			return this;
		}

		if (IsEnterStrategy())
		{
			Game.KitchenServices.Stands.simTickTimeMultipler = PerksConstants.Me.SlowMotionMultipler;
			MasterAudio.PlaySound3DAtTransform("SloMoIn", transform);
		}
		else
		{
			// Leaving slow motion sets the multiplier to 1, not to whatever value it had before
			// entering.
			Game.KitchenServices.Stands.simTickTimeMultipler = 1;
			MasterAudio.PlaySound3DAtTransform("SloMoOut", transform);
		}

		Initialize(true);

		return this;
	}

	/// <summary>
	/// Only a value of exactly 1 counts as entering; any other value leaves slow motion.
	/// </summary>
	public bool IsEnterStrategy()
	{
		return Context_IsEnterStrategy == 1;
	}
}
