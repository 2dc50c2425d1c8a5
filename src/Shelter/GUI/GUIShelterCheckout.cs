/*
 * Runs the checkout screen for one dish. StartCheckout is a coroutine that stores the checkout
 * point, container and score as ActiveContext, opens the selection panels behind a backdrop, and
 * feeds input each frame to whichever window is open until both are closed. ShowInfo and
 * ShowSelection switch between the selection panels and the info window with animation clips.
 * EndCheckout closes both windows, which ends the loop. The two static helpers fill rows of
 * requirement elements for a special order or a quest requirement and are shared with the
 * selection rows and the info window.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Shelter.Requirements;
using UnityEngine;

namespace Shelter.GUI {
    public class GUIShelterCheckout : MonoBehaviour, IAnimationClipSource {
        [SerializeField]
        private GUICheckoutSelection selectionPanels;

        [SerializeField]
        private GUIShelterCheckoutInfo checkoutInfo;

        [SerializeField]
        private GUIFader backdropFader;

        [SerializeField]
        private GUIWindowAnimator animator;

        [SerializeField]
        private AnimationClip switchToInfoClip;

        [SerializeField]
        private AnimationClip switchToSelectionClip;

        /// <summary>
        /// The default value, with all fields null, means no checkout is running; IsActive tests
        /// only the score.
        /// </summary>
        public Context ActiveContext { get; private set; }

        public GUICheckoutSelection Selection {
            get {
                return selectionPanels;
            }
        }

        public bool IsActive {
            get {
                return ActiveContext.dishScore != null;
            }
        }

        /// <summary>
        /// Starts with both windows closed and the backdrop hidden, so a checkout begins from a
        /// known state.
        /// </summary>
        private void Start() {
            checkoutInfo.CloseWindow();
            selectionPanels.CloseWindow();
            backdropFader.InstantFadeOut();
        }

        public IEnumerator StartCheckout(ShelterCheckoutSpawnPoint checkoutPoint, Container dishContainer, ShelterCheckoutDishScore dishScore) {
            ActiveContext = new Context(checkoutPoint, dishContainer, dishScore);

            // With no orders or quests to choose from, the dish goes straight to a simple trade
            // and no window opens.
            if (!Game.CurrentShelterGameService.CheckoutService.AnyCheckoutOptions()) {
                selectionPanels.SelectSimpleTrade();
                yield break;
            }

            backdropFader.FadeIn();
            CS.GUI.GUIKitchen.Me.hoverWindow.HideImmediate();
            selectionPanels.SetupCheckout(ActiveContext);
            checkoutInfo.CloseWindow();
            selectionPanels.OpenWindow();
            // Navigation is refreshed only once the show animation has finished.
            animator.PlayShow(() => { selectionPanels.UpdateNavigation(); });
            // Input is skipped while an animation plays, so presses during a transition are
            // ignored. The info window takes input whenever it is open; otherwise the selection
            // panels do.
            while (checkoutInfo.IsActive || selectionPanels.IsActive) {
                if (!animator.IsPlaying) {
                    if (checkoutInfo.IsActive) {
                        checkoutInfo.HandleInput();
                    } else {
                        selectionPanels.HandleInput();
                    }
                }

                yield return null;
            }

            // Reached once EndCheckout's hide callback, or any other caller, has closed both
            // windows. Resetting the context makes IsActive false again.
            backdropFader.FadeOut();
            ActiveContext = new Context();
        }

        /// <summary>
        /// The info window opens first and the selection panels close only when the switch clip
        /// completes, so both are visible during the transition.
        /// </summary>
        public void ShowInfo(FactionOrder order, ShelterCheckoutDishScore dishScore) {
            checkoutInfo.OpenWindow(order, dishScore);
            animator.Play(switchToInfoClip, () => { selectionPanels.CloseWindow(); });
        }

        public void ShowInfo(FactionQuestRequirement quest, ShelterCheckoutDishScore dishScore) {
            checkoutInfo.OpenWindow(quest, dishScore);
            animator.Play(switchToInfoClip, () => { selectionPanels.CloseWindow(); });
        }

        public void ShowInfo(ShelterCheckoutDishScore dishScore, ShelterFaction faction) {
            checkoutInfo.OpenWindow(dishScore, faction);
            animator.Play(switchToInfoClip, () => { selectionPanels.CloseWindow(); });
        }

        public void EndCheckout() {
            animator.PlayHide(() => {
                selectionPanels.CloseWindow();
                checkoutInfo.CloseWindow();
            });
        }

        /// <summary>
        /// The reverse of ShowInfo: the selection opens at once, while the info window closes and
        /// navigation is rebuilt after the clip.
        /// </summary>
        public void ShowSelection() {
            selectionPanels.OpenWindow();
            animator.Play(switchToSelectionClip, () => {
                checkoutInfo.CloseWindow();
                selectionPanels.UpdateNavigation();
            });
        }

        /// <summary>
        /// Uses at most two elements: index 0 shows the order's type criterion and index 1 a
        /// quality requirement of 1, and any further elements are hidden. dontShowMistakes forces
        /// both flags true so the rows read as met, and skipValid hides rows whose flag is true.
        /// Example: with skipValid set, typeMet true and qualityMet false, row 0 is hidden and row
        /// 1 is shown.
        /// </summary>
        public static void SetupOrderRequirementsGUI(IReadOnlyList<GUICheckoutRequirementElement> requirementElements, FactionOrder order, ShelterCheckoutDishScore dishScore, bool dontShowMistakes, bool skipValid = false) {
            ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(order, dishScore, out bool qualityMet, out bool typeMet);
            qualityMet |= dontShowMistakes;
            typeMet |= dontShowMistakes;

            for (int i = 0; i < requirementElements.Count; ++i) {
                GUICheckoutRequirementElement element = requirementElements[i];
                if (i == 0) {
                    OrderRequirements req = order.OrderRequirements;
                    switch (req.Type) {
                        case OrderRequirements.RequirementType.Recipe:
                            element.SetRecipeType(req.RecipeId, typeMet);
                            break;
                        case OrderRequirements.RequirementType.Product:
                            element.SetProductType(req.ProductIds, typeMet);
                            break;
                        case OrderRequirements.RequirementType.Radiation:
                            // RadiationBelow selects an at-most comparison; otherwise the
                            // comparison is at-least.
                            element.SetRadiationType(req.RadiationLevel, req.RadiationBelow ? ComparisonType.LessEqual : ComparisonType.GreaterEqual, typeMet);
                            break;
                        case OrderRequirements.RequirementType.Vegetarian:
                            element.SetVegetarianType(typeMet);
                            break;
                        default:
                            Debug.LogError("Unhandled special order requirement type!");
                            break;
                    }

                    element.SetActive(!skipValid || !typeMet);
                } else if (i == 1) {
                    element.SetQualityType(1, qualityMet);
                    element.SetActive(!skipValid || !qualityMet);
                } else {
                    element.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Fills elements in a fixed order (recipe, recipe source, product, stars, different
        /// recipes, radiation), one row for each criterion present, skipping met ones when
        /// skipValid is set. Rows past the last one filled are hidden. Example: with recipe and
        /// stars present, the recipe met and skipValid true, only the stars row uses element 0 and
        /// the rest are hidden.
        /// </summary>
        public static void SetupQuestRequirementsGUI(IReadOnlyList<GUICheckoutRequirementElement> requirementElements, DishRequirement dishReq, ShelterCheckoutDishScore dishScore, bool dontShowMistakes, bool skipValid = false) {
            int availableElementCounter = 0;
            if (dishReq.IsRecipeCriteriaPresent()) {
                if (!skipValid || !dishReq.DoesDishMeetRecipeCriteria(dishScore)) {
                    GetNextElement(requirementElements, ref availableElementCounter).SetRecipeType(dishReq.AcceptedRecipe.ID, dontShowMistakes || dishReq.DoesDishMeetRecipeCriteria(dishScore));
                }
            }

            if (dishReq.IsRecipeSourceCriteriaPresent()) {
                if (!skipValid || !dishReq.DoesDishMeetRecipeSourceCriteria(dishScore)) {
                    string recipeLocId = Game.CurrentShelterGameService.FactionsService.GetFaction(dishReq.RecipeSourceFactionId)
                                              ?.GetNameLocalizationdId();
                    // The recipe-source row is marked using the recipe-source criteria check.
                    GetNextElement(requirementElements, ref availableElementCounter).SetRecipeType(recipeLocId, dontShowMistakes || dishReq.DoesDishMeetRecipeSourceCriteria(dishScore));
                }
            }

            if (dishReq.IsProductCriteriaPresent()) {
                if (!skipValid || !dishReq.DoesDishMeetProductCriteria(dishScore)) {
                    bool requirementsMet = dishReq.DoesDishMeetProductCriteria(dishScore);
                    GetNextElement(requirementElements, ref availableElementCounter).SetProductType(dishReq.RequiredProduct.id, dontShowMistakes || requirementsMet);
                }
            }

            if (dishReq.IsStarsCriteriaPresent()) {
                if (!skipValid || !dishReq.DoesDishMeetStarsCriteria(dishScore)) {
                    GetNextElement(requirementElements, ref availableElementCounter).SetQualityType(dishReq.DishQualityRequirement, dontShowMistakes || dishReq.DoesDishMeetStarsCriteria(dishScore));
                }
            }

            if (dishReq.IsDifferentRecipeCriteriaPresent()) {
                if (!skipValid || !dishReq.DoesDishMeetDifferentRecipesCriteria(dishScore)) {
                    GetNextElement(requirementElements, ref availableElementCounter).SetDifferentRecipeType(dontShowMistakes || dishReq.DoesDishMeetDifferentRecipesCriteria(dishScore));
                }
            }

            if (dishReq.IsRadiationCriteriaPresent()) {
                if (!skipValid || !dishReq.DoesDishMeetRadiationCriteria(dishScore)) {
                    GetNextElement(requirementElements, ref availableElementCounter).SetRadiationType(dishReq.RadiationRequirement, ComparisonType.Equal, dontShowMistakes || dishReq.DoesDishMeetRadiationCriteria(dishScore));
                }
            }

            // availableElementCounter is the number of rows filled, capped at the list size by
            // GetNextElement.
            for (int i = 0; i < requirementElements.Count; ++i) {
                requirementElements[i].SetActive(i < availableElementCounter);
            }
        }

        /// <summary>
        /// Returns the element at idx and advances idx. Once the list is used up, it logs an error
        /// and returns the last element again, so later criteria overwrite that row and the counter
        /// stays at the list size.
        /// </summary>
        private static GUICheckoutRequirementElement GetNextElement(IReadOnlyList<GUICheckoutRequirementElement> elements, ref int idx) {
            if (idx >= elements.Count) {
                Debug.LogError("Too many quest requirements to display! Some will not be shown.");
                return elements[elements.Count - 1];
            }

            return elements[idx++];
        }

        /// <summary>
        /// Lists both switch clips for IAnimationClipSource.
        /// </summary>
        public void GetAnimationClips(List<AnimationClip> results) {
            results.Add(switchToInfoClip);
            results.Add(switchToSelectionClip);
        }

        /// <summary>
        /// An immutable snapshot of the checkout being handled, stored whole and replaced rather
        /// than changed in place.
        /// </summary>
        public readonly struct Context {
            public readonly ShelterCheckoutSpawnPoint checkoutPoint;
            public readonly Container dishContainer;
            public readonly ShelterCheckoutDishScore dishScore;

            public Context(ShelterCheckoutSpawnPoint checkoutPoint, Container dishContainer, ShelterCheckoutDishScore dishScore) {
                this.checkoutPoint = checkoutPoint;
                this.dishContainer = dishContainer;
                this.dishScore = dishScore;
            }
        }
    }
}
