/*
 * How auto-complete searches: by sorting an array or with LINQ.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	public enum AutoCompleteSearchType {
		ArraySort,
		Linq
	}
}
