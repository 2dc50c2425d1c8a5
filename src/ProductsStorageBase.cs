/*
 * Shows, hides and filters the Product components found under this object, matching them by
 * product ID. Components without a group are skipped by the ID-based methods.
 */
using System.Linq;
using UnityEngine;

public class ProductsStorageBase : MonoBehaviour
{
    /// <summary>
    /// Only active products are found here, whereas ShowAllProducts also includes inactive ones.
    /// </summary>
    public void HideAllProducts()
    {
        foreach (var product in GetComponentsInChildren<Product>())
        {
            product.gameObject.SetActive(false);
        }
    }

    public Product[] GetProductsOfId(int id, bool includeInactive = false)
    {
        return GetComponentsInChildren<Product>(includeInactive).Where(x => x.group != null && x.ID == id).ToArray();
    }

    public Product[] GetProductsOfIds(int[] ids, bool includeInactive = false)
    {
        return GetComponentsInChildren<Product>(includeInactive).Where(x => x.group != null && ids.Contains(x.ID)).ToArray();
    }

    public void ShowSomeProducts(int[] productsToShow)
    {
        // The array is built before the loop, so changing active states cannot affect the set
        // being iterated.
        foreach (Product product in GetComponentsInChildren<Product>(true).Where(x => x.group != null && productsToShow.Contains(x.ID)).ToArray())
        {
            product.gameObject.SetActive(true);
        }
    }

    public void HideSomeProducts(int[] productsToHide)
    {
        foreach (Product product in GetComponentsInChildren<Product>(true).Where(x => x.group != null && productsToHide.Contains(x.ID)).ToArray())
        {
            product.gameObject.SetActive(false);
        }
    }

    public void ShowAllProducts()
    {
        foreach (var product in GetComponentsInChildren<Product>(true))
        {
            product.gameObject.SetActive(true);
        }
    }
}
