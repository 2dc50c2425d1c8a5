/*
 * Container test that judges the accepted product parts, or all parts when acceptedProducts is
 * empty, by their spices. A part is correct when each listed spice reaches its minimum amount.
 * With howManyProductsCondition Any, one correct part is enough; with any other value, every part
 * must be correct. A container with no matching parts fails.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCProductPartsWithSpicesInContainer : CSTFCProductPartsInContainerBase
    {
		public RangeCondition howManyProductsCondition;

		public int[] spiceIds;
		public float[] spiceMinAmounts;

		public override bool Check(Container c)
		{
			var parts = acceptedProducts.Length > 0 ? c.Parts.Where(x => acceptedProducts.Contains(x.ID)).ToList() : c.Parts;

			if (parts.Count == 0)
			{
				return false;
			}
			else
			{
				foreach (var part in parts)
				{
					var correct = true;
					var spices = part.virtualProductPartStats.Select(x => new System.Collections.Generic.KeyValuePair<int, float>(x.productID, x.quantity)).ToArray();

					// A part with no stats is never correct, even when no spices are required.
					if (spices.Length == 0)
					{
						correct = false;
					}
					else
					{
						// Pairs stop at the shorter of the two arrays, so any extra ids or amounts
						// beyond it are ignored.
						for (int i = 0; i < spiceIds.Length && i < spiceMinAmounts.Length; i++)
						{
							if (!spices.Any(x => x.Key == spiceIds[i] && x.Value >= spiceMinAmounts[i]))
							{
								correct = false;
								break;
							}
						}
					}
					// Any returns on the first correct part; any other condition returns
					// false on the first wrong part.
					if (howManyProductsCondition == RangeCondition.Any)
					{
						if (correct)
						{
							return true;
						}
					}
					else
					{
						if (!correct)
						{
							return false;
						}
					}
				}

				if (howManyProductsCondition == RangeCondition.Any)
				{
					return false;
				}
				return true;
			}
		}
    }
}
