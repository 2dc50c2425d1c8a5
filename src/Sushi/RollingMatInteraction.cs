/*
 * Base class for rolling mat interactions that can hide the virtual cursor while they run and show
 * it again on completion.
 */
using UnityEngine;

namespace Sushi
{
	public abstract class RollingMatInteraction : StandInteraction
	{
		#region Methods

		protected override void StartExecution(Clickable hoveredClickable)
		{
			// The cursor is only hidden or shown while the mat's running logic is active.
			if (HideCursor && rollingMat.RunningLogic.IsActive)
			{
				rollingMat.RunningLogic.HideVirtualCursor();
			}
		}

		protected override void OnCompleted()
		{
			base.OnCompleted();

			if (HideCursor && rollingMat.RunningLogic.IsActive)
			{
				rollingMat.RunningLogic.ShowVirtualCursor();
			}
		}

		#endregion

		#region Properties

		protected abstract bool HideCursor { get; }

		#endregion

		#region Fields

		[SerializeField] protected RollingMat rollingMat;

		#endregion
	}
}
