/*
 * Passes when at least the configured number of plant pots have a full pot container.
 */
using System.Linq;
using CS.Quests;
using Shelter.Farm;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionPlantsWatered : CSQuestCondition
    {
        [SerializeField]
        private int numberOfPlants;

        public override bool Check()
        {
            ShelterService service;
            // Without the shelter service the step stays unfinished; with it, a target of 0 always
            // passes.
            if (Game.Services.TryGetService(out service))
            {
                if (service.Farm.PlantPots.Count(plantData => plantData.PlantPotContainer.IsFull) < numberOfPlants)
                    return false;
            }
            else
            {
                return false;
            }

            return true;
        }
    }
}
