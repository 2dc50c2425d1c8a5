/*
 * ScriptableObject asset, created from the Icons/ProductType menu, that pairs a sprite with a
 * DishProductType.
 */
using UnityEngine;

    [CreateAssetMenu(fileName = "type_ProductType", menuName = "Icons/ProductType")]
    public class ProductTypeIcon : ScriptableObject
    {
        public Sprite Icon;
        public Cardboards.DishProductType ProductType;
    }
