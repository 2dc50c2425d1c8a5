// Stand-in for the Unity engine: the profiler records nothing.
using System;

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		public static bool enabled { get; set; }

		public static void BeginSample(string name)
		{
		}

		public static void BeginSample(string name, Object targetObject)
		{
		}

		public static void EndSample()
		{
		}

		public static long GetTotalAllocatedMemoryLong()
		{
			return GC.GetTotalMemory(false);
		}

		public static long GetMonoUsedSizeLong()
		{
			return GC.GetTotalMemory(false);
		}
	}
}
