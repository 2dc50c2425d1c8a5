/*
 * World map button for one location, identified by a locationId set in the inspector. Non-joystick
 * clicks and external calls to ButtonOnClick raise Clicked. Pointer events drive the hover
 * indicator and IsSelected, and with a joystick so do the select, deselect and update-selected
 * events. Both reflect only interactable buttons. UpdateState decides interactability from its
 * argument and the lore service's unlock state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Shelter.GUI
{
	public class GUIWorldMapLocationButton : MonoBehaviour,
		IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IUpdateSelectedHandler
	{
		[SerializeField] private Button button = null;
		[SerializeField] private int locationId = 0;
		[SerializeField] private GUICampHover hoverIndicator = null;

		public event System.Action<GUIWorldMapLocationButton> Clicked;

		public int LocationId => locationId;

		public Button Button => button;

		public bool IsSelected { get; private set; }

		protected void Awake() { Button.onClick.AddListener(ButtonOnClickMouse); }

		/// <summary>
		/// Joystick presses are ignored here, so joystick activation has to come through the public
		/// ButtonOnClick.
		/// </summary>
		private void ButtonOnClickMouse() { if (Game.Input.CurrentController.type != Rewired.ControllerType.Joystick) { ButtonOnClick(); } }

		public void ButtonOnClick() { Clicked?.Invoke(this); }

		/// <summary>
		/// Clears the hover so it is not still lit when the button is shown again.
		/// </summary>
		protected void OnDisable() { hoverIndicator.SetHovered(false); }

		/// <summary>
		/// The button is interactable only when the argument is true and the location is unlocked.
		/// </summary>
		public void UpdateState(bool isReadOnly) { Button.interactable = isReadOnly && Game.CurrentShelterGameService.Lore.IsLocationUnlocked(locationId); }

		/// <summary>
		/// Hover and IsSelected follow interactability, so a locked location never shows as
		/// hovered.
		/// </summary>
		public void OnPointerEnter(PointerEventData eventData) { hoverIndicator.SetHovered(Button.interactable); IsSelected = Button.interactable; }

		public void OnPointerExit(PointerEventData eventData) { hoverIndicator.SetHovered(false); IsSelected = false; }

		/// <summary>
		/// Only under joystick control, so mouse hovering alone drives the state otherwise.
		/// </summary>
		public void OnSelect(BaseEventData eventData) { if (Game.Input.JoystickControl) { hoverIndicator.SetHovered(Button.interactable); IsSelected = Button.interactable; } }

		public void OnDeselect(BaseEventData eventData) { if (Game.Input.JoystickControl) { hoverIndicator.SetHovered(false); IsSelected = false; } }

		/// <summary>
		/// Runs every frame while the button is selected, so a change in interactability shows
		/// without reselecting.
		/// </summary>
		public void OnUpdateSelected(BaseEventData eventData) { if (Game.Input.JoystickControl) { hoverIndicator.SetHovered((Button).interactable); IsSelected = button.interactable; } }
	}
}
