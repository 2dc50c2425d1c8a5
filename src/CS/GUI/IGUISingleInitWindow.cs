/*
 * Initializable window shown with back and hide callbacks, which it also exposes as properties.
 */
namespace CS.GUI
{
	using System;

	public interface IGUISingleInitWindow : IGUIInitializable
	{
		Action OnHide { get; }
		Action OnBack { get; }

		void Show(Action onBack, Action onHide);
		void Hide();
		void BackToPrevious();
	}
}
