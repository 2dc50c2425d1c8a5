/*
 * Shows the current faction quest on the checkout screen. With no quest, the name is cleared and
 * both panels are hidden. If any requirement is a radiation requirement, the radiation panel
 * replaces the element list. Otherwise the dish requirements are spread over the pool of selection
 * elements, one element per unit of required progress, and each element is marked occupied or
 * selectable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Shelter.GUI
{
    public class GUICheckoutQuestSelection : MonoBehaviour
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI questName;
        [SerializeField] private List<GUICheckoutSelectionElement> elements;
        [SerializeField] private GameObject elementsParent;
        [SerializeField] private GUICheckoutRadiationQuest guiRadiationQuest;
        public List<GUICheckoutSelectionElement> Elements => elements;
        public GUICheckoutRadiationQuest GuiRadiationQuest => guiRadiationQuest;

        public void SetData(GUIShelterCheckout.Context checkoutContext)
        {
            var factionQuest = Game.CurrentShelterGameService.FactionsService.CurrentQuest;
            if (factionQuest == null)
            {
                this.questName.text = string.Empty;
                this.elementsParent.SetActive(false);
                this.guiRadiationQuest.Hide();
                return;
            }

            questName.text = factionQuest.Name;

            // is radiation quest?
            for (int i = 0; i < factionQuest.Requirements.Count; i++)
            {
                // The first radiation requirement found wins, and any dish requirements in the
                // same quest are then not shown.
                if (factionQuest.Requirements[i] is Requirements.RadiationRequirement rr)
                {
                    this.elementsParent.SetActive(false);
                    this.guiRadiationQuest.Show(checkoutContext, rr);
                    return;
                }
            }
            
            this.guiRadiationQuest.Hide();
            this.SetupSelectionElements(checkoutContext, factionQuest);
            this.elementsParent.SetActive(true);
        }

        /// <summary>
        /// Walks the elements in order while a cursor advances through the quest requirements. Each
        /// dish requirement takes RequiredProgress consecutive elements, with progress indices
        /// starting at 0. Example: requirements [dish A needing 2, a non-dish requirement, dish B
        /// needing 1] across 4 elements. Elements 0 and 1 get A with progress 0 and 1, element 2
        /// gets B with progress 0, and element 3 finds nothing left and is hidden.
        /// </summary>
        private void SetupSelectionElements(GUIShelterCheckout.Context checkoutContext, FactionQuest quest)
        {
            int dishReqIndex = 0;
            Requirements.DishRequirement dishRequirement = null;
            int completedQuestProgress = 0;

            foreach (var selectionElement in Elements)
            {
                // check dish requirement completed already
                // new requirement needed?
                if (dishRequirement != null && completedQuestProgress >= dishRequirement.RequiredProgress)
                {
                    dishRequirement = null;
                }

                if (dishRequirement == null)
                {
                    // The search resumes from dishReqIndex, so requirements already used are never
                    // revisited.
                    for (; dishReqIndex < quest.Requirements.Count; dishReqIndex++)
                    {
                        var factionQuestRequirement = quest.Requirements[dishReqIndex];
                        if (factionQuestRequirement.IsDishRequirement)
                        {
                            dishRequirement = factionQuestRequirement as Requirements.DishRequirement;
                            // A break skips the loop's own increment, so the index is moved past
                            // this requirement by hand. Without this the same requirement would be
                            // found again on the next search.
                            dishReqIndex++;
                            completedQuestProgress = 0;
                            break;
                        }
                    }
                }

                // Once the requirements run out, this and every remaining element stay hidden.
                if (dishRequirement == null)
                {
                    selectionElement.SetActive(false);
                    continue;
                }

                // search existing spawn point that will fulfill the current requirement
                var spawnPoint =
                    Game.CurrentShelterGameService.CheckoutService.FindCheckoutPoint(dishRequirement,
                        completedQuestProgress);
                if (spawnPoint != null)
                {
                    selectionElement.SetOccupied(dishRequirement, spawnPoint.CurrentlySlottedDish.DishContainer,
                        spawnPoint.CurrentlySlottedDish.Score, spawnPoint, completedQuestProgress);
                }
                else
                {
                    selectionElement.SetSelectable(dishRequirement, checkoutContext.dishContainer,
                        checkoutContext.dishScore, checkoutContext.checkoutPoint, completedQuestProgress);
                }

                // The counter moves to the next unit only after the element has been filled.
                completedQuestProgress++;
                selectionElement.SetActive(true);
            }
        }
    }
}
