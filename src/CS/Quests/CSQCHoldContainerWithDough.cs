/*
 * Accepts a held container only when it carries pizza dough anywhere in MovablesRecursive.
 * Containers can optionally be restricted to those whose id is in allowedContainersIDs.
 */
using Pizza;
using System.Collections.Generic;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCHoldContainerWithDough : CSQCHoldObjectBase
    {
        [SerializeField]
        private bool limitContainersByID;

        [SerializeField]
        private List<int> allowedContainersIDs;

        protected override bool IsObjectCorrect(object targetObject)
        {
            Container container = targetObject as Container;

            if (container == null || (limitContainersByID && !allowedContainersIDs.Contains(container.id)))
            {
                return false;
            }

            // Find returns null when no dough is present, which gives false.
            return container.MovablesRecursive.Find(x => x is PizzaDough) != null;
        }
    }
}
