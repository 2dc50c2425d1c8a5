/*
 * Wraps one UIMainMenuInformationPopupConfigurationData object in a configuration asset and
 * exposes it through a read-only getter of the same name.
 */
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "UIConfigurationNode", menuName = "Configuration/UIConfigurationNode")]
    public class UIConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private UIMainMenuInformationPopupConfigurationData uIMainMenuInformationPopupConfigurationData = null;

        public UIMainMenuInformationPopupConfigurationData UIMainMenuInformationPopupConfigurationData => uIMainMenuInformationPopupConfigurationData;
    }
}
