/*
 * Holds two BlobProductSettings properties, rice and wasabi, each filled through
 * PropertyInitialize with SushiBlobProductsConfigurationNode as the class-wide default source.
 */
using Sushi;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiBlobProductsConfigurationNode))]
    public class SushiBlobProductsConfiguration
    {
        [PropertyInitialize]
        public BlobProductSettings RiceBlobSettings { get; private set; }

        [PropertyInitialize]

        public BlobProductSettings WasabiBlobSettings { get; private set; }
    }
}
