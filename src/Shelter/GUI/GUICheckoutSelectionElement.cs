/*
 * Shows one row of the checkout selection list, pairing the dish being checked out with either a
 * faction special order or a quest dish requirement. SetSelectable and SetOccupied are the entry
 * points. Both go through SetData, which stores the target, checkout point and score and computes
 * whether the dish meets the criteria, and then lay out the requirement rows, message, buttons and
 * image. Pressing assign records the choice on the checkout point. The static ChoicesChanged event
 * then makes every enabled row of that point re-pick its own state. SetActive(false) drops all
 * stored references.
 */
using System;
using System.Collections.Generic;
using CS.GUI;
using Shelter.Requirements;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI {
    public class GUICheckoutSelectionElement : MonoBehaviour {
        [SerializeField]
        private Button infoButton;

        [SerializeField]
        private Button assignButton;

        [SerializeField]
        private GameObject requirementMetMessage;

        [SerializeField]
        private GameObject requirementNotMetMessage;

        [SerializeField]
        private Image dishImage;

        [SerializeField]
        private Sprite defaultDishImage;

        [SerializeField]
        private List<GUICheckoutRequirementElement> requirementElements;

        [SerializeField]
        private GUIHighlightableFrame highlightableFrame;

        [SerializeField]
        private Color inactiveColor;

        [SerializeField]
        private GUIOrdersPanelClock clock;

        /// <summary>
        /// Raised after an assign or info click has been handled, passing this row.
        /// </summary>
        public event Action<GUICheckoutSelectionElement> Clicked;

        private FactionOrder order;
        private DishRequirement requirement;
        private Container container;
        private ShelterCheckoutDishScore score;
        private bool doesMeetRequirements;
        private ShelterCheckoutSpawnPoint checkoutPoint;
        /// <summary>
        /// Paired with the requirement so that the same quest requirement can appear in several
        /// rows, and only the row whose number matches the slotted choice becomes occupied.
        /// </summary>
        private int assignmentNumber;

        public bool IsActive {
            get {
                return gameObject.activeSelf;
            }
        }

        /// <summary>
        /// Returns whichever of the two buttons SetCanAssignDish left visible, so callers can focus
        /// or navigate to the button the player can actually press.
        /// </summary>
        public Button ActiveButton {
            get {
                return assignButton.gameObject.activeSelf ? assignButton : infoButton;
            }
        }

        private void Awake() {
            infoButton.onClick.AddListener(ShowInfo);
            assignButton.onClick.AddListener(Assign);
        }

        /// <summary>
        /// Subscribed only while enabled, so hidden rows are not refreshed when a checkout point's
        /// choices change.
        /// </summary>
        private void OnEnable() {
            ShelterCheckoutSpawnPoint.ChoicesChanged += UpdateOnChoiceChange;
        }

        private void OnDisable() {
            ShelterCheckoutSpawnPoint.ChoicesChanged -= UpdateOnChoiceChange;
        }

        /// <summary>
        /// A special order is checked first and wins over a quest requirement. With neither set,
        /// the click does nothing and Clicked is not raised.
        /// </summary>
        private void Assign() {
            if (order != null) {
                checkoutPoint.SetChoices(container, score, new ShelterCheckoutChoices(order));
                Clicked?.Invoke(this);
                return;
            }

            if (requirement != null) {
                checkoutPoint.SetChoices(container, score, new ShelterCheckoutChoices(requirement, assignmentNumber));
                Clicked?.Invoke(this);
            }
        }

        /// <summary>
        /// Opens the checkout info view for the stored order or requirement together with the same
        /// dish score.
        /// </summary>
        private void ShowInfo() {
            if (order != null) {
                LanleTix.TemporalSingleton<GUIShelter>.Me.Checkout.ShowInfo(order, score);
                Clicked?.Invoke(this);
            }

            if (requirement != null) {
                LanleTix.TemporalSingleton<GUIShelter>.Me.Checkout.ShowInfo(requirement, score);
                Clicked?.Invoke(this);
            }
        }

        /// <summary>
        /// Selectable state: rows are built with dontShowMistakes so every criterion reads as met,
        /// no met or not-met message is shown, and the assign button is visible.
        /// </summary>
        public void SetSelectable(FactionOrder order, Container dishContainer, ShelterCheckoutDishScore dishScore, ShelterCheckoutSpawnPoint checkoutPoint) {
            SetData(null, order, dishContainer, dishScore, checkoutPoint);
            GUIShelterCheckout.SetupOrderRequirementsGUI(requirementElements, order, dishScore, true);
            SetRequirementMetMessage(false, false);
            SetCanAssignDish(true);

            // Only recipe-type orders have an image of their own. A missing template also yields
            // null, which SetDishImage turns into the default sprite, greyed out.
            if (order.OrderRequirements.Type == OrderRequirements.RequirementType.Recipe) {
                Recipe recipeTemplate = LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(order.OrderRequirements.RecipeId);
                SetDishImage(recipeTemplate?.image, true);
            } else {
                SetDishImage(null, true);
            }
        }

        /// <summary>
        /// Occupied state: this row's target is the current choice, so rows show the real outcome,
        /// the message reflects doesMeetRequirements as computed by SetData, and the image is the
        /// dish's own recipe in full colour.
        /// </summary>
        public void SetOccupied(FactionOrder order, Container dishContainer, ShelterCheckoutDishScore dishScore, ShelterCheckoutSpawnPoint checkoutPoint) {
            SetData(null, order, dishContainer, dishScore, checkoutPoint);
            GUIShelterCheckout.SetupOrderRequirementsGUI(requirementElements, order, dishScore, false);
            SetRequirementMetMessage(true, doesMeetRequirements);
            SetCanAssignDish(false);
            SetDishImage(dishScore.Recipe.image, false);
        }

        public void SetSelectable(DishRequirement dishReq, Container dishContainer, ShelterCheckoutDishScore dishScore, ShelterCheckoutSpawnPoint checkoutPoint, int assignmentNumber) {
            // Stored before SetData because UpdateOnChoiceChange compares it against the slotted
            // choice.
            this.assignmentNumber = assignmentNumber;
            SetData(dishReq, null, dishContainer, dishScore, checkoutPoint);
            GUIShelterCheckout.SetupQuestRequirementsGUI(requirementElements, dishReq, dishScore, true);
            SetRequirementMetMessage(false, false);
            SetCanAssignDish(true);

            if (dishReq.IsRecipeCriteriaPresent()) {
                SetDishImage(dishReq.AcceptedRecipe.image, true);
            } else {
                SetDishImage(null, true);
            }
        }

        public void SetOccupied(DishRequirement dishReq, Container dishContainer, ShelterCheckoutDishScore dishScore, ShelterCheckoutSpawnPoint checkoutPoint, int assignmentNumber) {
            this.assignmentNumber = assignmentNumber;
            SetData(dishReq, null, dishContainer, dishScore, checkoutPoint);
            GUIShelterCheckout.SetupQuestRequirementsGUI(requirementElements, dishReq, dishScore, false);
            SetRequirementMetMessage(true, doesMeetRequirements);
            SetCanAssignDish(false);
            SetDishImage(dishScore.Recipe.image, false);
        }

        /// <summary>
        /// Exactly one of dishReq and order is expected to be non-null, and the order branch wins
        /// when both are given. It must run before SetRequirementMetMessage, which reads
        /// doesMeetRequirements.
        /// </summary>
        private void SetData(DishRequirement dishReq, FactionOrder order, Container dishContainer, ShelterCheckoutDishScore dishScore, ShelterCheckoutSpawnPoint checkoutPoint) {
            this.order = order;
            requirement = dishReq;
            container = dishContainer;
            score = dishScore;

            if (!(order is null)) {
                doesMeetRequirements = ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(order, dishScore);
                // Only special orders show the clock, which is set from the order; quest rows hide
                // it.
                clock.gameObject.SetActive(true);
                clock.Set(order);
            } else {
                doesMeetRequirements = dishReq.DoesDishMeetRequirement(dishContainer, dishScore);
                clock.gameObject.SetActive(false);
            }
            this.checkoutPoint = checkoutPoint;
        }

        /// <summary>
        /// Clearing the references on hide means a hidden row keeps no order, requirement or
        /// checkout point. Deactivating the object also triggers OnDisable, so the row stops
        /// receiving ChoicesChanged.
        /// </summary>
        public void SetActive(bool b) {
            gameObject.SetActive(b);
            if (!b) {
                checkoutPoint = null;
                score = null;
                requirement = null;
                order = null;
                container = null;
            }
        }

        /// <summary>
        /// Both messages are hidden when active is false; otherwise exactly one of them shows.
        /// </summary>
        private void SetRequirementMetMessage(bool active, bool requirementMet) {
            requirementMetMessage.SetActive(active && requirementMet);
            requirementNotMetMessage.SetActive(active && !requirementMet);
        }

        private void SetCanAssignDish(bool canAssign) {
            infoButton.gameObject.SetActive(!canAssign);
            assignButton.gameObject.SetActive(canAssign);
            // The highlight frame follows the visible button, so mouse hover highlights the right
            // area.
            highlightableFrame.mouseHighlightArea = (RectTransform)(canAssign ? assignButton.transform : infoButton.transform);
        }

        private void SetDishImage(Sprite sprite, bool grayscale) {
            dishImage.sprite = sprite == null
                ? defaultDishImage
                : sprite;
            // Selectable rows are tinted with inactiveColor. Occupied rows use white, which leaves
            // the sprite's colours unchanged.
            dishImage.color = grayscale ? inactiveColor : Color.white;
        }

        /// <summary>
        /// Ignores events from other checkout points. The row becomes occupied when the slotted
        /// choice's special order is this row's order, or when its quest requirement is this row's
        /// requirement by reference and the assignment numbers match. Any other choice returns the
        /// row to selectable.
        /// </summary>
        private void UpdateOnChoiceChange(ShelterCheckoutSpawnPoint checkoutPoint) {
            if (this.checkoutPoint != checkoutPoint) {
                return;
            }

            if (order != null && checkoutPoint.CurrentlySlottedDish.CheckoutChoices.SpecialOrder == order) {
                SetOccupied(order, container, score, checkoutPoint);
                return;
            }

            if (requirement != null && (object)checkoutPoint.CurrentlySlottedDish.CheckoutChoices.QuestRequirement == requirement && checkoutPoint.CurrentlySlottedDish.CheckoutChoices.AssignmentNumber == assignmentNumber) {
                SetOccupied(requirement, container, score, checkoutPoint, assignmentNumber);
                return;
            }

            if (order != null) {
                SetSelectable(order, container, score, checkoutPoint);
                return;
            }

            SetSelectable(requirement, container, score, checkoutPoint, assignmentNumber);
        }
    }
}
