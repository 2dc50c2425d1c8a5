// Stand-in for the Unity engine: ScrollRect moves its content inside the viewport by drag, scroll wheel,
// normalized position and inertia, measured from the rect transforms' stored placement.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Unity's ScrollRect also implements ICanvasElement, ILayoutElement and ILayoutGroup, rebuilds
	/// layout before it measures, and can hide scrollbars when the content fits. This stub does
	/// none of these: it measures the rect transforms as they stand, and the scrollbars stay
	/// visible.
	/// </summary>
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic,
			Clamped
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField]
		private RectTransform m_Content;

		[SerializeField]
		private bool m_Horizontal = true;

		[SerializeField]
		private bool m_Vertical = true;

		[SerializeField]
		private MovementType m_MovementType = MovementType.Elastic;

		[SerializeField]
		private float m_Elasticity = 0.1f;

		[SerializeField]
		private bool m_Inertia = true;

		[SerializeField]
		private float m_DecelerationRate = 0.135f;

		[SerializeField]
		private float m_ScrollSensitivity = 1f;

		[SerializeField]
		private RectTransform m_Viewport;

		[SerializeField]
		private Scrollbar m_HorizontalScrollbar;

		[SerializeField]
		private Scrollbar m_VerticalScrollbar;

		[SerializeField]
		private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		private Vector2 pointerStartLocalCursor;
		private Vector2 contentStartPosition;
		private Vector2 viewMin;
		private Vector2 viewMax;
		private Vector2 contentMin;
		private Vector2 contentMax;
		private Vector2 velocityValue;
		private bool dragging;
		private Vector2 prevPosition;
		private Vector2 prevNormalized = new Vector2(float.NaN, float.NaN);

		public RectTransform content
		{
			get
			{
				return m_Content;
			}
			set
			{
				m_Content = value;
			}
		}

		public bool horizontal
		{
			get
			{
				return m_Horizontal;
			}
			set
			{
				m_Horizontal = value;
			}
		}

		public bool vertical
		{
			get
			{
				return m_Vertical;
			}
			set
			{
				m_Vertical = value;
			}
		}

		public MovementType movementType
		{
			get
			{
				return m_MovementType;
			}
			set
			{
				m_MovementType = value;
			}
		}

		public float elasticity
		{
			get
			{
				return m_Elasticity;
			}
			set
			{
				m_Elasticity = value;
			}
		}

		public bool inertia
		{
			get
			{
				return m_Inertia;
			}
			set
			{
				m_Inertia = value;
			}
		}

		public float decelerationRate
		{
			get
			{
				return m_DecelerationRate;
			}
			set
			{
				m_DecelerationRate = value;
			}
		}

		public float scrollSensitivity
		{
			get
			{
				return m_ScrollSensitivity;
			}
			set
			{
				m_ScrollSensitivity = value;
			}
		}

		public RectTransform viewport
		{
			get
			{
				return m_Viewport;
			}
			set
			{
				m_Viewport = value;
			}
		}

		public Scrollbar horizontalScrollbar
		{
			get
			{
				return m_HorizontalScrollbar;
			}
			set
			{
				if (m_HorizontalScrollbar != null)
				{
					m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
				}
				m_HorizontalScrollbar = value;
				if (m_HorizontalScrollbar != null && IsActive())
				{
					m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
				}
			}
		}

		public Scrollbar verticalScrollbar
		{
			get
			{
				return m_VerticalScrollbar;
			}
			set
			{
				if (m_VerticalScrollbar != null)
				{
					m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
				}
				m_VerticalScrollbar = value;
				if (m_VerticalScrollbar != null && IsActive())
				{
					m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
				}
			}
		}

		public ScrollRectEvent onValueChanged
		{
			get
			{
				return m_OnValueChanged;
			}
			set
			{
				m_OnValueChanged = value;
			}
		}

		public Vector2 velocity
		{
			get
			{
				return velocityValue;
			}
			set
			{
				velocityValue = value;
			}
		}

		protected RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

		public Vector2 normalizedPosition
		{
			get
			{
				return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
			}
			set
			{
				SetNormalizedPosition(value.x, 0);
				SetNormalizedPosition(value.y, 1);
			}
		}

		/// 0 when the content's left edge is at the view's left edge, 1 when its right edge is at the view's.
		public float horizontalNormalizedPosition
		{
			get
			{
				return GetNormalizedPosition(0);
			}
			set
			{
				SetNormalizedPosition(value, 0);
			}
		}

		/// 0 at the bottom of the content, 1 at the top.
		public float verticalNormalizedPosition
		{
			get
			{
				return GetNormalizedPosition(1);
			}
			set
			{
				SetNormalizedPosition(value, 1);
			}
		}

		private void SetHorizontalNormalizedPosition(float value)
		{
			SetNormalizedPosition(value, 0);
		}

		private void SetVerticalNormalizedPosition(float value)
		{
			SetNormalizedPosition(value, 1);
		}

		/// The view's and the content's extents, both in the view's local space. Content smaller than the
		/// view is treated as filling it, around the content's pivot.
		private void UpdateBounds()
		{
			RectTransform view = viewRect;
			if (view == null)
			{
				return;
			}
			Rect r = view.rect;
			viewMin = r.min;
			viewMax = r.max;
			if (m_Content == null)
			{
				contentMin = viewMin;
				contentMax = viewMax;
				return;
			}
			Vector3[] corners = new Vector3[4];
			m_Content.GetWorldCorners(corners);
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
			Vector2 max = new Vector2(float.MinValue, float.MinValue);
			foreach (Vector3 corner in corners)
			{
				Vector3 local = view.InverseTransformPoint(corner);
				min = Vector2.Min(min, new Vector2(local.x, local.y));
				max = Vector2.Max(max, new Vector2(local.x, local.y));
			}
			for (int axis = 0; axis < 2; axis++)
			{
				float excess = AxisUtil.Get(viewMax - viewMin, axis) - AxisUtil.Get(max - min, axis);
				if (excess > 0f)
				{
					float pivot = AxisUtil.Get(m_Content.pivot, axis);
					min = AxisUtil.With(min, axis, AxisUtil.Get(min, axis) - excess * pivot);
					max = AxisUtil.With(max, axis, AxisUtil.Get(max, axis) + excess * (1f - pivot));
				}
			}
			contentMin = min;
			contentMax = max;
		}

		private float GetNormalizedPosition(int axis)
		{
			UpdateBounds();
			float contentSize = AxisUtil.Get(contentMax - contentMin, axis);
			float viewSize = AxisUtil.Get(viewMax - viewMin, axis);
			float viewStart = AxisUtil.Get(viewMin, axis);
			float contentStart = AxisUtil.Get(contentMin, axis);
			if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
			{
				return viewStart > contentStart ? 1f : 0f;
			}
			return (viewStart - contentStart) / (contentSize - viewSize);
		}

		/// Moves the content so the hidden part before the view is the given share of all that is hidden.
		protected virtual void SetNormalizedPosition(float value, int axis)
		{
			if (m_Content == null)
			{
				return;
			}
			UpdateBounds();
			float hiddenLength = AxisUtil.Get(contentMax - contentMin, axis) - AxisUtil.Get(viewMax - viewMin, axis);
			float contentBoundsMinPosition = AxisUtil.Get(viewMin, axis) - value * hiddenLength;
			float shift = contentBoundsMinPosition - AxisUtil.Get(contentMin, axis);
			Vector2 anchored = m_Content.anchoredPosition;
			if (Mathf.Abs(shift) > 0.01f)
			{
				m_Content.anchoredPosition = AxisUtil.With(anchored, axis, AxisUtil.Get(anchored, axis) + shift);
				velocityValue = AxisUtil.With(velocityValue, axis, 0f);
				UpdateBounds();
			}
			UpdateScrollbars();
		}

		/// How far the content must move to stay inside the view after moving by delta.
		private Vector2 CalculateOffset(Vector2 delta)
		{
			Vector2 offset = Vector2.zero;
			if (m_MovementType == MovementType.Unrestricted)
			{
				return offset;
			}
			Vector2 min = contentMin + delta;
			Vector2 max = contentMax + delta;
			if (m_Horizontal)
			{
				if (min.x > viewMin.x)
				{
					offset.x = viewMin.x - min.x;
				}
				else if (max.x < viewMax.x)
				{
					offset.x = viewMax.x - max.x;
				}
			}
			if (m_Vertical)
			{
				if (max.y < viewMax.y)
				{
					offset.y = viewMax.y - max.y;
				}
				else if (min.y > viewMin.y)
				{
					offset.y = viewMin.y - min.y;
				}
			}
			return offset;
		}

		private static float RubberDelta(float overStretching, float viewSize)
		{
			if (viewSize <= 0f)
			{
				return 0f;
			}
			return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
		}

		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			if (m_Content == null)
			{
				return;
			}
			Vector2 current = m_Content.anchoredPosition;
			if (!m_Horizontal)
			{
				position.x = current.x;
			}
			if (!m_Vertical)
			{
				position.y = current.y;
			}
			if (position != current)
			{
				m_Content.anchoredPosition = position;
				UpdateBounds();
			}
		}

		/// Scrollbar sizes show the visible share of the content; their values follow the position.
		private void UpdateScrollbars()
		{
			Vector2 viewSize = viewMax - viewMin;
			Vector2 contentSize = contentMax - contentMin;
			if (m_HorizontalScrollbar != null)
			{
				// Here the scrollbar size is the view size over the content size. Unity also
				// subtracts the absolute elastic overshoot from the view size, so a handle shrinks
				// while the content is pulled past an edge; this stub ignores that overshoot.
				m_HorizontalScrollbar.size = contentSize.x > 0f ? Mathf.Clamp01(viewSize.x / contentSize.x) : 1f;
				m_HorizontalScrollbar.SetValueWithoutNotify(GetNormalizedPosition(0));
			}
			if (m_VerticalScrollbar != null)
			{
				// The vertical scrollbar size likewise ignores any elastic overshoot, unlike
				// Unity.
				m_VerticalScrollbar.size = contentSize.y > 0f ? Mathf.Clamp01(viewSize.y / contentSize.y) : 1f;
				m_VerticalScrollbar.SetValueWithoutNotify(GetNormalizedPosition(1));
			}
		}

		public void StopMovement()
		{
			velocityValue = Vector2.zero;
		}

		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive() || m_Content == null)
			{
				return;
			}
			UpdateBounds();
			Vector2 delta = data.scrollDelta;
			delta.y *= -1f;
			if (m_Vertical && !m_Horizontal)
			{
				if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
				{
					delta.y = delta.x;
				}
				delta.x = 0f;
			}
			if (m_Horizontal && !m_Vertical)
			{
				if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
				{
					delta.x = delta.y;
				}
				delta.y = 0f;
			}
			Vector2 position = m_Content.anchoredPosition + delta * m_ScrollSensitivity;
			if (m_MovementType == MovementType.Clamped)
			{
				position += CalculateOffset(position - m_Content.anchoredPosition);
			}
			SetContentAnchoredPosition(position);
			UpdateBounds();
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			velocityValue = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
			{
				return;
			}
			UpdateBounds();
			pointerStartLocalCursor = Vector2.zero;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out pointerStartLocalCursor);
			contentStartPosition = m_Content.anchoredPosition;
			dragging = true;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			dragging = false;
		}

		/// The content follows the pointer; past the edges an elastic rect gives way less and less.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
			{
				return;
			}
			Vector2 localCursor;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out localCursor))
			{
				return;
			}
			UpdateBounds();
			Vector2 position = contentStartPosition + (localCursor - pointerStartLocalCursor);
			Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
			position += offset;
			if (m_MovementType == MovementType.Elastic)
			{
				Vector2 viewSize = viewMax - viewMin;
				if (offset.x != 0f)
				{
					position.x -= RubberDelta(offset.x, viewSize.x);
				}
				if (offset.y != 0f)
				{
					position.y -= RubberDelta(offset.y, viewSize.y);
				}
			}
			SetContentAnchoredPosition(position);
		}

		/// Springs back inside the view (elastic), glides on with decaying speed (inertia), and reports a
		/// changed position to onValueChanged.
		protected virtual void LateUpdate()
		{
			if (m_Content == null)
			{
				return;
			}
			UpdateBounds();
			float deltaTime = Time.unscaledDeltaTime;
			Vector2 offset = CalculateOffset(Vector2.zero);
			if (!dragging && deltaTime > 0f && (offset != Vector2.zero || velocityValue != Vector2.zero))
			{
				Vector2 position = m_Content.anchoredPosition;
				for (int axis = 0; axis < 2; axis++)
				{
					float axisOffset = AxisUtil.Get(offset, axis);
					float axisVelocity = AxisUtil.Get(velocityValue, axis);
					if (m_MovementType == MovementType.Elastic && axisOffset != 0f)
					{
						float speed = axisVelocity;
						float target = AxisUtil.Get(position, axis) + axisOffset;
						position = AxisUtil.With(position, axis, Mathf.SmoothDamp(AxisUtil.Get(position, axis), target, ref speed, m_Elasticity, Mathf.Infinity, deltaTime));
						if (Mathf.Abs(speed) < 1f)
						{
							speed = 0f;
						}
						axisVelocity = speed;
					}
					else if (m_Inertia)
					{
						axisVelocity *= Mathf.Pow(m_DecelerationRate, deltaTime);
						if (Mathf.Abs(axisVelocity) < 1f)
						{
							axisVelocity = 0f;
						}
						position = AxisUtil.With(position, axis, AxisUtil.Get(position, axis) + axisVelocity * deltaTime);
					}
					else
					{
						axisVelocity = 0f;
					}
					velocityValue = AxisUtil.With(velocityValue, axis, axisVelocity);
				}
				if (m_MovementType == MovementType.Clamped)
				{
					offset = CalculateOffset(position - m_Content.anchoredPosition);
					position += offset;
				}
				SetContentAnchoredPosition(position);
			}
			if (dragging && m_Inertia && deltaTime > 0f)
			{
				Vector2 newVelocity = (m_Content.anchoredPosition - prevPosition) / deltaTime;
				velocityValue = Vector2.Lerp(velocityValue, newVelocity, deltaTime * 10f);
			}
			Vector2 normalized = normalizedPosition;
			if (normalized != prevNormalized)
			{
				UpdateScrollbars();
				if (!float.IsNaN(prevNormalized.x))
				{
					m_OnValueChanged.Invoke(normalized);
				}
				prevNormalized = normalized;
			}
			prevPosition = m_Content.anchoredPosition;
		}

		/// <summary>
		/// Unity's OnEnable also registers the rect for canvas layout updates and marks its layout
		/// for rebuild; this stub only subscribes to the scrollbars' value events.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_HorizontalScrollbar != null)
			{
				m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
			}
			if (m_VerticalScrollbar != null)
			{
				m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
			}
		}

		/// <summary>
		/// Unity's OnDisable also unregisters from canvas updates, clears its driven-rect tracking
		/// and marks layout for rebuild. This stub only unsubscribes the scrollbars and stops any
		/// drag and glide.
		/// </summary>
		protected override void OnDisable()
		{
			if (m_HorizontalScrollbar != null)
			{
				m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
			}
			if (m_VerticalScrollbar != null)
			{
				m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
			}
			dragging = false;
			velocityValue = Vector2.zero;
			base.OnDisable();
		}
	}
}
