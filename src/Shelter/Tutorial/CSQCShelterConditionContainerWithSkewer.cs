/*
 * Finishes when a container with a listed id holds a skewer carrying the required products. With
 * requireInHand set, only the container the player is holding counts. Otherwise the list built at
 * Apply, plus containers bought while enabled, is searched. Check raises the quest-finished event
 * whenever CheckCondition succeeds.
 */
using System.Collections.Generic;
using System.Linq;
using CS;
using CS.GUI;
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{

    public class CSQCShelterConditionContainerWithSkewer : CSQuestCondition
    {
        [SerializeField] private bool requireInHand = true;
        
        [SerializeField]
        private int[] containersIDs = null;

        [SerializeField]
        private CSShelterExtensions.ProductWithQuantity[] productsOnSkewer;

        /// <summary>
        /// Filled by Apply and extended by purchases; entries may later be destroyed objects, which
        /// CheckCondition prunes.
        /// </summary>
        private List<Container> containersToCheck = new List<Container>();

        private void OnEnable()
        {
            GUIBoxOfStuff.OnBuy += UpdateContainerList;
            Stack.OnBuy += UpdateContainerList;
        }

        private void OnDisable()
        {
            GUIBoxOfStuff.OnBuy -= UpdateContainerList;
            Stack.OnBuy -= UpdateContainerList;
        }

        public override void Apply()
        {
            containersToCheck = FindObjectsOfType<Container>().Where(containerData => containersIDs.Contains(containerData.id)).ToList();
            base.Apply();
        }

        public override bool Check()
        {
            var result = CheckCondition();
            if (result)
                InvokeOnAnyQuestFinished();
            return result;
        }

        private bool CheckCondition()
        {
            if (requireInHand)
            {
                // Holding nothing means the step cannot be met in this mode.
                if (Player.Me.ActiveMovable == null)
                {
                    return false;
                }

                var con = Player.Me.ActiveMovable as Container;
                if (con == null) return false;
                if (!containersIDs.Contains(con.id)) return false;
                if (!con.ContainerHasSkewerWithProducts(productsOnSkewer)) return false;
                return true;
            }

            // Unity's overloaded == treats destroyed objects as null, so this drops containers
            // destroyed since they were added.
            containersToCheck.RemoveAll(x => x == null);
            
            // Each tracked container is looked at in turn; the first matching one ends the check.
            foreach (var c in containersToCheck)
            {
                if (c == null)
                    continue;
                // Bought containers are added without an id filter, so the id is checked again
                // here.
                if (!containersIDs.Contains(c.id)) continue;
                if (!c.ContainerHasSkewerWithProducts(productsOnSkewer)) continue;
                return true;
            }

            // Reached when no tracked container matches.
            return false;
        }

        private void UpdateContainerList(Clickable boughtItem)
        {
            // Containers are added whether or not requireInHand is set, though the list is only
            // read when it is not.
            if (boughtItem is Container c)
            {
                containersToCheck.Add(c);
            }
        }
    }
}
