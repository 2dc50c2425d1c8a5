/*
 * Keeps a RectTransform's width and height in step with another RectTransform, in play mode and in
 * the editor. Each axis has its own SizeControl. In every LateUpdate it reads the source's size on
 * its axis, adds an offset, optionally clamps, and writes only that axis of sizeDelta. OnEnable
 * caches the source's layout group and content size fitter. Components added to the source later
 * are therefore ignored until the object is re-enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

[ExecuteInEditMode]
public class RectTransformSizeControl : MonoBehaviour
{
	[Serializable]
	public class SizeControl
	{
		public enum Axis2D
		{
			X,
			Y
		}

		/// <summary>
		/// When false, the axis is left untouched entirely.
		/// </summary>
		public bool ControlSize;

		public RectTransform CopySizeFrom;

		private HorizontalOrVerticalLayoutGroup layoutGroup;

		private ContentSizeFitter sizeFitter;

		public float SizeOffset;

		public bool ClampSize;

		public float MinSize;

		public float MaxSize;

		public Axis2D SizeAxis;

		public void OnEnable()
		{
			if (!(CopySizeFrom == null))
			{
				layoutGroup = CopySizeFrom.GetComponent<HorizontalOrVerticalLayoutGroup>();
				sizeFitter = CopySizeFrom.GetComponent<ContentSizeFitter>();
			}
		}

		public void Update(RectTransform rectTransform)
		{
			if (!ControlSize)
			{
				return;
			}
			float size = 0f;
			// With no source the size starts at 0, so the result is just SizeOffset, clamped if
			// enabled.
			if (CopySizeFrom != null)
			{
				switch (SizeAxis)
				{
				case Axis2D.X:
					// The layout group's preferred width is used only when it controls child width
					// and the fitter sizes horizontally to preferred size; otherwise the source's
					// sizeDelta is used.
					if (layoutGroup != null && layoutGroup.childControlWidth && sizeFitter != null && sizeFitter.horizontalFit == ContentSizeFitter.FitMode.PreferredSize)
					{
						size = layoutGroup.preferredWidth;
					}
					else
					{
						size = CopySizeFrom.sizeDelta.x;
					}
					break;
				case Axis2D.Y:
					if (layoutGroup != null && layoutGroup.childControlHeight && sizeFitter != null && sizeFitter.verticalFit == ContentSizeFitter.FitMode.PreferredSize)
					{
						size = layoutGroup.preferredHeight;
					}
					else
					{
						size = CopySizeFrom.sizeDelta.y;
					}
					break;
				}
			}
			// The offset is added before clamping. For example, a source width of 200 with offset
			// 10 and a clamp of 0 to 150 gives 150.
			size += SizeOffset;
			if (ClampSize)
			{
				size = Mathf.Clamp(size, MinSize, MaxSize);
			}
			// SizeAxis alone picks the written component, so a control's role comes from its axis,
			// not from its field name.
			switch (SizeAxis)
			{
			case Axis2D.X:
				rectTransform.sizeDelta = new Vector2(size, rectTransform.sizeDelta.y);
				break;
			case Axis2D.Y:
				rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, size);
				break;
			}
		}
	}

	[SerializeField]
	private SizeControl width;

	[SerializeField]
	private SizeControl height;

	private RectTransform rectTransform;

	private void OnEnable()
	{
		rectTransform = base.transform as RectTransform;
		// Controls missing after deserialization are created with the matching axis; ControlSize
		// defaults to false, so they do nothing until configured.
		if (width == null)
		{
			width = new SizeControl
			{
				SizeAxis = SizeControl.Axis2D.X
			};
		}
		width.OnEnable();
		if (height == null)
		{
			height = new SizeControl
			{
				SizeAxis = SizeControl.Axis2D.Y
			};
		}
		height.OnEnable();
	}

	/// <summary>
	/// LateUpdate runs after all Update calls, so source size changes made in Update are applied in
	/// the same frame.
	/// </summary>
	private void LateUpdate()
	{
		width.Update(rectTransform);
		height.Update(rectTransform);
	}
}
