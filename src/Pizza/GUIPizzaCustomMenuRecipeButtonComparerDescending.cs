using System;
using System.Collections.Generic;

using UnityEngine;

namespace Pizza
{
	/// <summary>
	/// Sorts active buttons before inactive ones and promoted before unpromoted, then by localized
	/// name from Z to A. If both buttons are inactive, they are ordered by the remaining rules.
	/// </summary>
	public class GUIPizzaCustomMenuRecipeButtonComparerDescending : IComparer<GUIPizzaCustomMenuRecipeButton>
	{
		public int Compare(GUIPizzaCustomMenuRecipeButton x, GUIPizzaCustomMenuRecipeButton y)
		{
			if (ReferenceEquals(x, y)) return 0;
			if (ReferenceEquals(y, null)) return 1;
			if (ReferenceEquals(x, null)) return -1;

			if (!x.gameObject.activeSelf && y.gameObject.activeSelf) return 1;
			if (x.gameObject.activeSelf && !y.gameObject.activeSelf) return -1;

			if (x.IsPromoted && !y.IsPromoted) return -1;
			if (!x.IsPromoted && y.IsPromoted) return 1;

			string stringX = Localization.Get(x.OrderTemplate.LocalizationId);
			// The arguments are swapped so that the name order is reversed and case is ignored
			// under the current culture.
			return String.Compare(Localization.Get(y.OrderTemplate.LocalizationId), stringX, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
