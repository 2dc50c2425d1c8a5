using System;

namespace UnityEngine.UI.Extensions
{
	/// <summary>
	/// A UI graphic that draws a line through its points, given in the local space of its
	/// RectTransform. Setting new points marks the mesh to be rebuilt.
	/// </summary>
	public class UILineRenderer : MaskableGraphic
	{
		[SerializeField]
		private Vector2[] points = Array.Empty<Vector2>();

		public Vector2[] Points
		{
			get => points;
			set
			{
				if (points == value)
				{
					return;
				}
				points = value ?? Array.Empty<Vector2>();
				SetVerticesDirty();
			}
		}
	}
}
