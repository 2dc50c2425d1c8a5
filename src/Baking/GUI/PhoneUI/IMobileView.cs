/*
 * Phone view linked to neighbours on the left, the right and back, with a static and a movable
 * content rect. It shows and hides in a given direction or forcibly, and Back reports a bool.
 */
namespace Baking.GUI.PhoneUI
{
	using UnityEngine;

	public interface IMobileView
	{
		IMobileApp ParentApp { get; }
		IMobileView ViewToLeft { get; }
		IMobileView ViewToRight { get; }
		IMobileView ViewOnBack { get; }
		RectTransform StaticContent { get; }
		RectTransform MovableContent { get; }

		void Show(bool fromRight);
		void Hide(bool toRight);
		bool Back();
		void ForceShow();
		void ForceHide();
		void Refresh();
	}
}
