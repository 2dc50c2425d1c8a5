/*
 * Base for one handbook section: holds the two content pieces the page controller places on a
 * spread, tracks whether this is the active view, and offers no-op hooks for opening, closing,
 * initialisation and per-frame input for subclasses to override.
 */
using UnityEngine;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookViewBase : MonoBehaviour
	{
		public GUIHandbookPageContent PageLeftSideContent => pageLeftSideContent;

		public GUIHandbookPageContent PageRightSideContent => pageRightSideContent;

		public virtual bool IsUsingKeyboardInput { get; }

		public virtual bool IsUsingJoystickBackInput { get; }

		[SerializeField]
		private GUIHandbookPageContent pageLeftSideContent;
		
		[SerializeField]
		private GUIHandbookPageContent pageRightSideContent;

		public bool IsActiveView { get; protected set; }

		public virtual void BecameActiveView()
		{
			IsActiveView = true;
		}

		public virtual void BecameInactiveView()
		{
			IsActiveView = false;
		}

		public virtual void HandbookBeforeOpen() { }
		
		public virtual void HandbookAfterClose() { }
		
		public virtual void Initialize() { }

		public virtual void HandleUpdate() { }
	}
}
