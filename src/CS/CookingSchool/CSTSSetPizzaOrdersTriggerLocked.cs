/*
 * Setup element that locks or unlocks ordering on every bell in the kitchen object container, and
 * does nothing when that container is unavailable.
 */
using Pizza;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSSetPizzaOrdersTriggerLocked : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField]
        private bool ordersTriggerLocked;

        [ContextMenu("Apply")]
        public void Apply()
        {
            if (Game.KitchenServices?.ObjectContainer == null)
            {
                return;
            }

            foreach (Bell bell in Game.KitchenServices.ObjectContainer.GetObjects<Bell>(false))
            {
                bell.SetOrderingLocked(ordersTriggerLocked);
            }
        }
    }
}
