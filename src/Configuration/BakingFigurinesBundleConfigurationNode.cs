/*
 * Configuration asset holding the inspector-edited list of figurine bundle data and exposing that
 * same list instance through a getter; the field has no default.
 */
using System.Collections.Generic;
using UnityEngine;
using Baking;

namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingFigurinesBundleConfigurationNode", menuName = "Configuration/Baking Figurines Bundle Configuration Node")]
    public class BakingFigurinesBundleConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private List<FigurinesBundleData> figuresBundleDataCollection;

        public List<FigurinesBundleData> FiguresBundleDataCollection => figuresBundleDataCollection;
    }
}
