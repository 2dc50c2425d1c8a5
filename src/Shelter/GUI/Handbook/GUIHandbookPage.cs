/*
 * Models one handbook page with a content panel on each side, each linked to the view it belongs
 * to. Setup re-parents the content under the page, resets its position and rotates the right side
 * 180° about Y, so it faces the other way from the left side. Visibility switches the content
 * canvas and that side's background together.
 */
namespace Shelter.GUI.Handbook
{
	using UnityEngine;
	using UnityEngine.UI;

	public class GUIHandbookPage : MonoBehaviour
	{
		#region Serialized Fields

		[SerializeField]
		private Image leftSideBackground;

		[SerializeField]
		private Image rightSideBackground;

		#endregion

		#region Private Fields

		/// <summary>
		/// A 180° Y rotation turns the right-side content around so it reads correctly on the back
		/// face of the page.
		/// </summary>
		private readonly Vector3 PageRightSideContentRotation = new Vector3(0f, 180f, 0f);

		private readonly Vector3 PageLeftSideContentRotation = Vector3.zero;

		#endregion

		#region Properties

		public GUIHandbookViewBase LeftSideConnectedView { get; private set; }

		public GUIHandbookViewBase RightSideConnectedView { get; private set; }

		public GUIHandbookPageContent LeftSideContent { get; private set; }

		public GUIHandbookPageContent RightSideContent { get; private set; }

		#endregion

		#region Methods

		public void SetupLeftSide(GUIHandbookViewBase contentView, GUIHandbookPageContent content)
		{
			this.LeftSideConnectedView = contentView;
			this.LeftSideContent = content;
			this.LeftSideContent.transform.SetParent(this.transform);
			this.LeftSideContent.SetRotation(Quaternion.Euler(PageLeftSideContentRotation));
			this.LeftSideContent.ResetAnchoredPosition();
		}

		public void SetupRightSide(GUIHandbookViewBase contentView, GUIHandbookPageContent content)
		{
			this.RightSideConnectedView = contentView;
			this.RightSideContent = content;
			this.RightSideContent.transform.SetParent(this.transform);
			this.RightSideContent.SetRotation(Quaternion.Euler(PageRightSideContentRotation));
			this.RightSideContent.ResetAnchoredPosition();
		}

		/// <summary>
		/// The background is toggled even when no content has been assigned to this side.
		/// </summary>
		public void SetLeftSideContentVisible(bool visible)
		{
			if (LeftSideContent != null)
			{
				LeftSideContent.SetVisible(visible);
			}

			this.leftSideBackground.enabled = visible;
		}

		public void SetRightSideContentVisible(bool visible)
		{
			if (RightSideContent != null)
			{
				RightSideContent.SetVisible(visible);
			}

			this.rightSideBackground.enabled = visible;
		}

		#endregion
	}
}
