/*
 * A setup step that creates product assetId with this object's position, local scale and rotation,
 * then runs its OnCreate.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSCreateProduct : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public int assetId;

        public void Apply()
        {
            LanleTix.TemporalSingleton<ProductsManager>.Me.CreateProduct(assetId, base.transform.position, base.transform.localScale, base.transform.rotation).OnCreate(null);
        }
    }
}
