/*
 * Shows the world map window, which has faction and location buttons, and from it opens either a
 * faction details panel or a lore panel, one click at a time. Button clicks reach
 * TriggerFactionDetails or TriggerLocationDetails, which toggle the matching sub-window. Update
 * gives input to whichever sub-window is open first, then handles joystick selection and
 * confirmation. The map keeps a list of interactable buttons for joystick navigation, rebuilds it
 * whenever the layout may have changed, and remembers the last confirmed button so focus can
 * return to it. Read-only mode sends faction clicks to lore and lets the back input close the
 * whole map.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using UnityEngine.EventSystems;
using LanleTix;
using Shelter.Lore;
using UnityEngine.Serialization;

namespace Shelter.GUI
{
    public class GUIShelterWorldMap : GUIGenericWindow
    {
        [Header("World Map")]
        [SerializeField] private GUIShelterWorldMapFactionDetails factionDetails;
        [SerializeField] private GUIWorldMapLore loreWindow;

        [SerializeField] private List<GUIWorldMapFactionButton> factionButtons;
        public IReadOnlyList<GUIWorldMapFactionButton> FactionButtons => factionButtons;

        [SerializeField] private List<GUIWorldMapLocationButton> locationButtons;
        [SerializeField] private GUIWindowAnimator windowAnimator;
        /// <summary>
        /// Buttons that are currently part of joystick navigation. UpdateShopElementsNavigation
        /// rebuilds it, and the sub-window open/close handlers switch its navigation mode.
        /// </summary>
        List<Button> interactableElements = new List<Button>();

        private bool isReadOnlyMode = false;

        /// <summary>
        /// The last button confirmed with the joystick. SetNavigationElement gives focus back to it
        /// after a sub-window closes. At most one of the pair is non-null, and CloseWindow clears
        /// both.
        /// </summary>
        private GUIWorldMapLocationButton previousLocationSelectedButton;
        private GUIWorldMapFactionButton previousFactionSelectedButton;

        private LoreService LoreService => Game.CurrentShelterGameService.Lore;

        protected override bool ShouldHideCursorForJoystick => true;

        public GUIShelterWorldMapFactionDetails FactionDetails => factionDetails;

        private void Awake()
        {
            // These subscriptions are made once and last for the component's lifetime, unlike the
            // sub-window events, which are added and removed on each open and close.
            foreach (var factionButton in factionButtons)
                factionButton.Clicked += TriggerFactionDetails;

            foreach (var locationButton in locationButtons)
                locationButton.Clicked += TriggerLocationDetails;
        }
        

        private void Start()
        {
            // A map that is inactive when the scene starts is hidden at once, with no hide
            // animation, so it never shows before the first open.
            if (!IsActive)
            {
                windowAnimator.HideInstant();
                base.CloseWindow();
            }
        }

        private void Update()
        {
            if (IsActive)
                CheckCursor(ShouldHideCursorForJoystick);

            // While a sub-window is open it takes all input, and the early return skips joystick
            // selection and the read-only close for that frame. A left click counts only when
            // IsMouseHoveringOverMap reports empty map space, so clicks inside the panel or on a
            // faction button do not close it.
            if (FactionDetails.IsActive)
            {
                if (ShelterInputUtils.BackOrClose()
                    || Game.Input.LeftClick.GetButtonDown() && IsMouseHoveringOverMap())
                {
                    FactionDetails.CloseWindow();
                    UpdateShopElementsNavigation();
                }
                
                return;
            }

            if (loreWindow.IsActive)
            {
                if (ShelterInputUtils.BackOrClose()
                    || Game.Input.LeftClick.GetButtonDown() && IsMouseHoveringOverMap())
                {
                    loreWindow.CloseWindow();
                    UpdateShopElementsNavigation();
                }
                return;
            }

            if (Game.Input.JoystickControl)
            {
                // If nothing is focused, for example after a mouse click cleared the selection,
                // focus goes back to the remembered or first button so the joystick always has a
                // target.
                if (EventSystem.current.currentSelectedGameObject == null)
                {
                    SetNavigationElement();
                }

                if (Game.Input.ShelterWorldMapCaravanAccept.GetButtonDown() && !loreWindow.IsActive && !FactionDetails.IsActive)
                {
                    // IsSelected is set by the buttons' hover and select handlers. A selected
                    // location button wins over a faction button, and the one that was activated
                    // is remembered for the next time focus is restored.
                    var location = locationButtons.FirstOrDefault(value => value.IsSelected);
                    var faction = factionButtons.FirstOrDefault(value => value.IsSelected);
                    if (location != null)
                    {
                        location.ButtonOnClick();
                        previousLocationSelectedButton = location;
                        previousFactionSelectedButton = null;
                    }
                    else if (faction != null)
                    {
                        faction.ButtonOnClick();
                        previousFactionSelectedButton = faction;
                        previousLocationSelectedButton = null;
                    }
                }
            }
            
            // This is reached only when no sub-window is open, so in read-only mode the first back
            // input closes the panel and a second one closes the map.
            if (isReadOnlyMode
                && ShelterInputUtils.BackOrClose())
            {
                CloseWindow();
            }

            
        }

        /// <summary>
        /// Opens the map for interaction: each button recomputes interactability with isReadOnly
        /// false, so faction buttons are enabled only for active, uncompleted factions.
        /// </summary>
        public void OpenDuringSummary()
        {
            isReadOnlyMode = false;

            foreach (var factionButton in factionButtons)
                factionButton.UpdateState(false);

            foreach (var locationButton in locationButtons)
                locationButton.UpdateState(false);

            OpenWindow();
            windowAnimator.PlayShow();
        }

        /// <summary>
        /// Opens the map for browsing: each button recomputes interactability with isReadOnly true,
        /// which for faction buttons depends on whether their lore location is unlocked.
        /// </summary>
        public void OpenReadonly()
        {
            isReadOnlyMode = true;

            foreach (var factionButton in factionButtons)
                factionButton.UpdateState(true);

            foreach (var locationButton in locationButtons)
                locationButton.UpdateState(true);

            OpenWindow();
            windowAnimator.PlayShow();
        }

        public override void OpenWindow()
        {
            // The sub-windows are reset to hidden first, so that a reopened map never shows a
            // panel left over from the last session.
            FactionDetails.CloseInstant();
            loreWindow.CloseInstant();

            // These handlers are removed in CloseWindow, so opens and closes must alternate or the
            // handlers would run more than once per event.
            factionDetails.WindowOpened += FactionDetailsOnWindowOpened;
            factionDetails.WindowClosed += FactionDetailsOnWindowClosed;

            loreWindow.WindowOpened += LoreWindowOnWindowOpened;
            loreWindow.WindowClosed += LoreWindowOnWindowClosed;

            base.OpenWindow();

            // This runs after base.OpenWindow so that the button states set by the caller are
            // reflected in the interactable list and in the first selection.
            UpdateShopElementsNavigation();
        }

        private void FactionDetailsOnWindowOpened()
        {
            // Navigation is turned off on the map buttons while a panel is open, so joystick
            // directions do not move focus to buttons behind it.
            SetNavigationForInteractableElements(Navigation.Mode.None);
        }

        private void FactionDetailsOnWindowClosed()
        {
            UpdateShopElementsNavigation();
        }

        private void LoreWindowOnWindowOpened()
        {
            SetNavigationForInteractableElements(Navigation.Mode.None);
        }

        private void LoreWindowOnWindowClosed()
        {
            // Unlike the faction details close, this only turns navigation back on and does not
            // rebuild the list or move focus.
            SetNavigationForInteractableElements(Navigation.Mode.Explicit);
        }

        private void SetNavigationForInteractableElements(Navigation.Mode mode)
        {
            foreach (var element in interactableElements)
            {
                var selectable = (Selectable)element;
                // Navigation is a struct, so it must be copied, changed and assigned back;
                // changing selectable.navigation.mode directly would not take effect.
                var navigation = selectable.navigation;
                navigation.mode = mode;

                selectable.navigation = navigation;
            }
        }

        public override void CloseWindow()
        {
            // Both sub-windows are closed along with the map, and the remembered selections are
            // cleared so the next open starts from the first interactable button.
            factionDetails.CloseWindow();
            loreWindow.CloseWindow();
            windowAnimator.PlayHide(base.CloseWindow);

            factionDetails.WindowOpened -= FactionDetailsOnWindowOpened;
            factionDetails.WindowClosed -= FactionDetailsOnWindowClosed;

            loreWindow.WindowOpened -= LoreWindowOnWindowOpened;
            loreWindow.WindowClosed -= LoreWindowOnWindowClosed;
            previousFactionSelectedButton = null;
            previousLocationSelectedButton = null;
            base.CloseWindow();
        }

        /// <summary>
        /// Same result as CloseWindow but with no animation, and it does not remove the sub-window
        /// event handlers or clear the remembered selections.
        /// </summary>
        public void CloseInstant()
        {
            factionDetails.CloseInstant();
            loreWindow.CloseInstant();
            windowAnimator.HideInstant();
            base.CloseWindow();
        }

        public void TriggerLocationDetails(GUIWorldMapLocationButton locationButton)
        {
            TriggerLore(locationButton.LocationId);
        }

        private void UpdateShopElementsNavigation()
        {
            // Location buttons are added before faction buttons, so when nothing is remembered the
            // first interactable location gets focus. Disabled, non-interactable or inactive
            // buttons are left out. For example, caravans hidden by their UpdateState never enter
            // navigation.
            interactableElements.Clear();
            interactableElements.AddRange(locationButtons.Where(element => element.Button.interactable && element.isActiveAndEnabled)
                .Select(element => element.Button));

            interactableElements.AddRange(factionButtons.Where(element => element.Button.interactable && element.isActiveAndEnabled)
                .Select(element => element.Button));

            interactableElements.SetAutoNavigation();

            SetNavigationElement();
        }

        private void SetNavigationElement()
        {
            Button buttonToSelect = null;

            // Focus priority is the remembered faction button, then the remembered location
            // button, then the first interactable element. If the list is empty and nothing is
            // remembered, the selection is left as it is.
            if (previousFactionSelectedButton != null)
            {
                previousFactionSelectedButton.Button.Select();
                buttonToSelect = previousFactionSelectedButton.Button;
            }
            else if (previousLocationSelectedButton != null)
            {
                previousLocationSelectedButton.Button.Select();
                buttonToSelect = previousLocationSelectedButton.Button;
            }
            else if (interactableElements.FirstOrDefault() is {} firstElement)
            {
                firstElement.Select();
                buttonToSelect = firstElement;
            }

            if (buttonToSelect != null)
            {
                EventSystem.current.SetSelectedGameObject(buttonToSelect.gameObject);
            }
        }
        
        private void TriggerLore(int locationId)
        {
            // Clicks during the show or hide animation are ignored, so a double click cannot start
            // a second transition.
            if (loreWindow.IsAnimating)
                return;

            // Clicking the location whose lore is already shown closes it. Any other location
            // replaces the lore that is showing.
            if (loreWindow.IsActive && loreWindow.CurrentLore != null
                && loreWindow.CurrentLore.Id == locationId)
            {
                loreWindow.CloseWindow();
                return;
            }
            
            // If no lore is found for the id, nothing opens and the click has no visible effect.
            if (LoreService.TryGetLocationById(locationId, out var locationLore, true))
            {
                loreWindow.OpenWindow(locationLore);
            }
            
        }

        public void TriggerFactionDetails(GUIWorldMapFactionButton factionButton)
        {
            // Buttons of inactive factions do nothing even if they are somehow clicked.
            if (!factionButton.Faction.IsActive)
                return;

            // In read-only mode a faction click shows the lore of the faction's configured
            // location instead of its details, through the same toggle rules as a location click.
            if (isReadOnlyMode)
            {
                TriggerLore(factionButton.Faction.Config.LoreLocationId);
                return;
            }
            
            if (factionDetails.IsAnimating)
                return;

            // This is the same toggle as for lore: clicking the faction already shown closes its
            // details.
            if (factionDetails.IsActive
                && factionDetails.CurrentFaction == factionButton.Faction)
            {
                factionDetails.CloseWindow();
                return;
            }

            ShowFactionDetails(factionButton.Faction);
        }

        public void ShowFactionDetails(ShelterFaction faction)
        {
            FactionDetails.OpenWindow(faction, isReadOnlyMode);
        }

        public void CloseFactionDetails()
        {
            FactionDetails.CloseWindow();
            UpdateShopElementsNavigation();
        }
        
        private bool IsMouseHoveringOverMap()
        {
            // Returns true only when the mouse is over none of these: an open panel, any faction
            // button, or, in read-only mode, any location button. In normal mode, clicks on
            // location buttons therefore still count as map clicks and close an open panel.
            if (FactionDetails.IsActive
                && IsMouseInRect((RectTransform)FactionDetails.transform))
            {
                return false;
            }

            if (loreWindow.IsActive
                && IsMouseInRect((RectTransform)loreWindow.transform))
            {
                return false;
            }
            
            foreach (var factionButton in factionButtons)
            {
                if (IsMouseInRect((RectTransform)factionButton.transform))
                    return false;
            }

            if (isReadOnlyMode)
            {
                foreach (var locationButton in locationButtons)
                {
                    if (IsMouseInRect((RectTransform)locationButton.transform))
                        return false;
                }
            }
            
            return true;
        }

        private bool IsMouseInRect(RectTransform rectTransform)
        {
            // The screen-space mouse position is converted into the rect's local space and tested
            // against its local rect.
            Vector2 mousePos = rectTransform.InverseTransformPoint(Input.mousePosition);
            return rectTransform.rect.Contains(mousePos);
        }
    }
}
