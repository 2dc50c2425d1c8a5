/*
 * Stores an Inspector-edited int array on a configuration asset and hands out the array itself, so
 * element changes made through WinterDishes affect every reader.
 */
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "EventDishesConfigurationNode", menuName = "Configuration/Event Dishes Configuration")]
    public class EventDishesConfigurationNode : ScriptableObjectConfigurationNode
    {
        [Tooltip("If you are in need for event recipe list, you can use those below or create a new one")]
        [SerializeField]
        private int[] winterDishes = null;

        public int[] WinterDishes => winterDishes;
    }
}
