/*
 * Wraps a content panel's RectTransform and Canvas so a page can move, rotate, and show or hide
 * it; hiding turns off the Canvas and not the GameObject.
 */
namespace Shelter.GUI.Handbook
{
	using UnityEngine;

	public class GUIHandbookPageContent : MonoBehaviour
	{
		#region Serialized Fields

		[SerializeField]
		private RectTransform rectTransform;

		[SerializeField]
		private Canvas canvas;

		#endregion

		#region Methods

		public void ResetAnchoredPosition()
		{
			this.rectTransform.anchoredPosition = Vector2.zero;
		}

		public void SetRotation(Quaternion rotation)
		{
			this.rectTransform.rotation = rotation;
		}

		public void SetVisible(bool visible)
		{
			// Skips the assignment when the canvas is already in the requested state.
			if (this.canvas.enabled == visible)
			{
				return;
			}

			this.canvas.enabled = visible;
		}

		#endregion
	}
}
