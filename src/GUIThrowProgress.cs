/*
 * Range progress bar that flashes an overlay image once Progress passes 0.99, ping-ponging its
 * alpha between 0 and 0.7. Enabling the object resets the overlay to invisible and the flash timer
 * to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIThrowProgress : GUIRangeProgressBar
{
	[SerializeField]
	private Image flashingBar;

	private float flashTime;

	private void Update()
	{
		if (base.Progress > 0.99f)
		{
			flashTime += Time.deltaTime;
			UpdateMaxSprite(flashTime);
		}
	}

	private void OnEnable()
	{
		Color color = flashingBar.color;
		color.a = 0f;
		flashingBar.color = color;
		flashTime = 0f;
	}

	private void UpdateMaxSprite(float time)
	{
		// The argument runs at twice the elapsed time over 0..0.7 and back, so one full flash up
		// and down takes 0.7 s.
		float alpha = Mathf.PingPong(time * 2f, 0.7f);
		if (flashingBar.color.a != alpha)
		{
			Color color = flashingBar.color;
			color.a = alpha;
			flashingBar.color = color;
		}
	}
}
