/*
 * Frame length in subframes; zero or below uses the default frame time.
 */
using UnityEngine;

public class CustomCursorFrame : MonoBehaviour {
	public int frameCount = -1;
}
