/*
 * Keeps one product of assetId at this transform's pose: in any frame with no live product, it
 * creates a new one and calls OnCreate(null) on it.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    public class CookSchoolRespawnProductWhenItsDestroyed : MonoBehaviour
    {
        public int assetId;

        private Product createdProduct;

        void Update()
        {
            if (createdProduct == null)
            {
                createdProduct = LanleTix.TemporalSingleton<ProductsManager>.Me.CreateProduct(assetId, transform.position, transform.localScale, transform.rotation);
                createdProduct.OnCreate(null);
            }
        }
    }
}
