/*
 * Photo mode GUI that shows, hides and resets settings, sets a tutorial control scheme, and
 * handles a taken or cancelled screenshot.
 */
namespace CS.GUI
{
	using UnityEngine;

	public interface IGUIPhotoMode
	{
		void ResetPhotoSettings();
		void Show();
		void Hide();
		void SetTutorialControlsScheme(PhotoModeControlsScheme scheme);
		void OnScreenshotTaken(Texture2D tex);
		void CancelScreenshotAction();
	}
}
