/*
 * Pulses an Image's alpha each frame from a sine of elapsed time. If no Image is assigned, the
 * Image on this object is used. With limitAlpha the alpha swings between minAlpha and maxAlpha;
 * otherwise it is the squared sine, from 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class used for animating target image color
/// </summary>
public class GUIPulsatingAnimation : MonoBehaviour
{
	public Image target;

	public float cycleTime = 1f;

	private float timePassed;

	[SerializeField]
	private bool limitAlpha;

	[SerializeField]
	private float maxAlpha = 1f;

	[SerializeField]
	private float minAlpha;

	private void Start()
	{
		if (target == null)
		{
			target = GetComponent<Image>();
		}
	}

	private void Update()
	{
		if ((bool)target)
		{
			timePassed += Time.deltaTime;
			Color color = target.color;
			if (limitAlpha)
			{
				// |sin| repeats every cycleTime seconds. With cycleTime 1, at t = 0.5 the pulse is
				// 1, so the alpha equals maxAlpha.
				float pulse = Mathf.Abs(Mathf.Sin(timePassed * Mathf.PI / cycleTime));
				color.a = minAlpha + (maxAlpha - minAlpha) * pulse;
			}
			else
			{
				color.a = Mathf.Sin(timePassed * Mathf.PI / cycleTime);
				color.a *= color.a;
			}
			target.color = color;
			// Subtracting exactly 100 cycles is a whole number of periods, so the pulse does not
			// jump while elapsed time stays small.
			if (timePassed > cycleTime * 100f)
			{
				timePassed -= cycleTime * 100f;
			}
		}
	}
}
