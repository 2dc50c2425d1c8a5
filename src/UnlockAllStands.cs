/*
 * Unlocks every stand through StandsStartStateManager on the first Update after Initialize, then
 * finishes; the IsFinished check keeps UnlockAll from repeating.
 */
using UnityEngine;

public class UnlockAllStands : BaseCsimEventAction
{
	public override void Initialize(CsimEventAction cEvent)
	{
		base.Initialize(cEvent);
		this.initialized = true;
	}

	public override void EndAction()
	{
		StandsStartStateManager.Me.UnlockAll();
		base.IsFinished = true;
		base.EndAction();
	}

	public override void Update(float pTime)
	{
		if (!this.initialized)
		{
			return;
		}

		if (!base.IsFinished)
		{
			this.EndAction();
		}
	}

}
