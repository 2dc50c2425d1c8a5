/*
 * Fills three text labels with cut statistics. The first Refresh overload counts successes and
 * failures among the cuts done so far and then calls the second overload, which on its own writes
 * only the "done/total" counter.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI
{
	[System.Serializable]
	public class CuttingSummary
	{
		[SerializeField, UsedImplicitly] private TMP_Text cutCountLabel;
		[SerializeField, UsedImplicitly] private TMP_Text failedCutsLabel;
		[SerializeField, UsedImplicitly] private TMP_Text successfulCutsLabel;

		public void Refresh(IReadOnlyList<bool> successValues, int executedCutCount, int totalCutCount)
		{
			int successfulCutCount = 0;
			int failedCutCount = 0;
			// Only the first executedCutCount entries are read, so slots for cuts not yet made are
			// ignored, and the list must hold at least that many entries. For example, values
			// [true, false, true, true] with 3 executed cuts give 2 successful and 1 failed.
			for (int i = 0; i < executedCutCount; i++)
			{
				if (successValues[i])
				{
					successfulCutCount++;
				}
				else
				{
					failedCutCount++;
				}
			}

			successfulCutsLabel.text = successfulCutCount.ToString();
			failedCutsLabel.text = failedCutCount.ToString();
			Refresh(executedCutCount, totalCutCount);
		}

		public void Refresh(int executedCutCount, int totalCutCount)
		{
			cutCountLabel.text = string.Format("{0}/{1}", executedCutCount, totalCutCount);
		}
	}
}
