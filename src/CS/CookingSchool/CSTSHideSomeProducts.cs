/*
 * A setup step that passes productsToHide to HideSomeProducts on every active products storage in
 * the scene.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSHideSomeProducts : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public int[] productsToHide;

        public void Apply()
        {
            ProductsStorageBase[] storages = Object.FindObjectsOfType<ProductsStorageBase>();
            for (int i = 0; i < storages.Length; i++)
            {
                storages[i].HideSomeProducts(productsToHide);
            }
        }
    }
}
