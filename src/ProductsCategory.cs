/*
 * Serializable product category with a group name, a list of product IDs and a localization key,
 * all exposed read-only; the name and ID list start empty, not null.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ProductsCategory
{
    [SerializeField]
    private string productGroupName;
    public string GroupName => productGroupName;
    public IReadOnlyList<int> ProductsIDs => productIDs;

    [SerializeField]
    private List<int> productIDs = new List<int>();

    [SerializeField]
    private string productLocalizationKey;

    public ProductsCategory()
    {
        this.productGroupName = "";
    }

    public string ProductLocalizationKey => productLocalizationKey;
}
