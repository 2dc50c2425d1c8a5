/*
 * Maps an asset bundle type to a cash category: products and parts count as PRODUCTS, tools and
 * containers as TOOLS, DUMMY as DUMMY.
 */
using UnityEngine;
using WI;

public static class CashTypeExtensions
{
    public static PlayerStats.CashType AssetBundleTypeToCashType(this AssetBundleType type)
    {
        switch (type)
        {
            case AssetBundleType.PRODUCTS:
            case AssetBundleType.PARTS:
                return PlayerStats.CashType.PRODUCTS;

            case AssetBundleType.TOOLS:
            case AssetBundleType.CONTAINERS:
                return PlayerStats.CashType.TOOLS;

            case AssetBundleType.DUMMY:
                return PlayerStats.CashType.DUMMY;
        }

        // Any other bundle type falls back to PRODUCTS.
        return PlayerStats.CashType.PRODUCTS;
    }
}
