/*
 * Keeps a list of combined cream components with no duplicates.
 * OnCakeWhippedCreamsCollectionChanged is raised only when an Add or Remove actually changes the
 * list.
 */
using System;
using System.Collections.Generic;

namespace Baking.Cream
{
    public class CakeWhippedCreams : ICakeWhippedCreams
    {
        public event Action OnCakeWhippedCreamsCollectionChanged;

        public List<ICombinedCreamComponent> CombinedCreamComponentsCollection { get; private set; } = new List<ICombinedCreamComponent>();

        public void Add(ICombinedCreamComponent creamComponent)
        {
            // Adding an instance that is already present is ignored and raises no event.
            if (!CombinedCreamComponentsCollection.Contains(creamComponent))
            {
                CombinedCreamComponentsCollection.Add(creamComponent);
                OnCakeWhippedCreamsCollectionChanged?.Invoke();
            }
        }

        public void Remove(ICombinedCreamComponent creamComponent)
        {
            // Removing an instance that is not present does nothing and raises no event.
            if (CombinedCreamComponentsCollection.Contains(creamComponent))
            {
                CombinedCreamComponentsCollection.Remove(creamComponent);
                OnCakeWhippedCreamsCollectionChanged?.Invoke();
            }
        }
    }
}
