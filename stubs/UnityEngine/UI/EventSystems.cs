// Stand-in for the Unity engine: the UI event system keeps the selection, raycasts the UI graphics under a
// screen point and sends events to the handler interfaces of a GameObject's components.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IInitializePotentialDragHandler : IEventSystemHandler
	{
		void OnInitializePotentialDrag(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public interface IDropHandler : IEventSystemHandler
	{
		void OnDrop(PointerEventData eventData);
	}

	public interface IScrollHandler : IEventSystemHandler
	{
		void OnScroll(PointerEventData eventData);
	}

	public interface IUpdateSelectedHandler : IEventSystemHandler
	{
		void OnUpdateSelected(BaseEventData eventData);
	}

	public interface ISelectHandler : IEventSystemHandler
	{
		void OnSelect(BaseEventData eventData);
	}

	public interface IDeselectHandler : IEventSystemHandler
	{
		void OnDeselect(BaseEventData eventData);
	}

	public interface IMoveHandler : IEventSystemHandler
	{
		void OnMove(AxisEventData eventData);
	}

	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}

	public interface ICancelHandler : IEventSystemHandler
	{
		void OnCancel(BaseEventData eventData);
	}

	public enum MoveDirection
	{
		Left,
		Up,
		Right,
		Down,
		None
	}

	/// The base of every UI component: the engine's messages as overridable methods.
	public abstract class UIBehaviour : MonoBehaviour
	{
		/// The canvases update after every frame's LateUpdate, as before rendering; a reset of the loop
		/// forgets the UI's shared state.
		static UIBehaviour()
		{
			EngineLoop.OnLateUpdate += Canvas.ForceUpdateCanvases;
			EngineLoop.OnReset += ResetShared;
		}

		private static void ResetShared()
		{
			EventSystem.ClearAll();
			BaseRaycaster.active.Clear();
			UI.Selectable.ClearAll();
			UI.LayoutRebuilder.ClearAll();
			UI.Graphic.ClearAll();
		}

		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void OnValidate()
		{
		}

		protected virtual void Reset()
		{
		}

		protected virtual void OnRectTransformDimensionsChange()
		{
		}

		protected virtual void OnBeforeTransformParentChanged()
		{
		}

		protected virtual void OnTransformParentChanged()
		{
		}

		protected virtual void OnDidApplyAnimationProperties()
		{
		}

		protected virtual void OnCanvasGroupChanged()
		{
		}

		protected virtual void OnCanvasHierarchyChanged()
		{
		}

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}

		public bool IsDestroyed()
		{
			return this == null;
		}
	}

	public class BaseEventData
	{
		private readonly EventSystem eventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			this.eventSystem = eventSystem;
		}

		public bool used { get; private set; }

		public GameObject selectedObject
		{
			get
			{
				return eventSystem != null ? eventSystem.currentSelectedGameObject : null;
			}
			set
			{
				if (eventSystem != null)
				{
					eventSystem.SetSelectedGameObject(value, this);
				}
			}
		}

		public void Use()
		{
			used = true;
		}

		public void Reset()
		{
			used = false;
		}
	}

	public class AxisEventData : BaseEventData
	{
		public AxisEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 moveVector { get; set; }

		public MoveDirection moveDir { get; set; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left,
			Right,
			Middle
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			eligibleForClick = false;
			pointerId = -1;
			clickCount = 0;
			useDragThreshold = true;
		}

		public List<GameObject> hovered = new List<GameObject>();

		public GameObject pointerEnter { get; set; }

		public GameObject pointerPress { get; set; }

		public GameObject lastPress { get; set; }

		public GameObject rawPointerPress { get; set; }

		public GameObject pointerDrag { get; set; }

		public RaycastResult pointerCurrentRaycast { get; set; }

		public RaycastResult pointerPressRaycast { get; set; }

		public bool eligibleForClick { get; set; }

		public int pointerId { get; set; }

		public Vector2 position { get; set; }

		public Vector2 delta { get; set; }

		public Vector2 pressPosition { get; set; }

		public float clickTime { get; set; }

		public int clickCount { get; set; }

		public Vector2 scrollDelta { get; set; }

		public bool useDragThreshold { get; set; }

		public bool dragging { get; set; }

		public InputButton button { get; set; }

		public Camera enterEventCamera => pointerCurrentRaycast.module != null ? pointerCurrentRaycast.module.eventCamera : null;

		public Camera pressEventCamera => pointerPressRaycast.module != null ? pointerPressRaycast.module.eventCamera : null;

		public bool IsPointerMoving()
		{
			return delta.sqrMagnitude > 0f;
		}

		public bool IsScrolling()
		{
			return scrollDelta.sqrMagnitude > 0f;
		}
	}

	public struct RaycastResult
	{
		private GameObject hitObject;

		public GameObject gameObject
		{
			get
			{
				return hitObject;
			}
			set
			{
				hitObject = value;
			}
		}

		public BaseRaycaster module;

		public float distance;

		public float index;

		public int depth;

		public int sortingLayer;

		public int sortingOrder;

		public Vector3 worldPosition;

		public Vector3 worldNormal;

		public Vector2 screenPosition;

		public bool isValid => module != null && gameObject != null;

		public void Clear()
		{
			this = default(RaycastResult);
		}

		public override string ToString()
		{
			return "Name: " + (gameObject != null ? gameObject.name : "null") + ", depth: " + depth + ", distance: " + distance;
		}
	}

	/// Finds what lies under a screen point; every enabled raycaster is asked by EventSystem.RaycastAll.
	public abstract class BaseRaycaster : UIBehaviour
	{
		internal static readonly List<BaseRaycaster> active = new List<BaseRaycaster>();

		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

		public abstract Camera eventCamera { get; }

		public virtual int sortOrderPriority => int.MinValue;

		public virtual int renderOrderPriority => int.MinValue;

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!active.Contains(this))
			{
				active.Add(this);
			}
		}

		protected override void OnDisable()
		{
			active.Remove(this);
			base.OnDisable();
		}
	}

	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> systems = new List<EventSystem>();

		private GameObject selected;
		private BaseEventData dummyData;

		[SerializeField]
		private GameObject m_FirstSelected;

		internal static void ClearAll()
		{
			systems.Clear();
		}

		public static EventSystem current
		{
			get
			{
				return systems.Count > 0 ? systems[0] : null;
			}
			// Unlike Unity, which logs an error when the value is not an enabled event system,
			// this stub ignores an unknown value silently; an index of 0 leaves the list as it is,
			// since that system is already current.
			set
			{
				int index = systems.IndexOf(value);
				if (index > 0)
				{
					systems.RemoveAt(index);
					systems.Insert(0, value);
				}
			}
		}

		public GameObject firstSelectedGameObject
		{
			get
			{
				return m_FirstSelected;
			}
			set
			{
				m_FirstSelected = value;
			}
		}

		public GameObject currentSelectedGameObject => selected;

		public bool alreadySelecting { get; private set; }

		private BaseEventData baseEventDataCache
		{
			get
			{
				if (dummyData == null)
				{
					dummyData = new BaseEventData(this);
				}
				return dummyData;
			}
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, baseEventDataCache);
		}

		/// Sends OnDeselect to the old selection and OnSelect to the new one.
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (alreadySelecting)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			alreadySelecting = true;
			try
			{
				if (selected == this.selected)
				{
					return;
				}
				ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.deselectHandler);
				this.selected = selected;
				ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
			}
			finally
			{
				alreadySelecting = false;
			}
		}

		/// Every enabled raycaster's hits, topmost first.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (BaseRaycaster raycaster in BaseRaycaster.active.ToArray())
			{
				if (raycaster != null && raycaster.IsActive())
				{
					raycaster.Raycast(eventData, raycastResults);
				}
			}
			raycastResults.Sort(CompareHits);
		}

		private static int CompareHits(RaycastResult lhs, RaycastResult rhs)
		{
			// Unity first compares the depths of the two raycasters' event cameras when both have
			// one, putting the deeper camera's hits in front; this stub skips that step and starts
			// from the sort and render priorities.
			if (lhs.module != rhs.module)
			{
				if (lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
				{
					return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
				}
				if (lhs.module.renderOrderPriority != rhs.module.renderOrderPriority)
				{
					return rhs.module.renderOrderPriority.CompareTo(lhs.module.renderOrderPriority);
				}
			}
			// Unity orders sorting layers by their layer value, looked up from the ID; this stub
			// compares the raw IDs, so two layers rank by ID number and not by their place in the
			// layer list.
			if (lhs.sortingLayer != rhs.sortingLayer)
			{
				return rhs.sortingLayer.CompareTo(lhs.sortingLayer);
			}
			if (lhs.sortingOrder != rhs.sortingOrder)
			{
				return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
			}
			if (lhs.depth != rhs.depth)
			{
				return rhs.depth.CompareTo(lhs.depth);
			}
			if (lhs.distance != rhs.distance)
			{
				return lhs.distance.CompareTo(rhs.distance);
			}
			return lhs.index.CompareTo(rhs.index);
		}

		/// True when a UI graphic that takes raycasts lies under the mouse.
		public bool IsPointerOverGameObject()
		{
			return IsPointerOverGameObject(-1);
		}

		/// <summary>
		/// In Unity this asks the current input module about the pointer's last raycast and returns
		/// false when there is no module; this stub raycasts afresh at Input.mousePosition whatever
		/// the pointerId, so a touch id gets the mouse's answer.
		/// </summary>
		public bool IsPointerOverGameObject(int pointerId)
		{
			PointerEventData data = new PointerEventData(this)
			{
				pointerId = pointerId,
				position = Input.mousePosition
			};
			List<RaycastResult> results = new List<RaycastResult>();
			RaycastAll(data, results);
			return results.Count > 0;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			systems.Add(this);
		}

		protected override void OnDisable()
		{
			systems.Remove(this);
			base.OnDisable();
		}

		protected override void Start()
		{
			base.Start();
			if (selected == null && m_FirstSelected != null)
			{
				SetSelectedGameObject(m_FirstSelected);
			}
		}

		/// Each frame the selected object gets OnUpdateSelected.
		protected virtual void Update()
		{
			// Unity's update ticks the input modules and lets the current one process pointer,
			// keyboard and navigation input, which is where OnUpdateSelected is sent; this stub
			// makes no pointer or navigation events and only sends OnUpdateSelected to the current
			// system's selection.
			if (current != this)
			{
				return;
			}
			if (selected != null)
			{
				ExecuteEvents.Execute(selected, baseEventDataCache, ExecuteEvents.updateSelectedHandler);
			}
			else
			{
				selected = null;
			}
		}

		public override string ToString()
		{
			return "Selected: " + (selected != null ? selected.name : "none");
		}
	}

	/// Sends an event to the components of a GameObject that implement the handler interface.
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static T ValidateEventData<T>(BaseEventData data) where T : class
		{
			T result = data as T;
			if (result == null)
			{
				throw new ArgumentException("Invalid type: " + data.GetType() + " passed to event expecting " + typeof(T));
			}
			return result;
		}

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));

		public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));

		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));

		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));

		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));

		public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, d) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(d));

		public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));

		public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));

		public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));

		public static EventFunction<IDropHandler> dropHandler { get; } = (h, d) => h.OnDrop(ValidateEventData<PointerEventData>(d));

		public static EventFunction<IScrollHandler> scrollHandler { get; } = (h, d) => h.OnScroll(ValidateEventData<PointerEventData>(d));

		public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler { get; } = (h, d) => h.OnUpdateSelected(d);

		public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);

		public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

		public static EventFunction<IMoveHandler> moveHandler { get; } = (h, d) => h.OnMove(ValidateEventData<AxisEventData>(d));

		public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);

		public static EventFunction<ICancelHandler> cancelHandler { get; } = (h, d) => h.OnCancel(d);

		/// The enabled components of the target that implement T, in component order.
		private static List<T> GetHandlers<T>(GameObject target) where T : IEventSystemHandler
		{
			List<T> handlers = new List<T>();
			if (target == null || !target.activeInHierarchy)
			{
				return handlers;
			}
			foreach (Component component in target.GetComponents<Component>())
			{
				if (component is T handler)
				{
					Behaviour behaviour = component as Behaviour;
					if (behaviour == null || behaviour.isActiveAndEnabled)
					{
						handlers.Add(handler);
					}
				}
			}
			return handlers;
		}

		/// Calls the functor on every handler of the target; true if there was at least one.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			List<T> handlers = GetHandlers<T>(target);
			foreach (T handler in handlers)
			{
				try
				{
					functor(handler, eventData);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return handlers.Count > 0;
		}

		/// Walks up from root to the first object that handles the event and sends it there.
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
			{
				if (Execute(t.gameObject, eventData, callbackFunction))
				{
					return t.gameObject;
				}
			}
			return null;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			return GetHandlers<T>(go).Count > 0;
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
			{
				if (CanHandleEvent<T>(t.gameObject))
				{
					return t.gameObject;
				}
			}
			return null;
		}
	}

	public enum EventTriggerType
	{
		PointerEnter,
		PointerExit,
		PointerDown,
		PointerUp,
		PointerClick,
		Drag,
		Drop,
		Scroll,
		UpdateSelected,
		Select,
		Deselect,
		Move,
		InitializePotentialDrag,
		BeginDrag,
		EndDrag,
		Submit,
		Cancel
	}

	/// Passes every event it gets to the callbacks registered for that event type.
	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDragHandler, IDropHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, ISelectHandler, IDeselectHandler, IScrollHandler, IMoveHandler, IUpdateSelectedHandler, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, ISubmitHandler, ICancelHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEngine.Events.UnityEvent<BaseEventData>
		{
		}

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;

			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField]
		private List<Entry> m_Delegates;

		public List<Entry> triggers
		{
			get
			{
				if (m_Delegates == null)
				{
					m_Delegates = new List<Entry>();
				}
				return m_Delegates;
			}
			set
			{
				m_Delegates = value;
			}
		}

		private void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry entry in triggers.ToArray())
			{
				if (entry.eventID == id && entry.callback != null)
				{
					entry.callback.Invoke(eventData);
				}
			}
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerEnter, eventData);
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerExit, eventData);
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			Execute(EventTriggerType.Drag, eventData);
		}

		public virtual void OnDrop(PointerEventData eventData)
		{
			Execute(EventTriggerType.Drop, eventData);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerDown, eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerUp, eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerClick, eventData);
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			Execute(EventTriggerType.Select, eventData);
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			Execute(EventTriggerType.Deselect, eventData);
		}

		public virtual void OnScroll(PointerEventData eventData)
		{
			Execute(EventTriggerType.Scroll, eventData);
		}

		public virtual void OnMove(AxisEventData eventData)
		{
			Execute(EventTriggerType.Move, eventData);
		}

		public virtual void OnUpdateSelected(BaseEventData eventData)
		{
			Execute(EventTriggerType.UpdateSelected, eventData);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			Execute(EventTriggerType.InitializePotentialDrag, eventData);
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			Execute(EventTriggerType.BeginDrag, eventData);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			Execute(EventTriggerType.EndDrag, eventData);
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			Execute(EventTriggerType.Submit, eventData);
		}

		public virtual void OnCancel(BaseEventData eventData)
		{
			Execute(EventTriggerType.Cancel, eventData);
		}
	}
}
