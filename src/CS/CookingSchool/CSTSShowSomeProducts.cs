/*
 * Setup step that passes the same product ID array to ShowSomeProducts on every
 * ProductsStorageBase found in the scene.
 */
namespace CS.CookingSchool
{
    using UnityEngine;
    
    public class CSTSShowSomeProducts : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public int[] productsToShow;
        
        public void Apply()
        {
            var storages = GameObject.FindObjectsOfType<ProductsStorageBase>();
            foreach (var s in storages)
            {
                s.ShowSomeProducts(productsToShow);
            }
        }
    }
}
