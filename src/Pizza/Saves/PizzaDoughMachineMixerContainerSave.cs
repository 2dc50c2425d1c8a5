/*
 * Save for the dough machine mixer container, storing its virtual product part stats.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pizza.Saves
{
    public class PizzaDoughMachineMixerContainerSave : MovableSave
    {
        public List<ProductPartStats> VirtualProducts;

        public override MovableSave Set(IMovable movable)
        {
            base.Set(movable);
            
            var container = movable as Container;

            if (container != null)
            {
                // Stores a reference to the container's own list, not a copy.
                VirtualProducts = container.virtualProductPartStats;
            }
            
            return this;
        }

        public override IMovable AfterLoadMovable()
        {
            // Restores onto the mixer container already held by the object container, without
            // calling the base load. Returns null when no such container is found.
            var dough = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDoughMachineMixerContainer>();
            if (dough != null)
            {
                dough.OnCreate(null);
                // Missing saved data is replaced with an empty list.
                dough.ApplySaveData(VirtualProducts ?? new List<ProductPartStats>(), 0);
            }

            return dough;
        }
    }
}
