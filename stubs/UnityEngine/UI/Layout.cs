// Stand-in for the Unity engine: the UI auto-layout. Layout elements report min/preferred/flexible sizes,
// layout groups place their children from them; a rebuild runs on ForceRebuildLayoutImmediate, and the marked
// ones on each canvas update (after every frame's LateUpdate, or Canvas.ForceUpdateCanvases).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		void CalculateLayoutInputHorizontal();

		void CalculateLayoutInputVertical();

		float minWidth { get; }

		float preferredWidth { get; }

		float flexibleWidth { get; }

		float minHeight { get; }

		float preferredHeight { get; }

		float flexibleHeight { get; }

		int layoutPriority { get; }
	}

	public interface ILayoutController
	{
		void SetLayoutHorizontal();

		void SetLayoutVertical();
	}

	public interface ILayoutGroup : ILayoutController
	{
	}

	public interface ILayoutSelfController : ILayoutController
	{
	}

	public interface ILayoutIgnorer
	{
		bool ignoreLayout { get; }
	}

	public static class LayoutUtility
	{
		public static float GetMinSize(RectTransform rect, int axis)
		{
			return axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
		}

		public static float GetPreferredSize(RectTransform rect, int axis)
		{
			return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
		}

		public static float GetFlexibleSize(RectTransform rect, int axis)
		{
			return axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect);
		}

		public static float GetMinWidth(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.minWidth, 0f);
		}

		public static float GetPreferredWidth(RectTransform rect)
		{
			return Mathf.Max(GetLayoutProperty(rect, e => e.minWidth, 0f), GetLayoutProperty(rect, e => e.preferredWidth, 0f));
		}

		public static float GetFlexibleWidth(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.flexibleWidth, 0f);
		}

		public static float GetMinHeight(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.minHeight, 0f);
		}

		public static float GetPreferredHeight(RectTransform rect)
		{
			return Mathf.Max(GetLayoutProperty(rect, e => e.minHeight, 0f), GetLayoutProperty(rect, e => e.preferredHeight, 0f));
		}

		public static float GetFlexibleHeight(RectTransform rect)
		{
			return GetLayoutProperty(rect, e => e.flexibleHeight, 0f);
		}

		public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
		{
			ILayoutElement source;
			return GetLayoutProperty(rect, property, defaultValue, out source);
		}

		/// Of the enabled layout elements on the rect, the highest priority one that sets the property (a
		/// negative value means unset) wins; among equal priorities the largest value.
		public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue, out ILayoutElement source)
		{
			source = null;
			if (rect == null)
			{
				return 0f;
			}
			float min = defaultValue;
			int maxPriority = int.MinValue;
			foreach (Component component in rect.GetComponents<Component>())
			{
				ILayoutElement layoutComp = component as ILayoutElement;
				if (layoutComp == null || (component is Behaviour behaviour && !behaviour.isActiveAndEnabled))
				{
					continue;
				}
				int priority = layoutComp.layoutPriority;
				if (priority < maxPriority)
				{
					continue;
				}
				float prop = property(layoutComp);
				if (prop < 0f)
				{
					continue;
				}
				if (priority > maxPriority)
				{
					min = prop;
					maxPriority = priority;
					source = layoutComp;
				}
				else if (prop > min)
				{
					min = prop;
					source = layoutComp;
				}
			}
			return min;
		}
	}

	public static class LayoutRebuilder
	{
		private static readonly List<RectTransform> pending = new List<RectTransform>();

		private static bool IsEnabled<T>(Component c) where T : class
		{
			return c is T && (!(c is Behaviour b) || b.isActiveAndEnabled);
		}

		private static bool Has<T>(Transform t) where T : class
		{
			foreach (Component c in t.GetComponents<Component>())
			{
				if (IsEnabled<T>(c))
				{
					return true;
				}
			}
			return false;
		}

		/// Marks the outermost layout group holding this rect (or the rect itself) for the next canvas update.
		public static void MarkLayoutForRebuild(RectTransform rect)
		{
			if (rect == null)
			{
				return;
			}
			RectTransform layoutRoot = rect;
			for (RectTransform parent = rect.parent as RectTransform; parent != null && Has<ILayoutGroup>(parent); parent = parent.parent as RectTransform)
			{
				layoutRoot = parent;
			}
			// Unlike Unity, this queues the rect even when it has no enabled layout controller and
			// no layout group parent. Unity skips that case.
			if (!pending.Contains(layoutRoot))
			{
				pending.Add(layoutRoot);
			}
		}

		internal static void ClearAll()
		{
			pending.Clear();
		}

		internal static void RebuildPending()
		{
			RectTransform[] toRebuild = pending.ToArray();
			pending.Clear();
			foreach (RectTransform rect in toRebuild)
			{
				if (rect != null)
				{
					ForceRebuildLayoutImmediate(rect);
				}
			}
		}

		/// Sizes are gathered from the leaves up, then set from the root down: widths first, then heights.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			if (layoutRoot == null)
			{
				return;
			}
			pending.Remove(layoutRoot);
			CalculateLayout(layoutRoot, e => e.CalculateLayoutInputHorizontal());
			ControlLayout(layoutRoot, c => c.SetLayoutHorizontal());
			CalculateLayout(layoutRoot, e => e.CalculateLayoutInputVertical());
			ControlLayout(layoutRoot, c => c.SetLayoutVertical());
		}

		private static List<Component> Enabled<T>(Transform rect) where T : class
		{
			List<Component> list = new List<Component>();
			foreach (Component c in rect.GetComponents<Component>())
			{
				if (IsEnabled<T>(c))
				{
					list.Add(c);
				}
			}
			return list;
		}

		private static void CalculateLayout(RectTransform rect, Action<ILayoutElement> action)
		{
			if (rect == null || !rect.gameObject.activeInHierarchy)
			{
				return;
			}
			// This descends only below an enabled layout group. Unity also descends below a rect
			// that has any enabled layout element, so in Unity a LayoutElement on a plain rect
			// still brings its children's sizes up to date.
			if (Has<ILayoutGroup>(rect))
			{
				for (int i = 0; i < rect.childCount; i++)
				{
					CalculateLayout(rect.GetChild(i) as RectTransform, action);
				}
			}
			foreach (Component c in Enabled<ILayoutElement>(rect))
			{
				action((ILayoutElement)c);
			}
		}

		private static void ControlLayout(RectTransform rect, Action<ILayoutController> action)
		{
			if (rect == null || !rect.gameObject.activeInHierarchy)
			{
				return;
			}
			List<Component> controllers = Enabled<ILayoutController>(rect);
			foreach (Component c in controllers)
			{
				if (c is ILayoutSelfController)
				{
					action((ILayoutController)c);
				}
			}
			foreach (Component c in controllers)
			{
				if (!(c is ILayoutSelfController))
				{
					action((ILayoutController)c);
				}
			}
			// This always recurses into every child. Unity descends only from a rect that has at
			// least one enabled layout controller, so there a controller below a rect with none is
			// not reached.
			for (int i = 0; i < rect.childCount; i++)
			{
				ControlLayout(rect.GetChild(i) as RectTransform, action);
			}
		}
	}

	public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
	{
		[SerializeField]
		private bool m_IgnoreLayout;

		[SerializeField]
		private float m_MinWidth = -1f;

		[SerializeField]
		private float m_MinHeight = -1f;

		[SerializeField]
		private float m_PreferredWidth = -1f;

		[SerializeField]
		private float m_PreferredHeight = -1f;

		[SerializeField]
		private float m_FlexibleWidth = -1f;

		[SerializeField]
		private float m_FlexibleHeight = -1f;

		[SerializeField]
		private int m_LayoutPriority = 1;

		public virtual bool ignoreLayout
		{
			get
			{
				return m_IgnoreLayout;
			}
			set
			{
				m_IgnoreLayout = value;
				SetDirty();
			}
		}

		public virtual float minWidth
		{
			get
			{
				return m_MinWidth;
			}
			set
			{
				m_MinWidth = value;
				// Every setter of this class marks a rebuild even when the value is unchanged.
				// Unity's setters mark only on a change.
				SetDirty();
			}
		}

		public virtual float minHeight
		{
			get
			{
				return m_MinHeight;
			}
			set
			{
				m_MinHeight = value;
				SetDirty();
			}
		}

		public virtual float preferredWidth
		{
			get
			{
				return m_PreferredWidth;
			}
			set
			{
				m_PreferredWidth = value;
				SetDirty();
			}
		}

		public virtual float preferredHeight
		{
			get
			{
				return m_PreferredHeight;
			}
			set
			{
				m_PreferredHeight = value;
				SetDirty();
			}
		}

		public virtual float flexibleWidth
		{
			get
			{
				return m_FlexibleWidth;
			}
			set
			{
				m_FlexibleWidth = value;
				SetDirty();
			}
		}

		public virtual float flexibleHeight
		{
			get
			{
				return m_FlexibleHeight;
			}
			set
			{
				m_FlexibleHeight = value;
				SetDirty();
			}
		}

		public virtual int layoutPriority
		{
			get
			{
				return m_LayoutPriority;
			}
			set
			{
				m_LayoutPriority = value;
				SetDirty();
			}
		}

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		protected void SetDirty()
		{
			if (IsActive())
			{
				LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
			}
		}

		/// <summary>
		/// Unity's LayoutElement also marks a rebuild when its transform's parent changes. Nothing
		/// here does.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		protected override void OnDisable()
		{
			LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
			base.OnDisable();
		}
	}

	public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
	{
		[SerializeField]
		protected RectOffset m_Padding = new RectOffset();

		[SerializeField]
		protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

		private readonly List<RectTransform> children = new List<RectTransform>();
		private Vector2 totalMinSize;
		private Vector2 totalPreferredSize;
		private Vector2 totalFlexibleSize;

		public RectOffset padding
		{
			get
			{
				return m_Padding;
			}
			set
			{
				m_Padding = value;
				SetDirty();
			}
		}

		public TextAnchor childAlignment
		{
			get
			{
				return m_ChildAlignment;
			}
			set
			{
				m_ChildAlignment = value;
				SetDirty();
			}
		}

		protected RectTransform rectTransform => transform as RectTransform;

		/// The active children that take part in the layout.
		protected List<RectTransform> rectChildren => children;

		public virtual void CalculateLayoutInputHorizontal()
		{
			children.Clear();
			for (int i = 0; i < rectTransform.childCount; i++)
			{
				RectTransform child = rectTransform.GetChild(i) as RectTransform;
				if (child == null || !child.gameObject.activeInHierarchy)
				{
					continue;
				}
				bool ignored = false;
				foreach (Component c in child.GetComponents<Component>())
				{
					if (c is ILayoutIgnorer ignorer && (!(c is Behaviour b) || b.isActiveAndEnabled) && ignorer.ignoreLayout)
					{
						ignored = true;
						break;
					}
				}
				if (!ignored)
				{
					children.Add(child);
				}
			}
		}

		public abstract void CalculateLayoutInputVertical();

		public abstract void SetLayoutHorizontal();

		public abstract void SetLayoutVertical();

		public virtual float minWidth => GetTotalMinSize(0);

		public virtual float preferredWidth => GetTotalPreferredSize(0);

		public virtual float flexibleWidth => GetTotalFlexibleSize(0);

		public virtual float minHeight => GetTotalMinSize(1);

		public virtual float preferredHeight => GetTotalPreferredSize(1);

		public virtual float flexibleHeight => GetTotalFlexibleSize(1);

		public virtual int layoutPriority => 0;

		protected float GetTotalMinSize(int axis)
		{
			return AxisUtil.Get(totalMinSize, axis);
		}

		protected float GetTotalPreferredSize(int axis)
		{
			return AxisUtil.Get(totalPreferredSize, axis);
		}

		protected float GetTotalFlexibleSize(int axis)
		{
			return AxisUtil.Get(totalFlexibleSize, axis);
		}

		protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
		{
			totalMinSize = AxisUtil.With(totalMinSize, axis, totalMin);
			totalPreferredSize = AxisUtil.With(totalPreferredSize, axis, totalPreferred);
			totalFlexibleSize = AxisUtil.With(totalFlexibleSize, axis, totalFlexible);
		}

		/// Where the content starts on an axis, given the space it needs, after padding and alignment.
		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
		{
			float requiredSpace = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
			float availableSpace = AxisUtil.Get(rectTransform.rect.size, axis);
			float surplusSpace = availableSpace - requiredSpace;
			return (axis == 0 ? padding.left : padding.top) + surplusSpace * GetAlignmentOnAxis(axis);
		}

		/// 0 for left/top, 0.5 for centre, 1 for right/bottom.
		protected float GetAlignmentOnAxis(int axis)
		{
			return axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f;
		}

		/// Places the child measuring from the parent's left (axis 0) or top (axis 1) edge.
		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
		{
			if (rect == null)
			{
				return;
			}
			SetChildAlongAxis(rect, axis, pos, AxisUtil.Get(rect.sizeDelta, axis));
		}

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
		{
			if (rect == null)
			{
				return;
			}
			// Unity also records the anchors and position it drives in a
			// DrivenRectTransformTracker at this point. This stub only sets the rect.
			rect.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
		}

		/// <summary>
		/// Unity defers this mark with a coroutine when it is called while a layout rebuild is
		/// running. This stub always marks at once.
		/// </summary>
		protected void SetDirty()
		{
			if (IsActive())
			{
				LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		protected override void OnDisable()
		{
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			base.OnDisable();
		}

		/// <summary>
		/// Unity dirties here only when this group is not inside a parent layout group, while this
		/// stub dirties every group. Unity also dirties on OnTransformChildrenChanged, which this
		/// stub lacks, so adding or removing a child queues nothing here.
		/// </summary>
		protected override void OnRectTransformDimensionsChange()
		{
			base.OnRectTransformDimensionsChange();
			SetDirty();
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField]
		protected float m_Spacing;

		[SerializeField]
		protected bool m_ChildForceExpandWidth = true;

		[SerializeField]
		protected bool m_ChildForceExpandHeight = true;

		[SerializeField]
		protected bool m_ChildControlWidth = true;

		[SerializeField]
		protected bool m_ChildControlHeight = true;

		public float spacing
		{
			get
			{
				return m_Spacing;
			}
			set
			{
				m_Spacing = value;
				SetDirty();
			}
		}

		public bool childForceExpandWidth
		{
			get
			{
				return m_ChildForceExpandWidth;
			}
			set
			{
				m_ChildForceExpandWidth = value;
				SetDirty();
			}
		}

		public bool childForceExpandHeight
		{
			get
			{
				return m_ChildForceExpandHeight;
			}
			set
			{
				m_ChildForceExpandHeight = value;
				SetDirty();
			}
		}

		public bool childControlWidth
		{
			get
			{
				return m_ChildControlWidth;
			}
			set
			{
				m_ChildControlWidth = value;
				SetDirty();
			}
		}

		public bool childControlHeight
		{
			get
			{
				return m_ChildControlHeight;
			}
			set
			{
				m_ChildControlHeight = value;
				SetDirty();
			}
		}

		private void GetChildSizes(RectTransform child, int axis, bool controlSize, bool childForceExpand, out float min, out float preferred, out float flexible)
		{
			if (!controlSize)
			{
				min = AxisUtil.Get(child.sizeDelta, axis);
				preferred = min;
				flexible = 0f;
			}
			else
			{
				min = LayoutUtility.GetMinSize(child, axis);
				preferred = LayoutUtility.GetPreferredSize(child, axis);
				flexible = LayoutUtility.GetFlexibleSize(child, axis);
			}
			if (childForceExpand)
			{
				flexible = Mathf.Max(flexible, 1f);
			}
		}

		/// Across the layout direction the largest child counts; along it the children and the spacing add up.
		protected void CalcAlongAxis(int axis, bool isVertical)
		{
			float combinedPadding = axis == 0 ? padding.horizontal : padding.vertical;
			bool controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
			bool childForceExpandSize = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
			float totalMin = combinedPadding;
			float totalPreferred = combinedPadding;
			float totalFlexible = 0f;
			bool alongOtherAxis = isVertical ^ (axis == 1);
			foreach (RectTransform child in rectChildren)
			{
				float min;
				float preferred;
				float flexible;
				GetChildSizes(child, axis, controlSize, childForceExpandSize, out min, out preferred, out flexible);
				if (alongOtherAxis)
				{
					totalMin = Mathf.Max(min + combinedPadding, totalMin);
					totalPreferred = Mathf.Max(preferred + combinedPadding, totalPreferred);
					totalFlexible = Mathf.Max(flexible, totalFlexible);
				}
				else
				{
					totalMin += min + spacing;
					totalPreferred += preferred + spacing;
					totalFlexible += flexible;
				}
			}
			if (!alongOtherAxis && rectChildren.Count > 0)
			{
				totalMin -= spacing;
				totalPreferred -= spacing;
			}
			totalPreferred = Mathf.Max(totalMin, totalPreferred);
			SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
		}

		protected void SetChildrenAlongAxis(int axis, bool isVertical)
		{
			float size = AxisUtil.Get(rectTransform.rect.size, axis);
			bool controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
			bool childForceExpandSize = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
			float alignmentOnAxis = GetAlignmentOnAxis(axis);
			bool alongOtherAxis = isVertical ^ (axis == 1);
			if (alongOtherAxis)
			{
				float innerSize = size - (axis == 0 ? padding.horizontal : padding.vertical);
				foreach (RectTransform child in rectChildren)
				{
					float min;
					float preferred;
					float flexible;
					GetChildSizes(child, axis, controlSize, childForceExpandSize, out min, out preferred, out flexible);
					float requiredSpace = Mathf.Clamp(innerSize, min, flexible > 0f ? size : preferred);
					float startOffset = GetStartOffset(axis, requiredSpace);
					if (controlSize)
					{
						SetChildAlongAxis(child, axis, startOffset, requiredSpace);
					}
					else
					{
						float offsetInCell = (requiredSpace - AxisUtil.Get(child.sizeDelta, axis)) * alignmentOnAxis;
						SetChildAlongAxis(child, axis, startOffset + offsetInCell);
					}
				}
				return;
			}
			float pos = axis == 0 ? padding.left : padding.top;
			float itemFlexibleMultiplier = 0f;
			float surplusSpace = size - GetTotalPreferredSize(axis);
			if (surplusSpace > 0f)
			{
				if (GetTotalFlexibleSize(axis) == 0f)
				{
					pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
				}
				else if (GetTotalFlexibleSize(axis) > 0f)
				{
					itemFlexibleMultiplier = surplusSpace / GetTotalFlexibleSize(axis);
				}
			}
			float minMaxLerp = 0f;
			if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
			{
				minMaxLerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));
			}
			foreach (RectTransform child in rectChildren)
			{
				float min;
				float preferred;
				float flexible;
				GetChildSizes(child, axis, controlSize, childForceExpandSize, out min, out preferred, out flexible);
				float childSize = Mathf.Lerp(min, preferred, minMaxLerp) + flexible * itemFlexibleMultiplier;
				if (controlSize)
				{
					SetChildAlongAxis(child, axis, pos, childSize);
				}
				else
				{
					float offsetInCell = (childSize - AxisUtil.Get(child.sizeDelta, axis)) * alignmentOnAxis;
					SetChildAlongAxis(child, axis, pos + offsetInCell);
				}
				pos += childSize + spacing;
			}
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0, false);
		}

		public override void CalculateLayoutInputVertical()
		{
			CalcAlongAxis(1, false);
		}

		public override void SetLayoutHorizontal()
		{
			SetChildrenAlongAxis(0, false);
		}

		public override void SetLayoutVertical()
		{
			SetChildrenAlongAxis(1, false);
		}
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0, true);
		}

		public override void CalculateLayoutInputVertical()
		{
			CalcAlongAxis(1, true);
		}

		public override void SetLayoutHorizontal()
		{
			SetChildrenAlongAxis(0, true);
		}

		public override void SetLayoutVertical()
		{
			SetChildrenAlongAxis(1, true);
		}
	}

	/// Puts the children in cells of one size, row by row (or column by column).
	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner
		{
			UpperLeft,
			UpperRight,
			LowerLeft,
			LowerRight
		}

		public enum Axis
		{
			Horizontal,
			Vertical
		}

		public enum Constraint
		{
			Flexible,
			FixedColumnCount,
			FixedRowCount
		}

		[SerializeField]
		protected Corner m_StartCorner;

		[SerializeField]
		protected Axis m_StartAxis;

		[SerializeField]
		protected Vector2 m_CellSize = new Vector2(100f, 100f);

		[SerializeField]
		protected Vector2 m_Spacing = Vector2.zero;

		[SerializeField]
		protected Constraint m_Constraint;

		[SerializeField]
		protected int m_ConstraintCount = 2;

		public Corner startCorner
		{
			get
			{
				return m_StartCorner;
			}
			set
			{
				m_StartCorner = value;
				SetDirty();
			}
		}

		public Axis startAxis
		{
			get
			{
				return m_StartAxis;
			}
			set
			{
				m_StartAxis = value;
				SetDirty();
			}
		}

		public Vector2 cellSize
		{
			get
			{
				return m_CellSize;
			}
			set
			{
				m_CellSize = value;
				SetDirty();
			}
		}

		public Vector2 spacing
		{
			get
			{
				return m_Spacing;
			}
			set
			{
				m_Spacing = value;
				SetDirty();
			}
		}

		public Constraint constraint
		{
			get
			{
				return m_Constraint;
			}
			set
			{
				m_Constraint = value;
				SetDirty();
			}
		}

		public int constraintCount
		{
			get
			{
				return m_ConstraintCount;
			}
			set
			{
				m_ConstraintCount = Mathf.Max(1, value);
				SetDirty();
			}
		}

		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			int minColumns;
			int preferredColumns;
			if (m_Constraint == Constraint.FixedColumnCount)
			{
				minColumns = preferredColumns = m_ConstraintCount;
			}
			else if (m_Constraint == Constraint.FixedRowCount)
			{
				minColumns = preferredColumns = Mathf.CeilToInt(rectChildren.Count / (float)m_ConstraintCount - 0.001f);
			}
			else
			{
				minColumns = 1;
				preferredColumns = Mathf.CeilToInt(Mathf.Sqrt(rectChildren.Count));
			}
			SetLayoutInputForAxis(padding.horizontal + (cellSize.x + spacing.x) * minColumns - spacing.x, padding.horizontal + (cellSize.x + spacing.x) * preferredColumns - spacing.x, -1f, 0);
		}

		public override void CalculateLayoutInputVertical()
		{
			int minRows;
			if (m_Constraint == Constraint.FixedColumnCount)
			{
				minRows = Mathf.CeilToInt(rectChildren.Count / (float)m_ConstraintCount - 0.001f);
			}
			else if (m_Constraint == Constraint.FixedRowCount)
			{
				minRows = m_ConstraintCount;
			}
			else
			{
				float width = rectTransform.rect.width;
				int cellCountX = Mathf.Max(1, Mathf.FloorToInt((width - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
				minRows = Mathf.CeilToInt(rectChildren.Count / (float)cellCountX);
			}
			float minSpace = padding.vertical + (cellSize.y + spacing.y) * minRows - spacing.y;
			SetLayoutInputForAxis(minSpace, minSpace, -1f, 1);
		}

		/// <summary>
		/// In Unity the horizontal pass only sets each cell's size and the vertical pass places the
		/// cells. This stub sizes and places every cell in both passes, so the first placement uses
		/// the rect height as it stood before the vertical pass.
		/// </summary>
		public override void SetLayoutHorizontal()
		{
			SetCells();
		}

		public override void SetLayoutVertical()
		{
			SetCells();
		}

		private void SetCells()
		{
			Vector2 size = rectTransform.rect.size;
			int count = rectChildren.Count;
			int cellCountX;
			int cellCountY;
			if (m_Constraint == Constraint.FixedColumnCount)
			{
				cellCountX = m_ConstraintCount;
				cellCountY = count > cellCountX ? count / cellCountX + (count % cellCountX > 0 ? 1 : 0) : 1;
			}
			else if (m_Constraint == Constraint.FixedRowCount)
			{
				cellCountY = m_ConstraintCount;
				cellCountX = count > cellCountY ? count / cellCountY + (count % cellCountY > 0 ? 1 : 0) : 1;
			}
			else
			{
				cellCountX = cellSize.x + spacing.x <= 0f ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt((size.x - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
				cellCountY = cellSize.y + spacing.y <= 0f ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt((size.y - padding.vertical + spacing.y + 0.001f) / (cellSize.y + spacing.y)));
			}
			int cornerX = (int)startCorner % 2;
			int cornerY = (int)startCorner / 2;
			int cellsPerMainAxis;
			int actualCellCountX;
			int actualCellCountY;
			if (startAxis == Axis.Horizontal)
			{
				cellsPerMainAxis = cellCountX;
				actualCellCountX = Mathf.Clamp(cellCountX, 1, Mathf.Max(1, count));
				actualCellCountY = Mathf.Clamp(cellCountY, 1, Mathf.CeilToInt(count / (float)cellsPerMainAxis));
			}
			else
			{
				cellsPerMainAxis = cellCountY;
				actualCellCountY = Mathf.Clamp(cellCountY, 1, Mathf.Max(1, count));
				actualCellCountX = Mathf.Clamp(cellCountX, 1, Mathf.CeilToInt(count / (float)cellsPerMainAxis));
			}
			Vector2 requiredSpace = new Vector2(actualCellCountX * cellSize.x + (actualCellCountX - 1) * spacing.x, actualCellCountY * cellSize.y + (actualCellCountY - 1) * spacing.y);
			Vector2 startOffset = new Vector2(GetStartOffset(0, requiredSpace.x), GetStartOffset(1, requiredSpace.y));
			for (int i = 0; i < count; i++)
			{
				int positionX;
				int positionY;
				if (startAxis == Axis.Horizontal)
				{
					positionX = i % cellsPerMainAxis;
					positionY = i / cellsPerMainAxis;
				}
				else
				{
					positionX = i / cellsPerMainAxis;
					positionY = i % cellsPerMainAxis;
				}
				if (cornerX == 1)
				{
					positionX = actualCellCountX - 1 - positionX;
				}
				if (cornerY == 1)
				{
					positionY = actualCellCountY - 1 - positionY;
				}
				SetChildAlongAxis(rectChildren[i], 0, startOffset.x + (cellSize.x + spacing.x) * positionX, cellSize.x);
				SetChildAlongAxis(rectChildren[i], 1, startOffset.y + (cellSize.y + spacing.y) * positionY, cellSize.y);
			}
		}
	}

	/// Sizes its own rect to its layout's min or preferred size.
	public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
	{
		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		[SerializeField]
		protected FitMode m_HorizontalFit;

		[SerializeField]
		protected FitMode m_VerticalFit;

		public FitMode horizontalFit
		{
			get
			{
				return m_HorizontalFit;
			}
			set
			{
				m_HorizontalFit = value;
				SetDirty();
			}
		}

		public FitMode verticalFit
		{
			get
			{
				return m_VerticalFit;
			}
			set
			{
				m_VerticalFit = value;
				SetDirty();
			}
		}

		private void HandleSelfFittingAlongAxis(int axis)
		{
			FitMode fitting = axis == 0 ? m_HorizontalFit : m_VerticalFit;
			RectTransform rect = transform as RectTransform;
			if (fitting == FitMode.Unconstrained || rect == null)
			{
				return;
			}
			float size = fitting == FitMode.MinSize ? LayoutUtility.GetMinSize(rect, axis) : LayoutUtility.GetPreferredSize(rect, axis);
			rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
		}

		public virtual void SetLayoutHorizontal()
		{
			HandleSelfFittingAlongAxis(0);
		}

		public virtual void SetLayoutVertical()
		{
			HandleSelfFittingAlongAxis(1);
		}

		protected void SetDirty()
		{
			if (IsActive())
			{
				LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
			}
		}

		/// <summary>
		/// Unity's fitter also marks a rebuild when it is disabled. This stub has no OnDisable, so
		/// disabling it queues nothing.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			SetDirty();
		}
	}

	/// Sets the canvas's scale factor from the screen size.
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize,
			ScaleWithScreenSize,
			ConstantPhysicalSize
		}

		public enum ScreenMatchMode
		{
			MatchWidthOrHeight,
			Expand,
			Shrink
		}

		[SerializeField]
		private ScaleMode m_UiScaleMode;

		[SerializeField]
		protected float m_ScaleFactor = 1f;

		[SerializeField]
		protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

		[SerializeField]
		protected ScreenMatchMode m_ScreenMatchMode;

		[SerializeField]
		protected float m_MatchWidthOrHeight;

		public ScaleMode uiScaleMode
		{
			get
			{
				return m_UiScaleMode;
			}
			set
			{
				m_UiScaleMode = value;
			}
		}

		public float scaleFactor
		{
			get
			{
				return m_ScaleFactor;
			}
			set
			{
				m_ScaleFactor = Mathf.Max(0.01f, value);
			}
		}

		public Vector2 referenceResolution
		{
			get
			{
				return m_ReferenceResolution;
			}
			set
			{
				m_ReferenceResolution = value;
			}
		}

		public ScreenMatchMode screenMatchMode
		{
			get
			{
				return m_ScreenMatchMode;
			}
			set
			{
				m_ScreenMatchMode = value;
			}
		}

		public float matchWidthOrHeight
		{
			get
			{
				return m_MatchWidthOrHeight;
			}
			set
			{
				m_MatchWidthOrHeight = value;
			}
		}

		/// The scale the canvas gets for the current screen.
		public float ComputeScaleFactor()
		{
			// ConstantPhysicalSize falls through to m_ScaleFactor here. Unity derives that mode's
			// scale from the screen DPI instead.
			if (m_UiScaleMode != ScaleMode.ScaleWithScreenSize || m_ReferenceResolution.x <= 0f || m_ReferenceResolution.y <= 0f)
			{
				return m_ScaleFactor;
			}
			float widthRatio = Screen.width / m_ReferenceResolution.x;
			float heightRatio = Screen.height / m_ReferenceResolution.y;
			switch (m_ScreenMatchMode)
			{
				case ScreenMatchMode.Expand:
					return Mathf.Min(widthRatio, heightRatio);
				case ScreenMatchMode.Shrink:
					return Mathf.Max(widthRatio, heightRatio);
				default:
					float logWeightedAverage = Mathf.Lerp(Mathf.Log(widthRatio, 2f), Mathf.Log(heightRatio, 2f), m_MatchWidthOrHeight);
					return Mathf.Pow(2f, logWeightedAverage);
			}
		}

		private void Handle()
		{
			Canvas canvas = GetComponent<Canvas>();
			// Here a world-space canvas is left untouched. Unity sets its dynamic pixels per unit
			// instead.
			if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace)
			{
				return;
			}
			float factor = ComputeScaleFactor();
			if (canvas.scaleFactor != factor)
			{
				canvas.scaleFactor = factor;
			}
		}

		/// <summary>
		/// Unity resets the canvas scale factor to 1 when the scaler is disabled. This stub has no
		/// OnDisable, so the last factor stays on the canvas.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			Handle();
		}

		protected virtual void Update()
		{
			Handle();
		}
	}
}

namespace UnityEngine
{
	/// <summary>
	/// Unity's enum also has members for position Z, rotation and scale, plus combined members.
	/// Because of that, its numeric values from AnchorMinX on differ from these, so a raw value
	/// does not mean the same in both.
	/// </summary>
	[Flags]
	public enum DrivenTransformProperties
	{
		None = 0,
		AnchoredPositionX = 2,
		AnchoredPositionY = 4,
		AnchorMinX = 8,
		AnchorMinY = 16,
		AnchorMaxX = 32,
		AnchorMaxY = 64,
		SizeDeltaX = 128,
		SizeDeltaY = 256,
		PivotX = 512,
		PivotY = 1024
	}

	/// Records which rect transform properties a layout component drives (the editor locks them; here it is
	/// only a record).
	public struct DrivenRectTransformTracker
	{
		private List<(Object driver, RectTransform rect, DrivenTransformProperties properties)> entries;

		public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
		{
			if (entries == null)
			{
				entries = new List<(Object, RectTransform, DrivenTransformProperties)>();
			}
			entries.Add((driver, rectTransform, drivenProperties));
		}

		public void Clear()
		{
			entries?.Clear();
		}
	}
}
