/*
 * Supplies the auto-hover prefab's GameObject as the base monitor's target prefab.
 */
using CS.GUI;
using UnityEngine;

namespace Baking.GUI.Hovers
{
	public class PouringWindowController : GUIPouringMonitor
	{
		[SerializeField]
		private PouringAutoHover autoHoverPrefab;

		protected override GameObject TargetPrefab => autoHoverPrefab.gameObject;
	}
}
