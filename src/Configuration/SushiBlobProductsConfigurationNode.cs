/*
 * Holds two blob product settings, one for rice and one for wasabi; SushiBlobProductSettings is a
 * using alias for Sushi.BlobProductSettings, so both fields are of that type.
 */
using Sushi;

using UnityEngine;

using SushiBlobProductSettings = Sushi.BlobProductSettings;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiBlobProductsConfigurationNode",
        menuName = "Configuration/Sushi/Blob Products Configuration Node")]
    public class SushiBlobProductsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private SushiBlobProductSettings riceBlobSettings;
        public SushiBlobProductSettings RiceBlobSettings => riceBlobSettings;

        [SerializeField]
        private SushiBlobProductSettings wasabiBlobSettings;
        public SushiBlobProductSettings WasabiBlobSettings => wasabiBlobSettings;
    }
}
