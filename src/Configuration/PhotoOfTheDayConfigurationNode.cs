/*
 * Creates an asset grouping two photo-of-the-day data objects, one for reaction amounts and one
 * for reaction quality, each exposed read-only. The nested objects are Inspector-editable but are
 * not created in code, so their contents come entirely from the asset.
 */
using UnityEngine;
using Baking.PhotoOfTheDay;

namespace Configuration
{
    [CreateAssetMenu(
        fileName = "PhotoOfTheDayConfigurationNode",
        menuName = "Configuration/Baking/PhotoOfTheDayConfigurationNode")]
    public class PhotoOfTheDayConfigurationNode : ScriptableObjectConfigurationNode
    {
        public PhotoOfTheDayReactionsAmountConfigurationData ReactionsAmountData => reactionsAmountData;
        public PhotoOfTheDayReactionsQualityConfigurationData ReactionsQualityData => reactionsQualityData;
    
        [SerializeField] private PhotoOfTheDayReactionsAmountConfigurationData reactionsAmountData;
        [SerializeField] private PhotoOfTheDayReactionsQualityConfigurationData reactionsQualityData;
    }
}
