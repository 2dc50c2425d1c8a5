/*
 * Screen-space segmented progress bar placed next to a nigiri, with segment breakpoints at the x
 * and y of the configured proper shape range. Show and Hide both initialize the bar lazily first.
 * isShown caches the active state, so SetActive runs only on a change. The bar is moved over its
 * target only when the target transform changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sushi.GUI.Stands.NigiriStand
{
	public class GUINigiriShapingProgressBar : MonoBehaviour
	{
		[SerializeField]
		private GUISushiSegmentedProgressBar progressBar = null;

		[SerializeField]
		private Vector2 positionOffset;

		private Transform previousTransform;
		private bool isShown;

		private void EnsureInit()
		{
			if (progressBar.IsInitialized)
			{
				return;
			}

			// isShown is seeded from the object's real active state before Show or Hide first
			// compares against it.
			isShown = gameObject.activeSelf;

			var shapeRange = Game.Configurations.Sushi.Nigiri.ProperShapeRange;
			var segmentBreakpoints = new List<float> { shapeRange.x, shapeRange.y };

			progressBar.Init(segmentBreakpoints);
		}

		public void Show(Transform targetTransform, float nigiri)
		{
			EnsureInit();

			// Position is set once per target, so if the same nigiri moves while it stays
			// selected, the bar stays where it was first placed.
			if (previousTransform != targetTransform)
			{
				previousTransform = targetTransform;

				if (targetTransform != null)
				{
					Reposition(targetTransform.position);
				}
			}

			if (!isShown)
			{
				isShown = true;
				gameObject.SetActive(true);
			}

			progressBar.SetValue(nigiri);
		}

		public void Hide()
		{
			EnsureInit();

			previousTransform = null;

			if (isShown)
			{
				isShown = false;
				gameObject.SetActive(false);
			}
		}

		private void Reposition(Vector3 worldPosition)
		{
			var camera = Camera.main;

			// The point goes from world to viewport to screen space; the implicit Vector2
			// conversion drops the depth component.
			Vector2 viewportPoint2D = camera.WorldToViewportPoint(worldPosition);
			Vector2 screenPoint2D = camera.ViewportToScreenPoint(viewportPoint2D);

			// A null camera is what RectTransformUtility expects for a Screen Space Overlay
			// canvas.
			RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform.parent, screenPoint2D, null, out Vector2 anchoredPoint2D);
			((RectTransform)transform).anchoredPosition = anchoredPoint2D + positionOffset;
		}
	}
}
