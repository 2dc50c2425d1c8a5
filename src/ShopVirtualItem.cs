/*
 * Abstract ScriptableObject base for shop items priced in virtual currency. Subclasses supply the
 * name key and icon, and Cost reads the price looked up by the serialized id.
 */
using Configuration;
using UnityEngine;

/// <summary>
/// Base class for represeting items in shop as prices for virtual currency
/// </summary>
public abstract class ShopVirtualItem : ScriptableObject, ICost, IUIPresentable
{
    public abstract string PresentationNameLocalizationKey { get; }

    public abstract Sprite PresentationIcon { get; }

    [SerializeField]
    [HelpBox("Represents some virtual currency available in a shop.\nReferenced in PricesConfigurationData by ID.\nFile name should be the same as ID.\nPlace in proper VIRTUAL asset bundle.", HelpBoxMessageType.Info)]
    private int id;

    public float Cost { get { return PriceData.Price; } }

    private PricesConfigurationData.PriceData cachedPriceData; //for performance reasons


    public PricesConfigurationData.PriceData PriceData
    {
        get
        {
            // Looked up by id under the VIRTUAL bundle type and cached; a null result is looked up
            // again on the next read.
            if (cachedPriceData == null)
            {
                cachedPriceData = Game.Configurations.Common.Prices.GetPriceData(id, AssetBundleType.VIRTUAL);
            }
            return cachedPriceData;
        }
    }
}
