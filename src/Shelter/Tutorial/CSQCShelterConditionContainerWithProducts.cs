/*
 * Finishes when any tracked container holds the required fluids and products and also meets the
 * product part count and mass rules. Apply seeds the list with scene containers whose id is
 * listed, and purchases through the box of stuff or a stack append containers while the component
 * is enabled. Check returns true on the first container that passes both extension checks and
 * raises the quest-finished event.
 */
using System.Collections.Generic;
using System.Linq;
using CS;
using CS.GUI;
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionContainerWithProducts : CSQuestCondition
    {
        [SerializeField]
        private int[] containersIds = null;

        [SerializeField]
        private float wantedFluidQuantity = 0f;

        [SerializeField]
        private bool considerFluidInProductFlavours;

        [SerializeField]
        private CSShelterExtensions.ProductWithQuantity[] fluids = null;

        [SerializeField]
        private CSShelterExtensions.ProductWithQuantity[] products = null;

        [SerializeField]
        private CSShelterExtensions.ProductPartCountMass[] productPartCountMasses = null;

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

        /// <summary>
        /// Unlike Apply, this adds any bought container without checking its id, so Check also
        /// accepts such containers.
        /// </summary>
        private void UpdateContainerList(Clickable boughtItem)
        {
            
            if(boughtItem is Container c)
            {
                containersToCheck.Add(c);
            }
        }

        private List<Container> containersToCheck = new List<Container>();

        public override void Apply()
        {
            // This replaces the list, so containers added by purchases before Apply are kept only
            // if they are in the scene with a listed id.
            containersToCheck = FindObjectsOfType<Container>().Where(containerData => containersIds.Contains(containerData.id)).ToList();
            base.Apply();
        }

        public override bool Check()
        {
            var result = false;
            foreach(var c in containersToCheck)
            {
                if (c.ContainerHasFluidsAndProducts(fluids, products, wantedFluidQuantity, considerFluidInProductFlavours) &&
                    c.ContainerHasPartCountMass(productPartCountMasses))
                {
                    result = true;
                    break;
                }
            }
            if (result)
            {
                InvokeOnAnyQuestFinished();
            }
            return result;
        }
    }
}
