/*
 * Holds three TextMeshPro color gradients for UI text, each exposed by a read-only property;
 * BadRedTMPColor and GoodGreenTMPColor return the fields badRedColor and goodGreenColor.
 */
using TMPro;

using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "ShelterUIConfigurationNode", menuName = "Configuration/Shelter/UI Node")]
    public class ShelterUIConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private TMP_ColorGradient badRedColor;
        public TMP_ColorGradient BadRedTMPColor => badRedColor;

        [SerializeField]
        private TMP_ColorGradient goodGreenColor;
        public TMP_ColorGradient GoodGreenTMPColor => goodGreenColor;

        [SerializeField]
        private TMP_ColorGradient goodGreenGradient;
        public TMP_ColorGradient GoodGreenTMPGradient => goodGreenGradient;
    }
}
