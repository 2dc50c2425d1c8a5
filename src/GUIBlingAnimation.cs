/*
 * Loops a UI element from startPosition to endPosition over movementTime, holds at the end for
 * pauseTime, then jumps back. Lerp clamps past 1, so with defaults each cycle lasts 2.5 scaled
 * seconds.
 */
using UnityEngine;

public class GUIBlingAnimation : MonoBehaviour
{
	private void Update()
	{
		this.timePassed += Time.deltaTime;
		((RectTransform)base.transform).anchoredPosition = Vector2.Lerp(this.startPosition, this.endPosition, this.timePassed / this.movementTime);
		if (this.timePassed <= this.movementTime + this.pauseTime)
		{
			return;
		}
		this.timePassed = 0f;
	}

	public Vector2 startPosition;

	public Vector2 endPosition;

	public float movementTime = 0.5f;

	public float pauseTime = 2f;

	private float timePassed;
}
