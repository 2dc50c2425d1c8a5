/*
 * Exposes the photo-of-the-day reaction amount and reaction quality data, both filled by property
 * initialization from the photo-of-the-day node.
 */
using Baking.PhotoOfTheDay;
using Configuration;

[PropertyInitializeDefaultType(typeof(PhotoOfTheDayConfigurationNode))]
public class BakingPhotoOfTheDayConfiguration
{
    [PropertyInitialize]
    public PhotoOfTheDayReactionsAmountConfigurationData ReactionsAmountData { get; private set; }

    [PropertyInitialize]
    public PhotoOfTheDayReactionsQualityConfigurationData ReactionsQualityData { get; private set; }
}
