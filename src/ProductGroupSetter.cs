/*
 * In play mode, fills an empty Product's group through ProductsManager and shows the product only
 * if it is unlocked, then removes this component. In edit mode it does nothing.
 */
using UnityEngine;
using LanleTix;

[ExecuteInEditMode]
[RequireComponent(typeof(Product))]
public class ProductGroupSetter : MonoBehaviour
{
    public ProductGroup groupToSet;

    private void Awake()
    {
        var prod = this.GetComponent<Product>();
        if (Application.isPlaying && prod.group == null && groupToSet != null)
        {
            prod.group = ProductsManager.Me.GetProductGroup(groupToSet.id);
            prod.gameObject.SetActive(ProductsManager.Me.IsProductUnlocked(groupToSet.id));
            if (prod is InfiniteFluidProduct ListInfiniteProd)
            {
                ListInfiniteProd.OnCreate(null);
            }
        }

        // The setter is discarded after setup; if no Product is found, the whole object is
        // destroyed.
        if (Application.isPlaying)
        {
            if (!GetComponent<Product>())
                Destroy(gameObject);
            else
                Destroy(this);
        }
    }
}
