/*
 * Abstract world map faction button that finds its faction lazily from a serialized id and decides
 * its own interactability. It tracks IsSelected from mouse hover, or from EventSystem selection
 * when a joystick is in use. Clicks are sent out through the Clicked event: mouse clicks come from
 * the Button, and joystick confirmation comes from the map calling ButtonOnClick.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Shelter.GUI
{
    public abstract class GUIWorldMapFactionButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IUpdateSelectedHandler
    {
        [SerializeField] protected int factionId;

        public event Action<GUIWorldMapFactionButton> Clicked;

        [SerializeField] protected Button button;

        [SerializeField] private GUICampHover hoverIndicator;

        private ShelterFaction faction;

        public int FactionId => factionId;
        /// <summary>
        /// The faction is looked up on first access and cached, so later changes to factionId do
        /// not take effect.
        /// </summary>
        public ShelterFaction Faction => faction ?? (faction = Game.CurrentShelterGameService.FactionsService.GetFaction(factionId));
        public Button Button => button;
        public bool IsSelected { get; private set; }

        protected virtual void Awake()
        {
            Button.onClick.AddListener(ButtonOnClickMouse);
        }

        private void ButtonOnClickMouse()
        {
            // Button clicks are ignored when a joystick is the current controller, because the map
            // raises ButtonOnClick itself for joystick confirmation. Without this check, a
            // joystick submit could fire twice.
            if (Game.Input.CurrentController.type != ControllerType.Joystick)
            {
                ButtonOnClick();
            }
        }

        private void OnDisable()
        {
            hoverIndicator.SetHovered(false);
        }

        public virtual void UpdateState(bool isReadOnly)
        {
            // In normal mode the button is enabled for active, uncompleted factions. In read-only
            // mode it is enabled only when the faction's lore location is unlocked, whether or not
            // the faction is active.
            button.interactable = (!isReadOnly && Faction.IsActive && !Faction.IsCompleted)
                || (isReadOnly && Game.CurrentShelterGameService.Lore.IsLocationUnlocked(Faction.Config.LoreLocationId));
        }

        public void ButtonOnClick()
        {
            Clicked?.Invoke(this);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // IsSelected follows interactability, so hovering a disabled button never makes the
            // map treat it as the target for confirmation.
            hoverIndicator.SetHovered(Button.interactable);
            IsSelected = button.interactable;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            hoverIndicator.SetHovered(false);
            IsSelected = false;
        }

        public void OnSelect(BaseEventData eventData)
        {
            // Selection events change state only under joystick control, so in mouse mode
            // IsSelected comes only from hover.
            if (Game.Input.JoystickControl)
            {
                hoverIndicator.SetHovered(Button.interactable);
                IsSelected = button.interactable;
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if (Game.Input.JoystickControl)
            {
                hoverIndicator.SetHovered(false);
                IsSelected = false;
            }
        }

        public void OnUpdateSelected(BaseEventData eventData)
        {
            if (Game.Input.JoystickControl)
            {
                // This runs while the button stays selected and re-applies the hover state,
                // keeping it in step if interactability changes.
                hoverIndicator.SetHovered(Button.interactable);
                IsSelected = button.interactable;
            }
        }
    }
}
