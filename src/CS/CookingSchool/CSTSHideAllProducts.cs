/*
 * A setup step that calls HideAllProducts on every active products storage in the scene.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSHideAllProducts : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public void Apply()
        {
            ProductsStorageBase[] storages = Object.FindObjectsOfType<ProductsStorageBase>();
            for (int i = 0; i < storages.Length; i++)
            {
                storages[i].HideAllProducts();
            }
        }
    }
}
