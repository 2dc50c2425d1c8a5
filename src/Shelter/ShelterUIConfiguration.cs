/*
 * Holds the green and red TextMeshPro gradients used for good and bad feedback text. It derives a
 * single Color from each gradient.
 */
using Configuration;
using TMPro;
using UnityEngine;

namespace Shelter
{
    [PropertyInitializeDefaultType(typeof(ShelterUIConfigurationNode))]
    public class ShelterUIConfiguration
    {
        [PropertyInitialize]
        public TMPro.TMP_ColorGradient GoodGreenTMPColor { get; private set; }

        [PropertyInitialize]
        public TMPro.TMP_ColorGradient GoodGreenTMPGradient { get; private set; }

        [PropertyInitialize]
        public TMPro.TMP_ColorGradient BadRedTMPColor { get; private set; }

        /// <summary>
        /// GoodGreenTMPGradient is not used for this colour; only GoodGreenTMPColor is.
        /// </summary>
        public Color GoodGreenColor => ColorFromGradient(GoodGreenTMPColor);
        public Color BadRedColor => ColorFromGradient(BadRedTMPColor);

        private Color ColorFromGradient(TMP_ColorGradient gradient)
        {
            // A gradient has four corner colours, and only the bottom-left one is used as the flat
            // colour.
            return gradient.bottomLeft;
        }
    }
}
