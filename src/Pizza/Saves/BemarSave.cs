/*
 * Extends DummySave so that a Bemar also saves and restores its components. On save, each
 * component produces its own save object. On load, saved objects are matched to components by
 * exact save type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pizza.Configuration;
using UnityEngine;

namespace Pizza.Saves
{
    [Serializable]
    public class BemarSave : DummySave
    {
        public List<BemarComponentSave> savedComponents = new List<BemarComponentSave>();

        public override MovableSave Set(IMovable movable)
        {
            var set = base.Set(movable);
            // Runs after the base save. A movable that is not a BemarBase leaves the existing list
            // unchanged.
            SaveComponentsData(movable as BemarBase);
            return set;
        }

        private void SaveComponentsData(BemarBase saveFrom)
        {
            if (saveFrom == null)
                return;

            savedComponents = new List<BemarComponentSave>();

            foreach (var component in saveFrom.Components)
            {
                // Each component's SaveYourself decides which save subclass gets stored.
                savedComponents.Add(component.SaveYourself());
            }
        }

        private void LoadComponentsData(BemarBase loadInto)
        {
            if (loadInto == null)
                return;

            foreach (var bemarComponent in loadInto.Components)
            {
                // Matches the exact runtime type against the component's SaveType. If several
                // saves share a type, the first one is used for every component of that type, and
                // a component with no match is left as it is.
                var savedData = savedComponents.FirstOrDefault(savedComponent => savedComponent.GetType() == bemarComponent.SaveType);
                if (savedData != null)
                {
                    bemarComponent.LoadData(savedData);
                }
            }
        }

        public override IMovable AfterLoadMovable()
        {
            IMovable set = base.AfterLoadMovable();
            // The base restore runs first so the object exists before component data is applied to
            // it.
            LoadComponentsData(set as BemarBase);
            return set;
        }
    }
}
