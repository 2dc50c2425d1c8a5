/*
 * Checks the thermal goodness of tracked product parts, each of which must also be on a skewer. By
 * default every part must pass the comparison, and an empty list fails. In Any mode one passing
 * part is enough and, with createQuests set, also finishes quests. The parts list and settings
 * come from the base class.
 */
using CS.CookingSchool;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionProductPartsWithThermalGoodnessOnSkewer : CSTFCProductPartsWithThermalGoodness
    {
        public override bool Check()
        {
            EnsurePartsNotNull();

            var result = parts.Count > 0;

            foreach (var part in parts)
            {
                var goodness = part.stats.thermalGoodness.GetAverageValue(goodnessType);

                // Equal compares for exact equality, GreaterThan needs a higher goodness, and any
                // other condition needs a lower one.
                var goodCondition = temperatureCondition == EqualityCondition.Equal ? goodness == thermalGoodness : temperatureCondition == EqualityCondition.GreaterThan ? goodness > thermalGoodness : goodness < thermalGoodness;

                result &= goodCondition; 
                result &= part.OwnerSkewer != null;
                
                // In OneOfThem mode the first part whose cooking level fits and that is on a
                // skewer finishes the step.
                if (howManyProductsCondition == RangeCondition.Any)
                {
                    if (!goodCondition || part.OwnerSkewer == null) 
                        continue;

                    if (createQuests)
                        FinishQuests();
                    
                    return true;
                }

                if (result == false)
                    return false;
            }

            return result;
        }
        
        private void EnsurePartsNotNull()
        {
            // Destroyed parts are dropped first; the list is rebuilt from the scene by product id
            // only once it is empty.
            parts.RemoveAll(part => part.IsNull());
            if (parts.Count == 0) {
                parts = FindObjectsOfType<ProductPart>().Where(x => x.ID == productId).ToList();
            }
        }
    }
}
