/*
 * Turns the interact outline on for the clickable hovered on the rolling mat and off for the one
 * before it.
 */
using UnityEngine;

namespace Sushi
{
	public class RollingMatHovers : MonoBehaviour
	{
		#region Methods

		private void Awake()
		{
			runningLogic.HoveredClickableChanged += RunningLogicOnHoveredClickableChanged;
		}

		private void OnDestroy()
		{
			runningLogic.HoveredClickableChanged -= RunningLogicOnHoveredClickableChanged;
		}

		private void RunningLogicOnHoveredClickableChanged(Clickable from, Clickable to)
		{
			// Compares against its own remembered clickable rather than the event's from argument.
			// If the hovered clickable is unchanged, nothing toggles.
			if (to != previousHoveredClickable && previousHoveredClickable != null)
			{
			    previousHoveredClickable.InteractOutline(false);
			}
			
			if (to != null && to != previousHoveredClickable)
			{
			    to.InteractOutline(true);
			}
			previousHoveredClickable = to;
		}

		#endregion

		#region Fields

		[SerializeField] private            RollingMatRunningLogic runningLogic;
		private                             Clickable              previousHoveredClickable;

		#endregion
	}
}
