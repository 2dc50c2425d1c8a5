/*
 * Holds the dish evaluation settings: config data, display strings and a read-only list of
 * additional servable product ids, each marked for initialization with
 * SushiDishEvaluationConfigurationNode as default node type.
 */
using System.Collections.Generic;
using CS.GUI;
using Configuration;
using Newtonsoft.Json;

namespace Sushi
{
    [PropertyInitializeDefaultType(typeof(SushiDishEvaluationConfigurationNode))]
    public class SushiDishEvaluationConfiguration
    {
        [PropertyInitialize]
        public SushiDishEvaluationConfigurationData ConfigData { get; private set; }
        [PropertyInitialize]
        public SushiDishEvaluationStrings Strings { get; private set; }
        [PropertyInitialize]
        public IReadOnlyList<int> AdditionalServableProducts { get; private set; }
    }
}
