using System.Collections.Generic;
using UnityEngine;

// Token: 0x0200004B RID: 75
public class GUIChalkBorder : MonoBehaviour
{
	// Token: 0x0600012E RID: 302 RVA: 0x0000CCC4 File Offset: 0x0000AEC4
	private void Update()
	{
		Rect rect = (base.transform as RectTransform).rect;
		// Starting from float.MinValue forces the sizing on the first Update.
		if (rect.width != this.previousWidth || rect.height != this.previousHeight)
		{
			Vector2 sizeDelta = default(Vector2);
			// Each border gets half the size left after the fixed 75 by 54 inset; a 275 by 154
			// rect gives 100 by 50.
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

	// Token: 0x04000246 RID: 582
	public List<RectTransform> borderRects;

	// Token: 0x04000247 RID: 583
	private float previousWidth = float.MinValue;

	// Token: 0x04000248 RID: 584
	private float previousHeight = float.MinValue;
}
