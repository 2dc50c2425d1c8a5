/*
 * Asset-menu configuration node that stores two float multipliers and a list of covering
 * definitions, all set in the inspector and read back through getter properties of the same names.
 */
using System.Collections.Generic;
using Baking;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingCakeCoveringDefinitionConfigurationNode",
    menuName = "Configuration/Baking/Cake Covering Definition Configuration Node")]
    public class BakingCakeCoveringDefinitionConfigurationNode : ScriptableObjectConfigurationNode
    {
        public float                    CakeCoveringTopGlobalMultiplier => cakeCoveringTopGlobalMultiplier;
        public float                    CakeCoveringSideGlobalMultiplier => cakeCoveringSideGlobalMultiplier;
        public List<CakeCoveringDefinition>     CakeCoveringDefinitionCollection => cakeCoveringDefinitionCollection;

        [SerializeField]
        private float                   cakeCoveringTopGlobalMultiplier;
        [SerializeField]
        private float                   cakeCoveringSideGlobalMultiplier;

        /// <summary>
        /// Starts null, but Unity's serializer fills it when the asset loads; the getter returns
        /// the list itself, not a copy.
        /// </summary>
        [SerializeField]
        private List<CakeCoveringDefinition>    cakeCoveringDefinitionCollection        = null;
    }
}
