/*
 * Unlocks each configured product ID through the products manager, in list order, when applied; it
 * can also be run from the component's context menu. AtFinale has no setter or initializer, so it
 * is always false.
 */
namespace Shelter.Tutorial
{
    using CS.CookingSchool;

    using System.Collections.Generic;

    using UnityEngine;

    public class CSTSShelterUnlockProducts : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        public bool AtFinale { get; }

        [SerializeField]
        private List<int> productsToUnlock = new List<int>();

        [ContextMenu("Force unlock")]
        public void Apply()
        {
            for (int loop = 0; loop < this.productsToUnlock.Count; loop++)
            {
                LanleTix.TemporalSingleton<ProductsManager>.Me.UnlockProduct(this.productsToUnlock[loop], false);
            }
        }
    }
}
