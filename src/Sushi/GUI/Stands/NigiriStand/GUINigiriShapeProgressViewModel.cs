/*
 * Tracks the shaping progress and transform of the selected nigiri and raises IsDirty only when
 * either one changes, so the bar redraws only then. Value throws while HasValue is false.
 */
using UnityEngine;

namespace Sushi.GUI.Stands.NigiriStand
{
	public class GUINigiriShapeProgressViewModel
	{
		private float? shapingProgress;

		public bool IsDirty { get; set; }
		public bool HasValue => shapingProgress != null;
		public float Value => shapingProgress.Value;
		public Transform Transform { get; private set; }

		public void Update(Nigiri nigiri)
		{
			if (nigiri == null)
			{
				// Clearing marks the model dirty only if a value was present, so repeated null
				// updates stay clean.
				IsDirty = shapingProgress.HasValue;
				shapingProgress = null;
				Transform = null;
				return;
			}

			// Mathf.Approximately absorbs float noise, so near-identical progress values do not
			// trigger a redraw.
			IsDirty = !shapingProgress.HasValue
				|| Transform != nigiri.transform
				|| !Mathf.Approximately(nigiri.ShapeProgress, shapingProgress.Value);

			shapingProgress = nigiri.ShapeProgress;
			Transform = nigiri.transform;
		}
	}
}
