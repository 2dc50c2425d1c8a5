/*
 * Creates an asset holding the quests asset bundle name and a PizzaQuestsConstants object, both
 * exposed read-only and set only in the Inspector.
 */
using Pizza;
using UnityEngine;
using LanleTix;

namespace Configuration
{
    [CreateAssetMenu(
        fileName = "PizzaQuestsConfigurationNode",
        menuName = "Configuration/Pizza/Pizza Quests Configuration Node")]
    public class PizzaQuestsConfigurationNode : ScriptableObjectConfigurationNode
    {
        public string QuestsAssetBundleName => questsAssetBundleName;
        public PizzaQuestsConstants PizzaQuestsConstants => pizzaQuestsConstants;

        [SerializeField]
        private string questsAssetBundleName;
        [SerializeField]
        private PizzaQuestsConstants pizzaQuestsConstants;
    }
}
