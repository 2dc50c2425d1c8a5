/*
 * Holds the dish evaluation settings and their strings, plus a list of additional servable product
 * ids, each exposed read-only.
 */
using System.Collections.Generic;

using UnityEngine;

using Sushi;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiDishEvaluationConfigurationNode",
        menuName = "Configuration/Sushi/Dish Evaluation Configuration Node")]
    public class SushiDishEvaluationConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private SushiDishEvaluationConfigurationData configData = default;
        public SushiDishEvaluationConfigurationData ConfigData => configData;

        [SerializeField]
        private SushiDishEvaluationStrings strings = default;
        public SushiDishEvaluationStrings Strings => strings;

        [SerializeField]
        private List<int> additionalServableProducts = default;
        public IReadOnlyList<int> AdditionalServableProducts => additionalServableProducts;
    }
}
