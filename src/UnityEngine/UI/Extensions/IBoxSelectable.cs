/*
 * A box-selectable element with selected and pre-selected flags and its transform.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions{
	public interface IBoxSelectable {
		bool selected { get; set; }
		bool preSelected { get; set; }
		Transform transform { get; }
	}
}
