/*
 * Finishes while the player holds a container with a listed id that has the required fluids and
 * products.
 */
using System.Linq;
using CS;
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionHoldContainerWithProducts : CSQuestCondition
    {
        [SerializeField]
        private float fluidsQuantity = -1.0f;

        [SerializeField]
        private int[] containersIds = null;

        [SerializeField]
        private CSShelterExtensions.ProductWithQuantity[] fluids = null;

        [SerializeField]
        private CSShelterExtensions.ProductWithQuantity[] products = null;

        public override bool Check()
        {
            var result = CheckHold();

            if (result)
                InvokeOnAnyQuestFinished();

            return result;
        }

        private bool CheckHold()
        {
            var container = Player.Me.ActiveMovable as Container;

            // Short-circuiting keeps the id and contents checks off a null container, as when the
            // held object is not a Container; fluidsQuantity is passed to the extension unchanged.
            return container != null && containersIds.Contains(container.id) && container.ContainerHasFluidsAndProducts(fluids, products, fluidsQuantity);
        }
    }
}
