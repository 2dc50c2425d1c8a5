/*
 * Holds six integer id lists on a configuration asset: locked products, containers, tools and
 * dummy movables, plus tools and movables to discard in transformation. Each list is edited in the
 * Inspector and returned by reference, so a caller that adds or removes ids changes the asset's
 * shared list. The menu path has no Configuration/ prefix, so the entry appears at the top level
 * of the Create menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(menuName = "GeneralObjectsTransformationsConfigurationNode", fileName = "GeneralObjectsTransformationsConfigurationNode.asset")]
    public class GeneralObjectsTransformationsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private List<int> lockedProductsIDs = null;

        [SerializeField]
        private List<int> lockedContainersIDs = null;

        [SerializeField]
        private List<int> lockedToolsIDs = null;

        [SerializeField]
        private List<int> lockedDummyMovablesIDs = null;

        [SerializeField]
        private List<int> toolsToDiscardInTransformation = null;

        [SerializeField]
        private List<int> movablesToDiscardInTransformation = null;

        public List<int> LockedProductsIDs => lockedProductsIDs;
        public List<int> LockedContainersIDs => lockedContainersIDs;
        public List<int> LockedToolsIDs => lockedToolsIDs;
        public List<int> LockedDummyMovablesIDs => lockedDummyMovablesIDs;
        public List<int> ToolsToDiscardInTransformation => toolsToDiscardInTransformation;
        public List<int> MovablesToDiscardInTransformation => movablesToDiscardInTransformation;
    }
}
