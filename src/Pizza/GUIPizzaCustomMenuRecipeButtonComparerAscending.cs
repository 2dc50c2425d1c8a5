using System;
using System.Collections.Generic;

using UnityEngine;

namespace Pizza
{
	/// <summary>
	/// Sorts active buttons before inactive ones and promoted before unpromoted, then by localized
	/// name from A to Z, ignoring case. If both are inactive, they are ordered among themselves by
	/// the same rules.
	/// </summary>
	public class GUIPizzaCustomMenuRecipeButtonComparerAscending : IComparer<GUIPizzaCustomMenuRecipeButton>
	{
		public int Compare(GUIPizzaCustomMenuRecipeButton x, GUIPizzaCustomMenuRecipeButton y)
		{
			if (ReferenceEquals(x, y)) return 0;
			if (ReferenceEquals(y, null)) return 1;
			if (ReferenceEquals(x, null)) return -1;

			if (x.gameObject.activeSelf == false && y.gameObject.activeSelf) return 1;
			if (y.gameObject.activeSelf == false && x.gameObject.activeSelf) return -1;

			if (x.IsPromoted && !y.IsPromoted) return -1;
			if (!x.IsPromoted && y.IsPromoted) return 1;

			string stringX = Localization.Get(x.OrderTemplate.LocalizationId);
			string stringY = Localization.Get(y.OrderTemplate.LocalizationId);
			
			return String.Compare(stringX, stringY, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
