using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class GUIScreenshotMask : MonoBehaviour
{
	private RawImage image;

	private Texture2D texture;

	public Texture2D Snapshot => texture;

	private void AcquireImage()
	{
		if (!image)
		{
			image = GetComponent<RawImage>();
		}
	}

	private void Start()
	{
		AcquireImage();
	}

	public void CreateSnapshot(bool show)
	{
		AcquireImage();
		// The texture is only made anew when the screen size changes; each call captures the
		// screen into it.
		if (texture == null || texture.width != Screen.width || texture.height != Screen.height)
		{
			texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, mipChain: true);
		}
		// ReadPixels reads the active render target, so this has to run once rendering has
		// finished.
		texture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
		texture.Apply();
		image.texture = texture;
		if (show)
		{
			SetShown(shown: true);
		}
	}

	public void SetShown(bool shown)
	{
		image.gameObject.SetActive(shown);
	}
}
