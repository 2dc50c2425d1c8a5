/*
 * Asset describing one product kind: an id used for price lookup and localization keys, a type, an
 * icon, base stats and the child groups it can be cut into. Liquids are measured in ml/l,
 * everything else in g/kg.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

[CreateAssetMenu(fileName = "ProductGroup", menuName = "CS/ProductGroup", order = 112)]
public class ProductGroup : ScriptableObjectExtended<ProductGroup>, ICost
{
    public const string LOCALIZATION_PREFIX = "product_";

    public int id;
    public ProductType type;
    public Sprite icon;
    public ProductStats stats;
    [SerializeField, Header(" Children ProductGroups of this product group (like cut result products in sushi) ")]
    private List<ProductGroup> children = null;

    public bool IsCuttable
    {
        get
        {
            // A group is cuttable when its type counts as a product and its quantity holds at
            // least two minimum cuts. For example, quantity 10 with maxMinCutQ 5 gives 2, so it is
            // cuttable.
            return (type.IsProduct() && stats.quantity / stats.maxMinCutQ >= 2);
        }
    }

    public float Cost => Game.Configurations.Common.Prices.GetPrice(id, AssetBundleType.PRODUCTS);
    public string NameLocId => $"{LOCALIZATION_PREFIX}{id}";

    public ProductQuantityType QuantityType
    {
        get
        {
            return (type != ProductType.Liquid)
                ? ProductQuantityType.GKg
                : ProductQuantityType.MlL;
        }
    }

    public IReadOnlyList<ProductGroup> Children => children;
}
