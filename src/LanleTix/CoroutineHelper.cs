/*
 * Measures elapsed wall-clock time from one static start point that all callers share; call
 * StartTimer first.
 */
using System;
using UnityEngine;

namespace LanleTix
{
	class CoroutineHelper
	{
		private static DateTime start;

		public static void StartTimer()
		{
			start = DateTime.Now;
		}

		public static bool CheckIfPassed(int miliseconds)
		{
			return (DateTime.Now - start).TotalMilliseconds >= miliseconds;
		}
	}
}
