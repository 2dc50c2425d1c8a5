// Stand-in for the Unity engine: the UI controls (Selectable, Button, Toggle, Slider, Scrollbar, Dropdown,
// InputField) keep their values, fire their events and show their states through the target graphic.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Mimics Unity's selectable UI controls. Pointer, selection and move events set flags on
	/// Selectable, and its currentSelectionState picks a colour, sprite or animator trigger for the
	/// target graphic. Button, Toggle, Slider, Scrollbar, Dropdown and InputField each keep one
	/// value behind a Set method, which clamps or filters the value and fires onValueChanged only
	/// when asked to. Toggles in a ToggleGroup turn each other off through NotifyToggleOn. Slider
	/// and Scrollbar turn the pointer's place along their axis, found by AxisUtil, into a value.
	/// </summary>
	[Serializable]
	public struct Navigation : IEquatable<Navigation>
	{
		[Flags]
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		[SerializeField]
		private Mode m_Mode;

		[SerializeField]
		private bool m_WrapAround;

		[SerializeField]
		private Selectable m_SelectOnUp;

		[SerializeField]
		private Selectable m_SelectOnDown;

		[SerializeField]
		private Selectable m_SelectOnLeft;

		[SerializeField]
		private Selectable m_SelectOnRight;

		public Mode mode
		{
			get
			{
				return m_Mode;
			}
			set
			{
				m_Mode = value;
			}
		}

		public bool wrapAround
		{
			get
			{
				return m_WrapAround;
			}
			set
			{
				m_WrapAround = value;
			}
		}

		public Selectable selectOnUp
		{
			get
			{
				return m_SelectOnUp;
			}
			set
			{
				m_SelectOnUp = value;
			}
		}

		public Selectable selectOnDown
		{
			get
			{
				return m_SelectOnDown;
			}
			set
			{
				m_SelectOnDown = value;
			}
		}

		public Selectable selectOnLeft
		{
			get
			{
				return m_SelectOnLeft;
			}
			set
			{
				m_SelectOnLeft = value;
			}
		}

		public Selectable selectOnRight
		{
			get
			{
				return m_SelectOnRight;
			}
			set
			{
				m_SelectOnRight = value;
			}
		}

		public static Navigation defaultNavigation => new Navigation { m_Mode = Mode.Automatic };

		public bool Equals(Navigation other)
		{
			return mode == other.mode && wrapAround == other.wrapAround && selectOnUp == other.selectOnUp && selectOnDown == other.selectOnDown && selectOnLeft == other.selectOnLeft && selectOnRight == other.selectOnRight;
		}
	}

	[Serializable]
	public struct ColorBlock : IEquatable<ColorBlock>
	{
		[SerializeField]
		private Color m_NormalColor;

		[SerializeField]
		private Color m_HighlightedColor;

		[SerializeField]
		private Color m_PressedColor;

		[SerializeField]
		private Color m_SelectedColor;

		[SerializeField]
		private Color m_DisabledColor;

		[SerializeField]
		private float m_ColorMultiplier;

		[SerializeField]
		private float m_FadeDuration;

		public Color normalColor
		{
			get
			{
				return m_NormalColor;
			}
			set
			{
				m_NormalColor = value;
			}
		}

		public Color highlightedColor
		{
			get
			{
				return m_HighlightedColor;
			}
			set
			{
				m_HighlightedColor = value;
			}
		}

		public Color pressedColor
		{
			get
			{
				return m_PressedColor;
			}
			set
			{
				m_PressedColor = value;
			}
		}

		public Color selectedColor
		{
			get
			{
				return m_SelectedColor;
			}
			set
			{
				m_SelectedColor = value;
			}
		}

		public Color disabledColor
		{
			get
			{
				return m_DisabledColor;
			}
			set
			{
				m_DisabledColor = value;
			}
		}

		public float colorMultiplier
		{
			get
			{
				return m_ColorMultiplier;
			}
			set
			{
				m_ColorMultiplier = value;
			}
		}

		public float fadeDuration
		{
			get
			{
				return m_FadeDuration;
			}
			set
			{
				m_FadeDuration = value;
			}
		}

		/// <summary>
		/// The selected colour is left at zero here. Unity's default block gives it the same value
		/// as the highlighted colour.
		/// </summary>
		public static ColorBlock defaultColorBlock => new ColorBlock
		{
			m_NormalColor = new Color32(255, 255, 255, 255),
			m_HighlightedColor = new Color32(245, 245, 245, 255),
			m_PressedColor = new Color32(200, 200, 200, 255),
			m_DisabledColor = new Color32(200, 200, 200, 128),
			m_ColorMultiplier = 1f,
			m_FadeDuration = 0.1f
		};

		public bool Equals(ColorBlock other)
		{
			return normalColor == other.normalColor && highlightedColor == other.highlightedColor && pressedColor == other.pressedColor && disabledColor == other.disabledColor && colorMultiplier == other.colorMultiplier && fadeDuration == other.fadeDuration;
		}
	}

	[Serializable]
	public struct SpriteState : IEquatable<SpriteState>
	{
		[SerializeField]
		private Sprite m_HighlightedSprite;

		[SerializeField]
		private Sprite m_PressedSprite;

		[SerializeField]
		private Sprite m_DisabledSprite;

		public Sprite highlightedSprite
		{
			get
			{
				return m_HighlightedSprite;
			}
			set
			{
				m_HighlightedSprite = value;
			}
		}

		public Sprite pressedSprite
		{
			get
			{
				return m_PressedSprite;
			}
			set
			{
				m_PressedSprite = value;
			}
		}

		public Sprite disabledSprite
		{
			get
			{
				return m_DisabledSprite;
			}
			set
			{
				m_DisabledSprite = value;
			}
		}

		public bool Equals(SpriteState other)
		{
			return highlightedSprite == other.highlightedSprite && pressedSprite == other.pressedSprite && disabledSprite == other.disabledSprite;
		}
	}

	[Serializable]
	public class AnimationTriggers
	{
		public string normalTrigger { get; set; } = "Normal";

		public string highlightedTrigger { get; set; } = "Highlighted";

		public string pressedTrigger { get; set; } = "Pressed";

		public string disabledTrigger { get; set; } = "Disabled";
	}

	/// A control that can be selected, navigated to and pressed. Its state (normal, highlighted, pressed,
	/// disabled) comes from the pointer, the selection and interactable, and is shown by tinting the target
	/// graphic, swapping its sprite or triggering its animator.
	public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition
		{
			None,
			ColorTint,
			SpriteSwap,
			Animation
		}

		protected enum SelectionState
		{
			Normal,
			Highlighted,
			Pressed,
			Disabled
		}

		private static readonly List<Selectable> selectables = new List<Selectable>();

		[SerializeField]
		private Navigation m_Navigation = Navigation.defaultNavigation;

		[SerializeField]
		private Transition m_Transition = Transition.ColorTint;

		[SerializeField]
		private ColorBlock m_Colors = ColorBlock.defaultColorBlock;

		[SerializeField]
		private SpriteState m_SpriteState;

		[SerializeField]
		private AnimationTriggers m_AnimationTriggers = new AnimationTriggers();

		[SerializeField]
		private bool m_Interactable = true;

		[SerializeField]
		private Graphic m_TargetGraphic;

		public static Selectable[] allSelectablesArray => selectables.ToArray();

		internal static void ClearAll()
		{
			selectables.Clear();
		}

		public static int allSelectableCount => selectables.Count;

		public Navigation navigation
		{
			get
			{
				return m_Navigation;
			}
			set
			{
				m_Navigation = value;
				OnSetProperty();
			}
		}

		public Transition transition
		{
			get
			{
				return m_Transition;
			}
			set
			{
				m_Transition = value;
				OnSetProperty();
			}
		}

		public ColorBlock colors
		{
			get
			{
				return m_Colors;
			}
			set
			{
				m_Colors = value;
				OnSetProperty();
			}
		}

		public SpriteState spriteState
		{
			get
			{
				return m_SpriteState;
			}
			set
			{
				m_SpriteState = value;
				OnSetProperty();
			}
		}

		public AnimationTriggers animationTriggers
		{
			get
			{
				return m_AnimationTriggers;
			}
			set
			{
				m_AnimationTriggers = value;
				OnSetProperty();
			}
		}

		public Graphic targetGraphic
		{
			get
			{
				return m_TargetGraphic;
			}
			set
			{
				m_TargetGraphic = value;
				OnSetProperty();
			}
		}

		/// Turning it off drops the selection if this control holds it.
		public bool interactable
		{
			get
			{
				return m_Interactable;
			}
			set
			{
				if (m_Interactable == value)
				{
					return;
				}
				m_Interactable = value;
				if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
				{
					EventSystem.current.SetSelectedGameObject(null);
				}
				OnSetProperty();
			}
		}

		public Image image
		{
			get
			{
				return m_TargetGraphic as Image;
			}
			set
			{
				m_TargetGraphic = value;
			}
		}

		public Animator animator => GetComponent<Animator>();

		private bool isPointerInside { get; set; }

		private bool isPointerDown { get; set; }

		private bool hasSelection { get; set; }

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable())
				{
					return SelectionState.Disabled;
				}
				if (isPointerDown)
				{
					return SelectionState.Pressed;
				}
				if (hasSelection || isPointerInside)
				{
					return SelectionState.Highlighted;
				}
				return SelectionState.Normal;
			}
		}

		/// Interactable, and no canvas group above forbids interaction.
		public virtual bool IsInteractable()
		{
			return m_Interactable && CanvasGroup.Allows(transform, g => g.interactable);
		}

		protected bool IsHighlighted()
		{
			return IsActive() && IsInteractable() && (isPointerInside || hasSelection) && !isPointerDown;
		}

		protected bool IsPressed()
		{
			return IsActive() && IsInteractable() && isPointerDown;
		}

		protected override void Awake()
		{
			if (m_TargetGraphic == null)
			{
				m_TargetGraphic = GetComponent<Graphic>();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			selectables.Add(this);
			if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
			{
				hasSelection = true;
			}
			isPointerDown = false;
			DoStateTransition(currentSelectionState, true);
		}

		protected override void OnDisable()
		{
			selectables.Remove(this);
			InstantClearState();
			base.OnDisable();
		}

		protected override void OnCanvasGroupChanged()
		{
			OnSetProperty();
		}

		protected override void OnDidApplyAnimationProperties()
		{
			OnSetProperty();
		}

		private void OnSetProperty()
		{
			DoStateTransition(currentSelectionState, false);
		}

		protected virtual void InstantClearState()
		{
			isPointerInside = false;
			isPointerDown = false;
			hasSelection = false;
			switch (m_Transition)
			{
				case Transition.ColorTint:
					StartColorTween(Color.white, true);
					break;
				case Transition.SpriteSwap:
					DoSpriteSwap(null);
					break;
				case Transition.Animation:
					TriggerAnimation(m_AnimationTriggers.normalTrigger);
					break;
			}
		}

		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}
			Color tintColor;
			Sprite transitionSprite;
			string triggerName;
			switch (state)
			{
				case SelectionState.Highlighted:
					tintColor = m_Colors.highlightedColor;
					transitionSprite = m_SpriteState.highlightedSprite;
					triggerName = m_AnimationTriggers.highlightedTrigger;
					break;
				case SelectionState.Pressed:
					tintColor = m_Colors.pressedColor;
					transitionSprite = m_SpriteState.pressedSprite;
					triggerName = m_AnimationTriggers.pressedTrigger;
					break;
				case SelectionState.Disabled:
					tintColor = m_Colors.disabledColor;
					transitionSprite = m_SpriteState.disabledSprite;
					triggerName = m_AnimationTriggers.disabledTrigger;
					break;
				default:
					tintColor = m_Colors.normalColor;
					transitionSprite = null;
					triggerName = m_AnimationTriggers.normalTrigger;
					break;
			}
			switch (m_Transition)
			{
				case Transition.ColorTint:
					StartColorTween(tintColor * m_Colors.colorMultiplier, instant);
					break;
				case Transition.SpriteSwap:
					DoSpriteSwap(transitionSprite);
					break;
				case Transition.Animation:
					TriggerAnimation(triggerName);
					break;
			}
		}

		private void StartColorTween(Color targetColor, bool instant)
		{
			if (m_TargetGraphic == null)
			{
				return;
			}
			m_TargetGraphic.CrossFadeColor(targetColor, instant ? 0f : m_Colors.fadeDuration, true, true);
		}

		private void DoSpriteSwap(Sprite newSprite)
		{
			if (image == null)
			{
				return;
			}
			image.overrideSprite = newSprite;
		}

		private void TriggerAnimation(string triggername)
		{
			Animator anim = animator;
			if (m_Transition != Transition.Animation || anim == null || !anim.isActiveAndEnabled || string.IsNullOrEmpty(triggername))
			{
				return;
			}
			anim.ResetTrigger(m_AnimationTriggers.normalTrigger);
			anim.ResetTrigger(m_AnimationTriggers.pressedTrigger);
			anim.ResetTrigger(m_AnimationTriggers.highlightedTrigger);
			anim.ResetTrigger(m_AnimationTriggers.disabledTrigger);
			anim.SetTrigger(triggername);
		}

		private void EvaluateAndTransitionToSelectionState()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			DoStateTransition(currentSelectionState, false);
		}

		/// The best selectable in a direction: the nearest one ahead, weighted by how straight ahead it lies.
		public Selectable FindSelectable(Vector3 dir)
		{
			dir = dir.normalized;
			Vector3 localDir = Quaternion.Inverse(transform.rotation) * dir;
			Vector3 pos = transform.TransformPoint(GetPointOnRectEdge(transform as RectTransform, localDir));
			float maxScore = float.NegativeInfinity;
			Selectable bestPick = null;
			foreach (Selectable sel in selectables)
			{
				if (sel == this || sel == null || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
				{
					continue;
				}
				RectTransform selRect = sel.transform as RectTransform;
				Vector3 selCenter = selRect != null ? (Vector3)selRect.rect.center : Vector3.zero;
				Vector3 myVector = sel.transform.TransformPoint(selCenter) - pos;
				float dot = Vector3.Dot(dir, myVector);
				if (dot <= 0f)
				{
					continue;
				}
				float score = dot / myVector.sqrMagnitude;
				if (score > maxScore)
				{
					maxScore = score;
					bestPick = sel;
				}
			}
			return bestPick;
		}

		private static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
		{
			if (rect == null)
			{
				return Vector3.zero;
			}
			if (dir != Vector2.zero)
			{
				dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
			}
			Rect r = rect.rect;
			return new Vector3(r.center.x + r.width * dir.x * 0.5f, r.center.y + r.height * dir.y * 0.5f, 0f);
		}

		public virtual Selectable FindSelectableOnLeft()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
			{
				return m_Navigation.selectOnLeft;
			}
			return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.left) : null;
		}

		public virtual Selectable FindSelectableOnRight()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
			{
				return m_Navigation.selectOnRight;
			}
			return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.right) : null;
		}

		public virtual Selectable FindSelectableOnUp()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
			{
				return m_Navigation.selectOnUp;
			}
			return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.up) : null;
		}

		public virtual Selectable FindSelectableOnDown()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
			{
				return m_Navigation.selectOnDown;
			}
			return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.down) : null;
		}

		private void Navigate(AxisEventData eventData, Selectable sel)
		{
			if (sel != null && sel.IsActive())
			{
				eventData.selectedObject = sel.gameObject;
			}
		}

		public virtual void OnMove(AxisEventData eventData)
		{
			switch (eventData.moveDir)
			{
				case MoveDirection.Right:
					Navigate(eventData, FindSelectableOnRight());
					break;
				case MoveDirection.Up:
					Navigate(eventData, FindSelectableOnUp());
					break;
				case MoveDirection.Left:
					Navigate(eventData, FindSelectableOnLeft());
					break;
				case MoveDirection.Down:
					Navigate(eventData, FindSelectableOnDown());
					break;
			}
		}

		/// A press selects the control (when it can be navigated to) and shows the pressed state.
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			}
			isPointerDown = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			isPointerDown = false;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			isPointerInside = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			isPointerInside = false;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			hasSelection = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			hasSelection = false;
			EvaluateAndTransitionToSelectionState();
		}

		/// Makes this the event system's selected object.
		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting)
			{
				return;
			}
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField]
		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get
			{
				return m_OnClick;
			}
			set
			{
				m_OnClick = value;
			}
		}

		private void Press()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			m_OnClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			Press();
		}

		/// Clicks, and shows the pressed state for the fade duration.
		public virtual void OnSubmit(BaseEventData eventData)
		{
			Press();
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			DoStateTransition(SelectionState.Pressed, false);
			StartCoroutine(OnFinishSubmit());
		}

		private IEnumerator OnFinishSubmit()
		{
			float fadeTime = colors.fadeDuration;
			float elapsedTime = 0f;
			while (elapsedTime < fadeTime)
			{
				elapsedTime += Time.unscaledDeltaTime;
				yield return null;
			}
			DoStateTransition(currentSelectionState, false);
		}
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ToggleTransition
		{
			None,
			Fade
		}

		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleTransition toggleTransition = ToggleTransition.Fade;

		public Graphic graphic;

		[SerializeField]
		private ToggleGroup m_Group;

		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField]
		private bool m_IsOn;

		public ToggleGroup group
		{
			get
			{
				return m_Group;
			}
			set
			{
				SetToggleGroup(value, true);
				PlayEffect(true);
			}
		}

		public bool isOn
		{
			get
			{
				return m_IsOn;
			}
			set
			{
				Set(value, true);
			}
		}

		public void SetIsOnWithoutNotify(bool value)
		{
			Set(value, false);
		}

		private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			if (m_Group != null)
			{
				m_Group.UnregisterToggle(this);
			}
			if (setMemberValue)
			{
				m_Group = newGroup;
			}
			if (newGroup != null && IsActive())
			{
				newGroup.RegisterToggle(this);
				if (isOn)
				{
					newGroup.NotifyToggleOn(this);
				}
			}
		}

		/// In a group, turning on turns the others off, and the last one on stays on unless the group
		/// allows switching off.
		private void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value)
			{
				return;
			}
			m_IsOn = value;
			// This stub checks only that the toggle itself is active. Unity also requires the
			// group to be active and enabled before the group rule applies.
			if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
			{
				m_IsOn = true;
				m_Group.NotifyToggleOn(this, sendCallback);
			}
			PlayEffect(toggleTransition == ToggleTransition.None);
			if (sendCallback)
			{
				onValueChanged.Invoke(m_IsOn);
			}
		}

		private void PlayEffect(bool instant)
		{
			if (graphic == null)
			{
				return;
			}
			graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, instant ? 0f : 0.1f, true);
		}

		protected override void Start()
		{
			PlayEffect(true);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(m_Group, false);
			PlayEffect(true);
		}

		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		private void InternalToggle()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			InternalToggle();
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField]
		private bool m_AllowSwitchOff;

		private readonly List<Toggle> toggles = new List<Toggle>();

		public bool allowSwitchOff
		{
			get
			{
				return m_AllowSwitchOff;
			}
			set
			{
				m_AllowSwitchOff = value;
			}
		}

		/// <summary>
		/// A toggle that was never registered is passed over without complaint in this stub.
		/// Unity's ToggleGroup throws an ArgumentException when the toggle is not part of the
		/// group.
		/// </summary>
		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
		{
			foreach (Toggle other in toggles.ToArray())
			{
				if (other == toggle)
				{
					continue;
				}
				if (sendCallback)
				{
					other.isOn = false;
				}
				else
				{
					other.SetIsOnWithoutNotify(false);
				}
			}
		}

		public void UnregisterToggle(Toggle toggle)
		{
			toggles.Remove(toggle);
		}

		public void RegisterToggle(Toggle toggle)
		{
			if (!toggles.Contains(toggle))
			{
				toggles.Add(toggle);
			}
		}

		public bool AnyTogglesOn()
		{
			return toggles.Exists(x => x.isOn);
		}

		public IEnumerable<Toggle> ActiveToggles()
		{
			return toggles.FindAll(x => x.isOn);
		}

		public Toggle GetFirstActiveToggle()
		{
			return toggles.Find(x => x.isOn);
		}

		public void SetAllTogglesOff(bool sendCallback = true)
		{
			bool oldAllowSwitchOff = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach (Toggle toggle in toggles.ToArray())
			{
				if (sendCallback)
				{
					toggle.isOn = false;
				}
				else
				{
					toggle.SetIsOnWithoutNotify(false);
				}
			}
			m_AllowSwitchOff = oldAllowSwitchOff;
		}
	}

	/// Helpers for the controls that move a handle along one axis of their parent rect.
	internal static class AxisUtil
	{
		public static float Get(Vector2 v, int axis)
		{
			return axis == 0 ? v.x : v.y;
		}

		public static Vector2 With(Vector2 v, int axis, float value)
		{
			if (axis == 0)
			{
				v.x = value;
			}
			else
			{
				v.y = value;
			}
			return v;
		}

		/// Where the pointer lies along the axis of the container, from 0 at its start to 1 at its end.
		public static bool PointerFraction(RectTransform container, PointerEventData eventData, Camera cam, int axis, out float fraction)
		{
			fraction = 0f;
			Vector2 local;
			if (container == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(container, eventData.position, cam, out local))
			{
				return false;
			}
			Rect r = container.rect;
			float size = Get(r.size, axis);
			if (size <= 0f)
			{
				return false;
			}
			fraction = Mathf.Clamp01((Get(local, axis) - Get(r.min, axis)) / size);
			return true;
		}
	}

	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		private RectTransform m_FillRect;

		[SerializeField]
		private RectTransform m_HandleRect;

		[SerializeField]
		private Direction m_Direction;

		[SerializeField]
		private float m_MinValue;

		[SerializeField]
		private float m_MaxValue = 1f;

		[SerializeField]
		private bool m_WholeNumbers;

		[SerializeField]
		protected float m_Value;

		[SerializeField]
		private SliderEvent m_OnValueChanged = new SliderEvent();

		public RectTransform fillRect
		{
			get
			{
				return m_FillRect;
			}
			set
			{
				m_FillRect = value;
				UpdateVisuals();
			}
		}

		public RectTransform handleRect
		{
			get
			{
				return m_HandleRect;
			}
			set
			{
				m_HandleRect = value;
				UpdateVisuals();
			}
		}

		public Direction direction
		{
			get
			{
				return m_Direction;
			}
			set
			{
				m_Direction = value;
				UpdateVisuals();
			}
		}

		public float minValue
		{
			get
			{
				return m_MinValue;
			}
			set
			{
				m_MinValue = value;
				Set(m_Value, true);
				UpdateVisuals();
			}
		}

		public float maxValue
		{
			get
			{
				return m_MaxValue;
			}
			set
			{
				m_MaxValue = value;
				Set(m_Value, true);
				UpdateVisuals();
			}
		}

		public bool wholeNumbers
		{
			get
			{
				return m_WholeNumbers;
			}
			set
			{
				m_WholeNumbers = value;
				Set(m_Value, true);
				UpdateVisuals();
			}
		}

		public virtual float value
		{
			get
			{
				return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value;
			}
			set
			{
				Set(value, true);
			}
		}

		public float normalizedValue
		{
			get
			{
				if (Mathf.Approximately(minValue, maxValue))
				{
					return 0f;
				}
				return Mathf.InverseLerp(minValue, maxValue, value);
			}
			set
			{
				this.value = Mathf.Lerp(minValue, maxValue, value);
			}
		}

		public SliderEvent onValueChanged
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

		private int axis => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1;

		private bool reverseValue => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

		public virtual void SetValueWithoutNotify(float input)
		{
			Set(input, false);
		}

		private float ClampValue(float input)
		{
			float newValue = Mathf.Clamp(input, minValue, maxValue);
			if (wholeNumbers)
			{
				newValue = Mathf.Round(newValue);
			}
			return newValue;
		}

		protected virtual void Set(float input, bool sendCallback)
		{
			float newValue = ClampValue(input);
			if (m_Value == newValue)
			{
				return;
			}
			m_Value = newValue;
			UpdateVisuals();
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(newValue);
			}
		}

		/// Stretches the fill rect up to the value and puts the handle there.
		private void UpdateVisuals()
		{
			float n = normalizedValue;
			if (m_FillRect != null)
			{
				Vector2 anchorMin = Vector2.zero;
				Vector2 anchorMax = Vector2.one;
				if (reverseValue)
				{
					anchorMin = AxisUtil.With(anchorMin, axis, 1f - n);
				}
				else
				{
					anchorMax = AxisUtil.With(anchorMax, axis, n);
				}
				m_FillRect.anchorMin = anchorMin;
				m_FillRect.anchorMax = anchorMax;
			}
			if (m_HandleRect != null)
			{
				float at = reverseValue ? 1f - n : n;
				m_HandleRect.anchorMin = AxisUtil.With(Vector2.zero, axis, at);
				m_HandleRect.anchorMax = AxisUtil.With(Vector2.one, axis, at);
			}
		}

		private void UpdateDrag(PointerEventData eventData, Camera cam)
		{
			RectTransform container = m_HandleRect != null ? m_HandleRect.parent as RectTransform : m_FillRect != null ? m_FillRect.parent as RectTransform : null;
			float fraction;
			if (AxisUtil.PointerFraction(container, eventData, cam, axis, out fraction))
			{
				normalizedValue = reverseValue ? 1f - fraction : fraction;
			}
		}

		private bool MayDrag(PointerEventData eventData)
		{
			return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
		}

		/// <summary>
		/// A press always jumps the value to the pointer here. Unity's Slider keeps the offset when
		/// the press lands on the handle, so grabbing the handle does not move it.
		/// </summary>
		public override void OnPointerDown(PointerEventData eventData)
		{
			if (!MayDrag(eventData))
			{
				return;
			}
			base.OnPointerDown(eventData);
			UpdateDrag(eventData, eventData.pressEventCamera);
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!MayDrag(eventData))
			{
				return;
			}
			UpdateDrag(eventData, eventData.pressEventCamera);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			eventData.useDragThreshold = false;
		}

		/// Moving along the slider's axis steps the value by one (whole numbers) or a tenth of the range.
		public override void OnMove(AxisEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
			{
				base.OnMove(eventData);
				return;
			}
			float step = wholeNumbers ? 1f : (maxValue - minValue) * 0.1f;
			bool horizontal = eventData.moveDir == MoveDirection.Left || eventData.moveDir == MoveDirection.Right;
			if (eventData.moveDir == MoveDirection.None || horizontal != (axis == 0))
			{
				base.OnMove(eventData);
				return;
			}
			bool increase = eventData.moveDir == MoveDirection.Right || eventData.moveDir == MoveDirection.Up;
			if (reverseValue)
			{
				increase = !increase;
			}
			Set(value + (increase ? step : -step), true);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Set(m_Value, false);
			UpdateVisuals();
		}
	}

	public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		private RectTransform m_HandleRect;

		[SerializeField]
		private Direction m_Direction;

		[SerializeField]
		private float m_Value;

		[SerializeField]
		private float m_Size = 0.2f;

		[SerializeField]
		private int m_NumberOfSteps;

		[SerializeField]
		private ScrollEvent m_OnValueChanged = new ScrollEvent();

		public RectTransform handleRect
		{
			get
			{
				return m_HandleRect;
			}
			set
			{
				m_HandleRect = value;
				UpdateVisuals();
			}
		}

		public Direction direction
		{
			get
			{
				return m_Direction;
			}
			set
			{
				m_Direction = value;
				UpdateVisuals();
			}
		}

		/// Between 0 and 1, rounded to the steps when there are more than one.
		public float value
		{
			get
			{
				float v = m_Value;
				if (m_NumberOfSteps > 1)
				{
					v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
				}
				return v;
			}
			set
			{
				Set(value, true);
			}
		}

		/// The share of the track the handle covers.
		public float size
		{
			get
			{
				return m_Size;
			}
			set
			{
				m_Size = Mathf.Clamp01(value);
				UpdateVisuals();
			}
		}

		public int numberOfSteps
		{
			get
			{
				return m_NumberOfSteps;
			}
			set
			{
				m_NumberOfSteps = value;
				Set(m_Value, true);
				UpdateVisuals();
			}
		}

		public ScrollEvent onValueChanged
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

		private int axis => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1;

		private bool reverseValue => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

		public virtual void SetValueWithoutNotify(float input)
		{
			Set(input, false);
		}

		private void Set(float input, bool sendCallback)
		{
			float currentValue = m_Value;
			m_Value = Mathf.Clamp01(input);
			if (currentValue == value)
			{
				return;
			}
			UpdateVisuals();
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(value);
			}
		}

		private void UpdateVisuals()
		{
			if (m_HandleRect == null)
			{
				return;
			}
			float movement = Mathf.Clamp01(value) * (1f - size);
			float start = reverseValue ? 1f - movement - size : movement;
			m_HandleRect.anchorMin = AxisUtil.With(Vector2.zero, axis, start);
			m_HandleRect.anchorMax = AxisUtil.With(Vector2.one, axis, start + size);
		}

		private bool MayDrag(PointerEventData eventData)
		{
			return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
		}

		private void UpdateDrag(PointerEventData eventData)
		{
			if (!MayDrag(eventData) || m_HandleRect == null)
			{
				return;
			}
			float fraction;
			if (AxisUtil.PointerFraction(m_HandleRect.parent as RectTransform, eventData, eventData.pressEventCamera, axis, out fraction))
			{
				float track = 1f - size;
				float v = track <= 0f ? 0f : Mathf.Clamp01((fraction - size * 0.5f) / track);
				value = reverseValue ? 1f - v : v;
			}
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			UpdateDrag(eventData);
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			UpdateDrag(eventData);
		}

		/// <summary>
		/// A press anywhere on the track jumps the value straight to the pointer in this stub.
		/// Unity's Scrollbar keeps the handle offset when the press is on the handle. Outside the
		/// handle, Unity repeatedly steps the value toward the pointer while the press is held.
		/// </summary>
		public override void OnPointerDown(PointerEventData eventData)
		{
			if (!MayDrag(eventData))
			{
				return;
			}
			base.OnPointerDown(eventData);
			UpdateDrag(eventData);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			eventData.useDragThreshold = false;
		}

		/// Moving along the bar's axis steps the value by a tenth (or one step).
		public override void OnMove(AxisEventData eventData)
		{
			bool horizontal = eventData.moveDir == MoveDirection.Left || eventData.moveDir == MoveDirection.Right;
			if (!IsActive() || !IsInteractable() || eventData.moveDir == MoveDirection.None || horizontal != (axis == 0))
			{
				base.OnMove(eventData);
				return;
			}
			float step = m_NumberOfSteps > 1 ? 1f / (m_NumberOfSteps - 1) : 0.1f;
			bool increase = eventData.moveDir == MoveDirection.Right || eventData.moveDir == MoveDirection.Up;
			if (reverseValue)
			{
				increase = !increase;
			}
			Set(Mathf.Clamp01(value + (increase ? step : -step)), true);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Set(m_Value, false);
			UpdateVisuals();
		}
	}

	public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField]
			private string m_Text;

			[SerializeField]
			private Sprite m_Image;

			public OptionData()
			{
			}

			public OptionData(string text)
			{
				m_Text = text;
			}

			public OptionData(Sprite image)
			{
				m_Image = image;
			}

			public OptionData(string text, Sprite image)
			{
				m_Text = text;
				m_Image = image;
			}

			public string text
			{
				get
				{
					return m_Text;
				}
				set
				{
					m_Text = value;
				}
			}

			public Sprite image
			{
				get
				{
					return m_Image;
				}
				set
				{
					m_Image = value;
				}
			}
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		[SerializeField]
		private Text m_CaptionText;

		[SerializeField]
		private Image m_CaptionImage;

		[SerializeField]
		private int m_Value;

		[SerializeField]
		private List<OptionData> m_Options = new List<OptionData>();

		[SerializeField]
		private DropdownEvent m_OnValueChanged = new DropdownEvent();

		private bool expanded;

		public Text captionText
		{
			get
			{
				return m_CaptionText;
			}
			set
			{
				m_CaptionText = value;
				RefreshShownValue();
			}
		}

		public Image captionImage
		{
			get
			{
				return m_CaptionImage;
			}
			set
			{
				m_CaptionImage = value;
				RefreshShownValue();
			}
		}

		public List<OptionData> options
		{
			get
			{
				return m_Options;
			}
			set
			{
				m_Options = value;
				RefreshShownValue();
			}
		}

		public DropdownEvent onValueChanged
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

		/// The chosen option's index, clamped to the options.
		public int value
		{
			get
			{
				return m_Value;
			}
			set
			{
				Set(value, true);
			}
		}

		public bool IsExpanded => expanded;

		public void SetValueWithoutNotify(int input)
		{
			Set(input, false);
		}

		private void Set(int input, bool sendCallback)
		{
			int newValue = Mathf.Clamp(input, 0, Mathf.Max(0, options.Count - 1));
			if (m_Value == newValue)
			{
				return;
			}
			m_Value = newValue;
			RefreshShownValue();
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		/// Shows the chosen option in the caption.
		public void RefreshShownValue()
		{
			OptionData data = m_Value >= 0 && m_Value < options.Count ? options[m_Value] : new OptionData();
			if (m_CaptionText != null)
			{
				m_CaptionText.text = data.text ?? string.Empty;
			}
			if (m_CaptionImage != null)
			{
				m_CaptionImage.sprite = data.image;
				m_CaptionImage.enabled = data.image != null;
			}
		}

		public void AddOptions(List<OptionData> options)
		{
			this.options.AddRange(options);
			RefreshShownValue();
		}

		public void AddOptions(List<string> options)
		{
			foreach (string option in options)
			{
				this.options.Add(new OptionData(option));
			}
			RefreshShownValue();
		}

		public void AddOptions(List<Sprite> options)
		{
			foreach (Sprite option in options)
			{
				this.options.Add(new OptionData(option));
			}
			RefreshShownValue();
		}

		public void ClearOptions()
		{
			options.Clear();
			m_Value = 0;
			RefreshShownValue();
		}

		/// Opens the list; there is no list to draw, so it only records that it is open.
		public void Show()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			expanded = true;
		}

		public void Hide()
		{
			expanded = false;
		}

		protected override void Start()
		{
			base.Start();
			RefreshShownValue();
		}

		protected override void OnDisable()
		{
			Hide();
			base.OnDisable();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			Show();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			Show();
		}

		public virtual void OnCancel(BaseEventData eventData)
		{
			Hide();
		}
	}

	/// A text field. Text set from code is cut to the character limit and kept to the content type's
	/// characters; typing is not simulated.
	public class InputField : Selectable, IUpdateSelectedHandler, IPointerClickHandler, ISubmitHandler
	{
		public enum ContentType
		{
			Standard,
			Autocorrected,
			IntegerNumber,
			DecimalNumber,
			Alphanumeric,
			Name,
			EmailAddress,
			Password,
			Pin,
			Custom
		}

		public enum LineType
		{
			SingleLine,
			MultiLineSubmit,
			MultiLineNewline
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField]
		protected Text m_TextComponent;

		[SerializeField]
		protected Graphic m_Placeholder;

		[SerializeField]
		private ContentType m_ContentType;

		[SerializeField]
		private LineType m_LineType;

		[SerializeField]
		private int m_CharacterLimit;

		[SerializeField]
		private SubmitEvent m_OnEndEdit = new SubmitEvent();

		[SerializeField]
		private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		[SerializeField]
		protected string m_Text = string.Empty;

		private bool focused;

		public Text textComponent
		{
			get
			{
				return m_TextComponent;
			}
			set
			{
				m_TextComponent = value;
				UpdateLabel();
			}
		}

		public Graphic placeholder
		{
			get
			{
				return m_Placeholder;
			}
			set
			{
				m_Placeholder = value;
				UpdateLabel();
			}
		}

		public ContentType contentType
		{
			get
			{
				return m_ContentType;
			}
			set
			{
				m_ContentType = value;
			}
		}

		public LineType lineType
		{
			get
			{
				return m_LineType;
			}
			set
			{
				m_LineType = value;
			}
		}

		public bool multiLine => m_LineType != LineType.SingleLine;

		public int characterLimit
		{
			get
			{
				return m_CharacterLimit;
			}
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				SetText(m_Text, true);
			}
		}

		public SubmitEvent onEndEdit
		{
			get
			{
				return m_OnEndEdit;
			}
			set
			{
				m_OnEndEdit = value;
			}
		}

		public OnChangeEvent onValueChanged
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

		public string text
		{
			get
			{
				return m_Text;
			}
			set
			{
				SetText(value, true);
			}
		}

		public bool isFocused => focused;

		public int caretPosition { get; set; }

		public void SetTextWithoutNotify(string input)
		{
			SetText(input, false);
		}

		private void SetText(string value, bool sendCallback)
		{
			string input = value ?? string.Empty;
			if (!multiLine)
			{
				input = input.Replace("\r", string.Empty).Replace("\n", string.Empty);
			}
			if (m_ContentType == ContentType.IntegerNumber || m_ContentType == ContentType.DecimalNumber || m_ContentType == ContentType.Alphanumeric || m_ContentType == ContentType.Pin)
			{
				System.Text.StringBuilder kept = new System.Text.StringBuilder();
				foreach (char c in input)
				{
					char result = Validate(kept.ToString(), c);
					if (result != '\0')
					{
						kept.Append(result);
					}
				}
				input = kept.ToString();
			}
			if (m_CharacterLimit > 0 && input.Length > m_CharacterLimit)
			{
				input = input.Substring(0, m_CharacterLimit);
			}
			if (m_Text == input)
			{
				return;
			}
			m_Text = input;
			caretPosition = Mathf.Min(caretPosition, m_Text.Length);
			UpdateLabel();
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		/// The character as the content type allows it, or '\0' to drop it.
		private char Validate(string soFar, char c)
		{
			switch (m_ContentType)
			{
				case ContentType.IntegerNumber:
				case ContentType.Pin:
					if (char.IsDigit(c) || (c == '-' && soFar.Length == 0 && m_ContentType == ContentType.IntegerNumber))
					{
						return c;
					}
					return '\0';
				case ContentType.DecimalNumber:
					if (char.IsDigit(c) || (c == '-' && soFar.Length == 0) || (c == '.' && soFar.IndexOf('.') < 0))
					{
						return c;
					}
					return '\0';
				// char.IsLetterOrDigit also accepts non-ASCII letters and digits. Unity's
				// alphanumeric check allows only the ASCII letters and digits.
				case ContentType.Alphanumeric:
					return char.IsLetterOrDigit(c) ? c : '\0';
				// Name and EmailAddress fall through to here and keep every character. Unity
				// applies its own name and email validation to those content types.
				default:
					return c;
			}
		}

		private void UpdateLabel()
		{
			if (m_TextComponent != null)
			{
				m_TextComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? new string('*', m_Text.Length) : m_Text;
			}
			if (m_Placeholder != null)
			{
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
			}
		}

		/// <summary>
		/// Focus is taken at once in this stub, so isFocused is true as soon as this returns. Unity
		/// only flags the field and activates it on a later update.
		/// </summary>
		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			focused = true;
			caretPosition = m_Text.Length;
		}

		/// Leaving the field ends the edit.
		public void DeactivateInputField()
		{
			if (!focused)
			{
				return;
			}
			focused = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			if (focused)
			{
				DeactivateInputField();
			}
			else
			{
				ActivateInputField();
			}
		}

		public virtual void OnUpdateSelected(BaseEventData eventData)
		{
			if (focused)
			{
				eventData.Use();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateLabel();
		}

		protected override void OnDisable()
		{
			focused = false;
			base.OnDisable();
		}
	}
}
