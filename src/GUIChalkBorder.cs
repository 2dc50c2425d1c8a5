/*
 * Resizes each border rect whenever this rect's size changes, to half of (width − 75, height −
 * 54); for example, 275×154 gives 100×50. Previous sizes start at float.MinValue, which forces a
 * resize on the first frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIChalkBorder : MonoBehaviour
{
	private void Update()
	{
		Rect rect = (base.transform as RectTransform).rect;
		if (rect.width != this.previousWidth || rect.height != this.previousHeight)
		{
			Vector2 sizeDelta = default(Vector2);
			sizeDelta.x = (rect.width - 75f) * 0.5f;
			sizeDelta.y = (rect.height - 54f) * 0.5f;
			foreach (RectTransform rectTransform in this.borderRects)
			{
				rectTransform.sizeDelta = sizeDelta;
			}
			this.previousWidth = rect.width;
			this.previousHeight = rect.height;
		}
	}

	public List<RectTransform> borderRects;

	private float previousWidth = float.MinValue;

	private float previousHeight = float.MinValue;
}
