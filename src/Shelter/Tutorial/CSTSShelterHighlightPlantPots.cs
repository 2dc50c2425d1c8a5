/*
 * Sets the tutorial outline on the farm's plant pots according to one wanted state. Apply gets the
 * shelter service and does nothing if the service is not registered. HighlightPlant then combines
 * onOff with a per-pot state test, so a pot that does not match has its outline turned off rather
 * than left alone. An optional custom outline ID is swapped in only for the duration of the
 * outline call.
 */
using Shelter.Farm;
using CS.CookingSchool;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterHighlightPlantPots : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        // this enum is similar to Shelter.Farm.PlantPot.PlantPotStates, but
        // there is also a special state Watered and direct enumerations for Empty and Placed
        // is used for clarity.
        private enum PlantState
        {
            Empty,
            Placed,
            Planted,
            Watered,
            Harvestable
        }

        [SerializeField] private PlantState wantedState;
        [SerializeField] private bool useCustomOutlineId;
        [SerializeField] private int customOutlineId;

        [SerializeField] private bool onOff;
        [SerializeField] private bool atFinale;
        public bool AtFinale => atFinale;

        // highlights all PlantPots which fit on the wanted state
        public void Apply()
        {
            if (Game.Services.TryGetService(out ShelterService shelterService))
            {
                foreach (var plant in shelterService.Farm.PlantPots)
                {
                    HighlightPlant(plant);
                }
            }
        }

        private void HighlightPlant(PlantPot plant)
        {
            // Starts from onOff and ANDs in the state test. For example, onOff true on a Planted
            // pot with wantedState Empty gives false, which hides that pot's outline.
            var isShowing = onOff;

            switch (wantedState)
            {
                case PlantState.Empty:
                    isShowing &= plant.CurrentState == PlantPot.PlantPotStates.Empty;
                    break;
                case PlantState.Placed:
                    isShowing &= plant.CurrentState == PlantPot.PlantPotStates.Placed;
                    break;
                case PlantState.Planted:
                    isShowing &= plant.CurrentState == PlantPot.PlantPotStates.Planted;
                    break;
                case PlantState.Watered:
                    // Watered is judged by the pot's container being full, not by the pot state.
                    isShowing &= plant.PlantPotContainer.IsFull;
                    break;
                case PlantState.Harvestable:
                    // Either grown state counts as harvestable.
                    isShowing &= plant.Seedling.CurrentState == Shelter.Farm.Seedling.SeedlingState.Grown || plant.Seedling.CurrentState == Shelter.Farm.Seedling.SeedlingState.FirstDayGrown;
                    break;
            }

            if (useCustomOutlineId)
            {
                // The previous outline ID is restored right afterwards, so the custom ID affects
                // only this one ShowTutorialOutline call.
                var oldOuline = plant.OutlineID;
                plant.OutlineID = customOutlineId;
                plant.ShowTutorialOutline(isShowing);
                plant.OutlineID = oldOuline;
            }
            else
            {
                plant.ShowTutorialOutline(isShowing);
            }
        }
    }
}
