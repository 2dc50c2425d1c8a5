/*
 * Lets the player pick a set number of ingredients from a list, as one step of the reward
 * selection window. The first SetData copies the candidate ids and clears earlier picks. The
 * second SetData, given the level info, caps the required count, fills the list and hooks up
 * controller handling. Each row's click callback toggles its id in PickedIngredients and returns
 * whether the id is now picked, and the row redraws itself from that answer. After every change
 * the count label and both buttons are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Configuration;
using CS.GUI;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Pizza.GUI
{
    public class IngredientsRewardPanel : MonoBehaviour, IRewardSelectionPanel
    {
        [SerializeField]
        private TMP_Text selectedNumLabel;

        [SerializeField]
        private TMP_Text toSelectNumLabel;

        [SerializeField]
        private IngredientsList ingredientsList;

        [SerializeField]
        private Button nextButton;

        [SerializeField]
        private Button confirmButton;
        [SerializeField]
        protected GUIJoystickScrollViewUpdater scrollTracker;

        /// <summary>
        /// Copied in the first SetData, so later changes to the caller's list do not reach the
        /// panel; the second SetData reads it to size the count and fill the rows.
        /// </summary>
        private List<int> ingredientsToPickFrom = new List<int>();
        /// <summary>
        /// Stays 0 until the second SetData runs, so RewardsSelected is true for an empty pick
        /// before then.
        /// </summary>
        private int ingredientsToUnlockCount;

        [Serializable]
        private class IngredientsList : UIContentPanel<IngredientsRewardPanel, RewardSelectionIngredient, int>
        {
            protected override void SetData(RewardSelectionIngredient uiElement, int dataElement)
            {
                // The callback's return value decides how the row draws; when the limit is already
                // reached, PickIngredient adds nothing and the row stays unselected.
                uiElement.Init(dataElement, delegate(int a)
                {
                    if (parentBehaviour.PickedIngredients.Contains(a))
                    {
                        parentBehaviour.UnpickIngredient(a);
                    }
                    else
                    {
                        parentBehaviour.PickIngredient(a);
                    }
                    return parentBehaviour.PickedIngredients.Contains(a);
                });
            }
        }

        public List<int> PickedIngredients { get; private set; } = new List<int>();

        public static event Action Showed;

        /// <summary>
        /// Needs an exact match with the capped count, not a minimum.
        /// </summary>
        public bool RewardsSelected => PickedIngredients.Count == ingredientsToUnlockCount;

        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                scrollTracker.Update(ingredientsList.DisplayedElements.Select(x => x.background.gameObject), false);
            }
        }

        private void OnDisable()
        {
            // Pairs with the subscription made in the second SetData.
            Game.Input.OnControllerChanged -= this.MeOnOnControllerChanged;
        }

        public void SetData(List<int> ingredientsToPickFrom)
        {
            this.ingredientsToPickFrom = new List<int>(ingredientsToPickFrom);
            PickedIngredients.Clear();
        }

        public void SetData(PrestigeLevelInfo levelInfo)
        {
            // Capped by how many candidates exist: IngredientsToUnlock 3 with 2 candidates gives a
            // count of 2, so the step can still be completed.
            ingredientsToUnlockCount = Mathf.Min(levelInfo.IngredientsToUnlock, ingredientsToPickFrom.Count);
            toSelectNumLabel.SetText(" / " + ingredientsToUnlockCount, true);
            ingredientsList.UpdateView(ingredientsToPickFrom);
            RefreshAfterIngredient();

            Game.Input.OnControllerChanged += this.MeOnOnControllerChanged;

            if (Game.Input.JoystickControl)
            {
                // Navigation and focus are set one frame later, after UpdateView has built the
                // rows, and the first row gets focus.
                Game.Coroutines.StartWaitForNextFrame(() =>
                {
                    ingredientsList.DisplayedElements.Select(x => x.SelectionButton).SetAutoNavigation(true);
                    EventSystem.current.SetSelectedGameObject(ingredientsList.DisplayedElements[0].SelectionButton.gameObject);
                });
            }

            // Static, so it fires for every instance of this panel.
            Showed?.Invoke();
        }

        private void MeOnOnControllerChanged(ControllerType type)
        {
            if (type == ControllerType.Joystick)
            {
                ingredientsList.DisplayedElements.Select(x => x.SelectionButton).SetAutoNavigation(true);
                EventSystem.current.SetSelectedGameObject(ingredientsList.DisplayedElements[0].SelectionButton.gameObject);
            }
        }

        private void PickIngredient(int id)
        {
            // Ignores duplicates and refuses picks once the count is reached, but still refreshes
            // the label and buttons.
            if (!PickedIngredients.Contains(id) && PickedIngredients.Count < ingredientsToUnlockCount)
            {
                PickedIngredients.Add(id);
            }
            RefreshAfterIngredient();
        }

        private void UnpickIngredient(int id)
        {
            PickedIngredients.Remove(id);
            RefreshAfterIngredient();
        }

        private void RefreshAfterIngredient()
        {
            selectedNumLabel.SetText(PickedIngredients.Count.ToString(), true);

            // Both buttons open only at the exact count; with a count of 2 they unlock on the
            // second pick and lock again after any unpick.
            nextButton.interactable = PickedIngredients.Count == ingredientsToUnlockCount;
            confirmButton.interactable = PickedIngredients.Count == ingredientsToUnlockCount;
        }
    }
}
