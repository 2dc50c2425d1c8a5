/*
 * Looks up icons by temperature or by dish product type in serialized lists; the first match wins,
 * and null comes back when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;
using Cardboards;

public class IconsBank : LanleTix.Singleton<IconsBank>
{
    [SerializeField] private List<TemperatureIcon> temperatureIcon;
    [SerializeField] private List<ProductTypeIcon> productTypeIcon;

    public TemperatureIcon GetTemperatureIcon(float temp)
    {
        // Ranges include their minimum and exclude their maximum, so 20 falls in 20–30, not 10–20.
        return temperatureIcon.Find(x => temp < x.maxTemperature && x.minTemperature <= temp);
    }
    public ProductTypeIcon GetProductTypeIcon(DishProductType productType)
    {
        return productTypeIcon.Find(x => x.ProductType == productType);
    }
}
