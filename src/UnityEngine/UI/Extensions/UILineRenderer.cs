using System;

namespace UnityEngine.UI.Extensions
{
	/// <summary>
	/// A UI graphic that draws a line through its points, given in the local space of its
	/// RectTransform: a quad of the line's thickness between each pair of neighbouring points.
	/// Setting new points marks the mesh to be rebuilt.
	/// </summary>
	public class UILineRenderer : MaskableGraphic
	{
		[SerializeField]
		private Vector2[] points = Array.Empty<Vector2>();

		[SerializeField]
		private float lineThickness = 2f;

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

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			Color32 lineColor = color;
			for (int i = 1; i < points.Length; i++)
			{
				Vector2 start = points[i - 1];
				Vector2 end = points[i];
				Vector2 direction = (end - start).normalized;
				Vector2 offset = new Vector2(-direction.y, direction.x) * (lineThickness / 2f);
				int first = vh.currentVertCount;
				vh.AddVert(start - offset, lineColor, new Vector4(0f, 0f));
				vh.AddVert(start + offset, lineColor, new Vector4(0f, 1f));
				vh.AddVert(end + offset, lineColor, new Vector4(1f, 1f));
				vh.AddVert(end - offset, lineColor, new Vector4(1f, 0f));
				vh.AddTriangle(first, first + 1, first + 2);
				vh.AddTriangle(first + 2, first + 3, first);
			}
		}
	}
}
