/*
 * An IRotable stepping through a list of angle entries, tracked by a settable current index.
 */
using System.Collections.Generic;

public interface IRotableCustomAngles : IRotable
{
	int CurrentRotationIndex { get; set; }

	List<RotationHeatValue> Angles { get; }
}
