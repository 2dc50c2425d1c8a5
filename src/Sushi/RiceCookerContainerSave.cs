/*
 * Loads the rice cooker container by fetching the RiceCookerContainer already registered in the
 * kitchen object container rather than creating one, then recomputes its totals so capacity checks
 * see the restored contents.
 */
using System;
using UnityEngine;

namespace Sushi
{
    [Serializable]
    public class RiceCookerContainerSave : ContainerSave
    {
        protected override Container GetContainer()
        {
            return Game.KitchenServices?.ObjectContainer?.GetObject<RiceCookerContainer>();
        }

        public override IMovable AfterLoadMovable()
        {
            var loadedContainer = base.AfterLoadMovable() as RiceCookerContainer;
            // A result that is not a RiceCookerContainer is logged and returned as null.
            if (loadedContainer == null)
            {
                Debug.LogError("Error loading rice container!");
                return null;
            }
            
            loadedContainer.UpdateCurrentQuantityUnits();
            return loadedContainer;
        }
    }
}
