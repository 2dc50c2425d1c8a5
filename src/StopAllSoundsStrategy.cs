/*
 * Stops every MasterAudio sound on the source and destination transforms, then finishes
 * immediately.
 */
using System;
using DarkTonic.MasterAudio;

public class StopAllSoundsStrategy : BaseContextStrategy
{
	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
		ContextStrategies strategy, Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		// Each side is checked for null on its own, so a missing source does not prevent stopping
		// the destination's sounds.
		if (srcData != null)
		{
			MasterAudio.StopAllSoundsOfTransform(srcData.transform);
		}

		if (destData != null)
		{
			MasterAudio.StopAllSoundsOfTransform(destData.transform);
		}

		Initialize(true);

		return this;
	}
}
