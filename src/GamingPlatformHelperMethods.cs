/*
 * Returns true only when neither the system language nor Localization.language is Chinese.
 */
using UnityEngine;

public static class GamingPlatformHelperMethods
{
    public static bool DlcPurchaseBultinOverlayUsagePredicate()
    {
        if (Application.systemLanguage != SystemLanguage.Chinese)
        {
            return Localization.language != SystemLanguage.Chinese.ToString();
        }
        return false;
    }
}
