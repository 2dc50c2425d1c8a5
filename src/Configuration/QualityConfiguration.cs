namespace Configuration
{
    using System.Collections.Generic;
    using AssetBundles;

    /// <summary>Configuration for assets which should be used in given graphic quality level</summary>
    [PropertyInitializeDefaultType(typeof(QualityConfigurationNode))]
    public class QualityConfiguration
    {
        #region Fields
        #endregion

        #region Properties
        /// <summary>
        /// Profile references from every quality node are appended together rather than taken from
        /// one node.
        /// </summary>
        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        public List<AssetBundleAssetReference> PostProcessingProfileAssetReferences { get; private set; } =
            new List<AssetBundleAssetReference>();
        #endregion
    }
}
