/*
 * Layout controller for a pill-shaped row. It sizes a content object to its preferred height and
 * makes its own rect at least minHeight tall. Each side piece gets a width of that height times
 * ratio, and the middle piece gets the remaining width. The sizes it sets are registered with a
 * DrivenRectTransformTracker, which is cleared and refilled on each pass and cleared on disable.
 * With ExecuteAlways, it also runs in the editor.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;
using Object = UnityEngine.Object;

namespace Sushi.GUI.Phone.Gacha
{
	[ExecuteAlways]
	public class RoundedLayoutGroup : UIBehaviour, ILayoutSelfController, ILayoutGroup
	{
		[SerializeField]
		private RectTransform[] sides;
		
		[SerializeField]
		private RectTransform middle;
		
		[SerializeField, Range(0f, 1f)]
		private float ratio = 0.5f;

		[SerializeField]
		private RectTransform contentObject;

		[SerializeField]
		private float minHeight;

		[SerializeField]
		private float heightOffset;

		[SerializeField]
		private bool forceExpandContent;

		private DrivenRectTransformTracker tracker;
		
		
		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			tracker.Clear();
			SetDirty();
		}

		private void SetupLayout()
		{
			tracker.Clear();

			if (contentObject == null || !contentObject.TryGetComponent(out RectTransform content))
			{
				return;
			}
			
			// Make the content match its content size
			var rt = (RectTransform)transform;
			float height = LayoutUtility.GetPreferredHeight(content);

			// Example: preferred height 80, heightOffset 20 and minHeight 120 give 120. With ratio
			// 0.5, each side is 60 wide, and a 400-wide rect leaves 280 for the middle.
			float finalHeight = Mathf.Max(minHeight, height + heightOffset);
			
			// Without forceExpandContent, the content keeps its own preferred height while the
			// container may be taller.
			contentObject.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, forceExpandContent ? finalHeight : height);
			tracker.Add(this, contentObject, DrivenTransformProperties.SizeDeltaY);

			rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, finalHeight);
			tracker.Add(this, rt, DrivenTransformProperties.SizeDeltaY);
			
			for (int i = 0; i < sides.Length; i++)
			{
				RectTransform side = sides[i];
				side.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, finalHeight * ratio);
				tracker.Add(this, side, DrivenTransformProperties.SizeDeltaX);
			}
			
			if (middle != null)
			{
				middle.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rt.rect.width - (finalHeight * ratio * 2f));
				tracker.Add(this, middle, DrivenTransformProperties.SizeDeltaX);
			}
		}
		
		
		
		public void SetLayoutHorizontal()
		{
			// The layout system calls this in its horizontal pass. All sizing, vertical included,
			// happens here, so SetLayoutVertical has nothing to do.
			SetupLayout();
		}

		public void SetLayoutVertical()
		{
			
		}

		private void SetDirty()
		{
			// Marking is skipped when inactive. OnDisable still clears the tracker before calling
			// this.
			if (!IsActive())
				return;

			LayoutRebuilder.MarkLayoutForRebuild((RectTransform)transform);
		}
	}
}
