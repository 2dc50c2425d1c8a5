/*
 * Plate whose product comes from a temporary template copy. A click that passes the checks
 * instantiates the template, hands it to TryCreateProduct at a free spawn point, then destroys the
 * copy.
 */
using WI;
using UnityEngine;

namespace Baking.ProductSpawner
{
    public class InfinityProductPlate : ProductPlate
    {

        /// <summary>
        /// Loads the products bundle before reading pTemplate, and returns null unless a template
        /// exists and partToSpawnCount is exactly 1.
        /// </summary>
        public InfiniteProduct InstantiateInfinityProductTemplate()
        {
            LoadAsset(AssetBundleType.PRODUCTS);
            if (pTemplate != null && partToSpawnCount == 1)
            {
                return GameObject.Instantiate(pTemplate).GetComponent<InfiniteProduct>();
            }

            return null;
        }

        /// <summary>
        /// -1 marks a plate with no product group.
        /// </summary>
        public override float GetMass()
        {
            if (group == null) return -1f;
            return group.stats.quantity;
        }

        public override void OnLeftClick()
        {
            // && binds tighter than ||, so the container test blocks only when the plate sits in a
            // container and the player holds a movable.
            if (LanleTix.Singleton<ActionsManager>.Me.PickIsLocked || LanleTix.Singleton<ActionsManager>.Me.SomethingIsMoving || containerId != -1 && Player.Me.ActiveMovable != null || Cost > PlayerStats.Me.Cash)
            {
                return;
            }

            SpawnPoint spawn = WhereToCreate();
            if (spawn != null)
            {
                InfiniteProduct infiniteProduct = InstantiateInfinityProductTemplate();
                if(infiniteProduct != null)
                {
                    TryCreateProduct(infiniteProduct, spawn);
                    Destroy(infiniteProduct.gameObject);
                }
            }
        }
    }
}
