/*
 * Finishes when a container with a listed id holds a skewer carrying the required products. Apply
 * gathers matching containers from the scene, purchases of matching containers add to the list
 * while enabled, and Check raises the quest-finished event on the first container that passes.
 */
using System.Collections.Generic;
using System.Linq;
using CS;
using CS.GUI;
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionSkewerInContainer : CSQuestCondition
    {
        [SerializeField]
        private int[] containerID;

        [SerializeField]
        private CSShelterExtensions.ProductWithQuantity[] productsOnSkewer = null;

        private List<Container> containersToCheck = new List<Container>();

        public override void Apply()
        {
            containersToCheck = FindObjectsOfType<Container>().Where(containerData => containerID.Contains(containerData.id)).ToList();

            base.Apply();
        }

        private void OnEnable()
        {
            GUIBoxOfStuff.OnBuy += UpdateContainer;
            Stack.OnBuy += UpdateContainer;
        }

        private void UpdateContainer(Clickable boughtItem)
        {
            // This id filter keeps the list limited to listed containers, the same way Apply does.
            if (boughtItem is Container c && containerID.Contains(c.id))
            {
                containersToCheck.Add(c);
            }
        }

        private void OnDisable()
        {
            GUIBoxOfStuff.OnBuy -= UpdateContainer;
            Stack.OnBuy -= UpdateContainer;
        }

        public override bool Check()
        {
            var result = false;

            foreach(var c in containersToCheck)
            {
                // Each container overwrites result and the loop stops on the first true, so an
                // empty list or no match returns false.
                result = c.ContainerHasSkewerWithProducts(productsOnSkewer);

                if (result)
                {
                    InvokeOnAnyQuestFinished();

                    break;
                }
            }

            return result;
        }
    }
}
