/*
 * Window that explains how a dish scored against a special order, a quest requirement or a
 * faction, listing above the score details only the criteria the dish failed. Opening it
 * subscribes to controller changes, and closing it unsubscribes. With a joystick, it stores the
 * current UI selection, turns the mistake images into a navigable set and selects the first one;
 * on close, or when the player returns to mouse or keyboard, it restores that selection. The back
 * button or back input returns to the selection panels through GUIShelterCheckout.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using LanleTix;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Shelter.Requirements;

namespace Shelter.GUI {
    public class GUIShelterCheckoutInfo : GUIGenericWindow {
        [Header("Checkout Info")]
        [SerializeField]
        private GameObject requirementsObject;

        [SerializeField]
        private List<GUICheckoutRequirementElement> requirementElements;

        [SerializeField]
        private GUIDishScoreDetails guiDishDetails;

        [SerializeField]
        private Button backButton;

        private GameObject previousSelectedGameObject;

        protected override bool ShouldHideCursorForJoystick => true;

        public void Awake() {
            backButton.onClick.AddListener(Return);
        }

        /// <summary>
        /// Called each frame by GUIShelterCheckout while this window is open. Under joystick
        /// control, the taste info panel is moved to the current highlight every frame.
        /// </summary>
        public void HandleInput() {
            if (ShelterInputUtils.BackOrClose()) {
                Return();
            }

            if (Game.Input.JoystickControl) {
                guiDishDetails.Mistakes.JoystickTasteInfoPanelPosition = guiDishDetails.Mistakes.HighlightPosition;
            }
        }

        private void Return() {
            LanleTix.TemporalSingleton<GUIShelter>.Me.Checkout.ShowSelection();
        }

        public void OpenWindow(FactionOrder order, ShelterCheckoutDishScore dishScore) {
            // A dish that meets the order hides the requirements block. Otherwise the rows are
            // built with skipValid so only failed criteria appear, and mistakes are shown.
            if (ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(order, dishScore)) {
                requirementsObject.SetActive(false);
            } else {
                GUIShelterCheckout.SetupOrderRequirementsGUI(requirementElements, order, dishScore, false, true);
                requirementsObject.SetActive(true);
            }

            guiDishDetails.SetData(dishScore, order.Faction, null, order);
            OpenWindow();
        }

        public void OpenWindow(FactionQuestRequirement quest, ShelterCheckoutDishScore dishScore) {
            GUIShelterCheckout.SetupQuestRequirementsGUI(requirementElements, quest as DishRequirement, dishScore, false, true);
            // The block is shown only if at least one failed criterion left a row active.
            requirementsObject.SetActive(requirementElements.Any(x => x.gameObject.activeSelf));
            guiDishDetails.SetData(dishScore, quest.Owner.Faction, quest as DishRequirement, null);
            OpenWindow();
        }

        public void OpenWindow(ShelterCheckoutDishScore dishScore, ShelterFaction faction) {
            requirementsObject.SetActive(false);
            guiDishDetails.SetData(dishScore, faction, null, null);
            OpenWindow();
        }

        public override void OpenWindow() {
            base.OpenWindow();
            // Subscribed while open, so a controller switch during the view rebuilds or clears the
            // joystick setup.
            Game.Input.OnControllerChanged += InputOnOnControllerChanged;
        }

        public override void CloseWindow() {
            base.CloseWindow();
            Game.Input.OnControllerChanged -= InputOnOnControllerChanged;
        }

        private void InputOnOnControllerChanged(ControllerType controllerType) {
            CheckCursor(ShouldHideCursorForJoystick);

            switch (controllerType) {
                case ControllerType.Mouse:
                case ControllerType.Keyboard:
                    ClearJoystickSetup();
                    break;
                case ControllerType.Joystick:
                case ControllerType.Custom:
                    CreateJoystickSetup();
                    break;
            }
        }

        protected override void OnWindowOpened() {
            base.OnWindowOpened();

            if (Game.Input.JoystickControl) {
                CreateJoystickSetup();
            }
        }

        private void CreateJoystickSetup() {
            // Saved so ClearJoystickSetup can restore the focus that was selected before this
            // window took over.
            previousSelectedGameObject = EventSystem.current.currentSelectedGameObject;
            guiDishDetails.Mistakes.AllowInternalInputHandle = true;
            guiDishDetails.Mistakes.ShowInfo();

            // The order of the list sets the navigation order: taste, then technical, then
            // temperature images. Selecting index 0 requires at least one image.
            IEnumerable<Selectable> tasteSelectables = guiDishDetails.Mistakes.TasteImages.Select(value => (Selectable)value);
            IEnumerable<Selectable> technicalSelectables = guiDishDetails.Mistakes.TechnicalImages.Select(value => (Selectable)value);
            IEnumerable<Selectable> temperatureSelectables = guiDishDetails.Mistakes.TemperatureImages.Select(value => (Selectable)value);

            List<Selectable> selectables = new List<Selectable>();
            selectables.AddRange(tasteSelectables);
            selectables.AddRange(technicalSelectables);
            selectables.AddRange(temperatureSelectables);
            
            UpdateShopElementsNavigation(selectables);
            SetFirstElementAsActive(selectables);
        }

        private void UpdateShopElementsNavigation(IReadOnlyList<Selectable> selectables) {
            selectables.SetAutoNavigation(false, false);
        }

        private void SetFirstElementAsActive(IReadOnlyList<Selectable> selectables) {
            selectables[0].Select();
        }

        /// <summary>
        /// Clearing on close restores the earlier selection and hides the mistake info, even when
        /// no joystick was used.
        /// </summary>
        protected override void OnWindowClosed() {
            base.OnWindowClosed();
            ClearJoystickSetup();
        }

        private void ClearJoystickSetup() {
            EventSystem.current.SetSelectedGameObject(previousSelectedGameObject);
            guiDishDetails.Mistakes.AllowInternalInputHandle = false;
            guiDishDetails.Mistakes.HideInfo();
        }
    }
}
