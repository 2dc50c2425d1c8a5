using UnityEngine;

// Token: 0x0200004A RID: 74
public class GUIBlingAnimation : MonoBehaviour
{
	// Token: 0x0600012C RID: 300 RVA: 0x0000CC1C File Offset: 0x0000AE1C
	private void Update()
	{
		// The position stays at endPosition during the pause, since Lerp clamps factors above 1.
		this.timePassed += Time.deltaTime;
		((RectTransform)base.transform).anchoredPosition = Vector2.Lerp(this.startPosition, this.endPosition, this.timePassed / this.movementTime);
		// A cycle lasts movementTime plus pauseTime, 2.5 s by default, then restarts from
		// startPosition.
		if (this.timePassed <= this.movementTime + this.pauseTime)
		{
			return;
		}
		this.timePassed = 0f;
	}

	// Token: 0x04000241 RID: 577
	public Vector2 startPosition;

	// Token: 0x04000242 RID: 578
	public Vector2 endPosition;

	// Token: 0x04000243 RID: 579
	public float movementTime = 0.5f;

	// Token: 0x04000244 RID: 580
	public float pauseTime = 2f;

	// Token: 0x04000245 RID: 581
	private float timePassed;
}
