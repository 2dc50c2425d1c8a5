/*
 * Serializable snapshot of a BemarDrawerComponent's drawer preset, attachment flag and drawer
 * spot.
 */
using System;
using UnityEngine;

namespace Pizza.Saves
{
    [Serializable]
    public class BemarDrawerComponentSave : BemarComponentSave
    {
        public int DrawerPresetID;
        
        /// <summary>
        /// Nullable, and stays null when Set receives a component of another type.
        /// </summary>
        public bool? IsAttachedToDrawer;
        public int DrawerSpotID;

        public override BemarComponentSave Set(IBemarComponent component)
        {
            // A non-matching component leaves the fields unchanged. The instance is returned
            // either way.
            if (component is BemarDrawerComponent bemarDrawerComponent)
            {
                DrawerPresetID = bemarDrawerComponent.DrawerPresetID;
                IsAttachedToDrawer = bemarDrawerComponent.IsAttachedToDrawer;
                DrawerSpotID = bemarDrawerComponent.DrawerSpotID;
            }
            return this;
        }
    }
}
