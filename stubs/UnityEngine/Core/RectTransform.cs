// Stand-in for the Unity engine: RectTransform stores anchors, pivot and size and derives rect and position from them; no layout pass.
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal,
			Vertical
		}

		public enum Edge
		{
			Left,
			Right,
			Top,
			Bottom
		}

		public delegate void ReapplyDrivenProperties(RectTransform driven);

		public static event ReapplyDrivenProperties reapplyDrivenProperties;

		private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
		private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
		private Vector2 pivotValue = new Vector2(0.5f, 0.5f);
		private Vector2 sizeDeltaValue = new Vector2(100f, 100f);
		private Vector2 anchoredValue = new Vector2(0f, 0f);

		internal RectTransform()
		{
		}

		private Rect ParentRect
		{
			get
			{
				RectTransform p = parentRef as RectTransform;
				return p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
			}
		}

		// The point of the parent's rect that anchoredPosition is measured from.
		private Vector2 AnchorReference
		{
			get
			{
				Rect pr = ParentRect;
				float ax = anchorMinValue.x + (anchorMaxValue.x - anchorMinValue.x) * pivotValue.x;
				float ay = anchorMinValue.y + (anchorMaxValue.y - anchorMinValue.y) * pivotValue.y;
				return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
			}
		}

		internal override Vector3 LocalPositionInternal
		{
			get
			{
				Vector2 r = AnchorReference;
				return new Vector3(r.x + anchoredValue.x, r.y + anchoredValue.y, localPositionValue.z);
			}
			set
			{
				Vector2 r = AnchorReference;
				anchoredValue = new Vector2(value.x - r.x, value.y - r.y);
				localPositionValue = value;
			}
		}

		public Vector2 anchoredPosition
		{
			get
			{
				return anchoredValue;
			}
			set
			{
				anchoredValue = value;
				MarkChanged();
			}
		}

		public Vector3 anchoredPosition3D
		{
			get
			{
				return new Vector3(anchoredValue.x, anchoredValue.y, localPositionValue.z);
			}
			set
			{
				anchoredValue = new Vector2(value.x, value.y);
				localPositionValue = new Vector3(localPositionValue.x, localPositionValue.y, value.z);
				MarkChanged();
			}
		}

		public Vector2 anchorMin
		{
			get
			{
				return anchorMinValue;
			}
			set
			{
				anchorMinValue = value;
				MarkChanged();
			}
		}

		public Vector2 anchorMax
		{
			get
			{
				return anchorMaxValue;
			}
			set
			{
				anchorMaxValue = value;
				MarkChanged();
			}
		}

		public Vector2 pivot
		{
			get
			{
				return pivotValue;
			}
			set
			{
				pivotValue = value;
				MarkChanged();
			}
		}

		public Vector2 sizeDelta
		{
			get
			{
				return sizeDeltaValue;
			}
			set
			{
				sizeDeltaValue = value;
				MarkChanged();
			}
		}

		public Rect rect
		{
			get
			{
				Rect pr = ParentRect;
				float w = pr.width * (anchorMaxValue.x - anchorMinValue.x) + sizeDeltaValue.x;
				float h = pr.height * (anchorMaxValue.y - anchorMinValue.y) + sizeDeltaValue.y;
				return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
			}
		}

		public Vector2 offsetMin
		{
			get
			{
				return new Vector2(anchoredValue.x - sizeDeltaValue.x * pivotValue.x, anchoredValue.y - sizeDeltaValue.y * pivotValue.y);
			}
			set
			{
				Vector2 delta = new Vector2(value.x - offsetMin.x, value.y - offsetMin.y);
				sizeDeltaValue = new Vector2(sizeDeltaValue.x - delta.x, sizeDeltaValue.y - delta.y);
				anchoredValue = new Vector2(anchoredValue.x + delta.x * (1f - pivotValue.x), anchoredValue.y + delta.y * (1f - pivotValue.y));
				MarkChanged();
			}
		}

		public Vector2 offsetMax
		{
			get
			{
				return new Vector2(anchoredValue.x + sizeDeltaValue.x * (1f - pivotValue.x), anchoredValue.y + sizeDeltaValue.y * (1f - pivotValue.y));
			}
			set
			{
				Vector2 delta = new Vector2(value.x - offsetMax.x, value.y - offsetMax.y);
				sizeDeltaValue = new Vector2(sizeDeltaValue.x + delta.x, sizeDeltaValue.y + delta.y);
				anchoredValue = new Vector2(anchoredValue.x + delta.x * pivotValue.x, anchoredValue.y + delta.y * pivotValue.y);
				MarkChanged();
			}
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
				return;
			}
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
				return;
			}
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++)
			{
				fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Rect pr = ParentRect;
			int i = (int)axis;
			float parentSize = i == 0 ? pr.width : pr.height;
			float anchorSpan = i == 0 ? anchorMaxValue.x - anchorMinValue.x : anchorMaxValue.y - anchorMinValue.y;
			Vector2 s = sizeDeltaValue;
			if (i == 0)
			{
				s.x = size - parentSize * anchorSpan;
			}
			else
			{
				s.y = size - parentSize * anchorSpan;
			}
			sizeDelta = s;
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchorValue = end ? 1f : 0f;
			Vector2 min = anchorMinValue;
			Vector2 max = anchorMaxValue;
			Vector2 s = sizeDeltaValue;
			Vector2 a = anchoredValue;
			if (axis == 0)
			{
				min.x = anchorValue;
				max.x = anchorValue;
				s.x = size;
				a.x = end ? -inset - size * (1f - pivotValue.x) : inset + size * pivotValue.x;
			}
			else
			{
				min.y = anchorValue;
				max.y = anchorValue;
				s.y = size;
				a.y = end ? -inset - size * (1f - pivotValue.y) : inset + size * pivotValue.y;
			}
			anchorMinValue = min;
			anchorMaxValue = max;
			sizeDeltaValue = s;
			anchoredValue = a;
			MarkChanged();
		}

		/// <summary>
		/// Unity recalculates the rect transform's internal data here. This stub keeps no such
		/// data, since rect is computed on each read, so the method only raises
		/// reapplyDrivenProperties.
		/// </summary>
		public void ForceUpdateRectTransforms()
		{
			reapplyDrivenProperties?.Invoke(this);
		}
	}
}
