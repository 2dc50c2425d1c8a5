/*
 * Fades the Image's alpha back and forth between minimumAlpha and maximumAlpha, at a pace scaled
 * by flashingSpeed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class RegularlyFlashingImage : MonoBehaviour
{
	public float minimumAlpha;
	public float maximumAlpha = 1;
	
	public float flashingSpeed = 1;
	private float timePassed;

	private Image	img;

	void Start()
	{
		img = GetComponent<Image>();

	}

	void Update()
	{
		timePassed += Time.deltaTime;
		Color c = img.color;
		// Example: min 0.2, max 1 and speed 1 raise alpha from 0.2 to 1 over 0.8 seconds, then
		// lower it again.
		c.a = minimumAlpha + Mathf.PingPong(timePassed * flashingSpeed, (maximumAlpha - minimumAlpha));
		img.color = c;
	}
}
