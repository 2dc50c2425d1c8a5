/*
 * Editor asset holding top-level Shelter game settings: the endgame scene name plus grouped data
 * for time, checkout and starting parcels. Each is exposed through a read-only property.
 */
using UnityEngine;

namespace Configuration
{
    using Shelter;

    /// <summary>
    /// Shelter configuration node class. (For holding Shelter game configuration data).
    /// </summary>
    [CreateAssetMenu(fileName = "ShelterConfigurationNode", menuName = "Configuration/Shelter/Configuration Node")]
    public class ShelterConfigurationNode : ScriptableObjectConfigurationNode
    {
        /// <summary>
        /// Scene name stored as plain text, with no link to a scene asset.
        /// </summary>
        [SerializeField] private string endgameSceneName;

        //// Time
        [SerializeField] private ShelterTimeConfigurationData timeData;

        //// Checkout
        [SerializeField] private ShelterCheckoutConfigurationData checkoutData;

        //// Starting Parcels
        [SerializeField] private ShelterParcelsConfigurationData parcelsData;

        public string EndgameSceneName => this.endgameSceneName;
        public ShelterTimeConfigurationData TimeData => this.timeData;
        public ShelterCheckoutConfigurationData CheckoutData => this.checkoutData;
        public ShelterParcelsConfigurationData ParcelsData => this.parcelsData;
    }
}
