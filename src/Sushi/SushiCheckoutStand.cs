/*
 * Holds the regular and special checkout slots, stays registered in the kitchen object container
 * for lookup while it exists, and clears the spawn points of every slot on request.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Sushi 
{
    public class SushiCheckoutStand : MonoBehaviour
    {
        [SerializeField] private List<SushiCheckoutSlot> regularCheckoutSlots;
        [SerializeField] private List<SushiCheckoutSlot> specialCheckoutSlots;

        public IReadOnlyList<SushiCheckoutSlot> RegularCheckoutSlots => regularCheckoutSlots;
        public IReadOnlyList<SushiCheckoutSlot> SpecialCheckoutSlots => specialCheckoutSlots;


        private void Awake()
        {
            Game.KitchenServices.ObjectContainer.RegisterObject(this);
        }

        private void OnDestroy()
        {
            Game.KitchenServices.ObjectContainer.UnRegisterObject(this);
        }

        /// <summary>
        /// Clears the regular slots first, then the special ones. Slot occupancy is left as it is
        /// and only the spawn points are emptied.
        /// </summary>
        public void ClearAllContent()
        {
            regularCheckoutSlots.ForEach(x => x.Clear());
            specialCheckoutSlots.ForEach(x => x.Clear());
        }
    }
}
