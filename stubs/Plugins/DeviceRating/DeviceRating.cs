// Stand-in for the Device Rating plugin (eageramoeba): rates this machine 0-100 from its processor count and memory; no benchmark is run.
using UnityEngine;

namespace eageramoeba.DeviceRating
{
	public static class DeviceRating
	{
		/// <summary>
		/// Half the score comes from the processor count (8 or more gives the full 50), half from the
		/// system memory (16 GB or more gives the full 50).
		/// </summary>
		public static float TotalScore
		{
			get
			{
				float cpu = Mathf.Clamp01(SystemInfo.processorCount / 8f) * 50f;
				float memory = Mathf.Clamp01(SystemInfo.systemMemorySize / 16384f) * 50f;
				return cpu + memory;
			}
		}
	}
}
