/*
 * Turns a collected set of typed IDs into an output set. First, the configured transformation
 * records for this instance's ID are applied in the order the configuration returns them. Each
 * record repeats while all of its source IDs remain, consuming them and adding its target IDs.
 * Every ID left unmatched is then replaced by one random ID of a random object type. The working
 * and result collections are reset at the start of every call.
 */
namespace ProductsTransformation {
    using System.Collections.Generic;
    using LanleTix;

    public class MagicalObjectsTransformer {
        private string ID { get; set; }
        
        /// <summary>
        /// Built once from configuration and used only to draw the random replacements.
        /// </summary>
        private Dictionary<ObjectType, List<int>> ObjectTypeIDCollection { get; set; }
        
        private ObjectsIDCollection WorkingObjectsIDCollection { get; set; }
        
        private ObjectsIDCollection ResultObjectsIDCollection { get; set; }

        public MagicalObjectsTransformer(string id) {
            ID = id;
            InitializeObjectTypeIDCollection();
        }

        /// <summary>
        /// The input is copied, so the caller's collection is untouched. Example: Products [1,1,2]
        /// with a record that turns Product 1 into Product 7 gives [7,7] from two passes, plus one
        /// random ID for the leftover 2.
        /// </summary>
        public ObjectsIDCollection TransformObjects(ObjectsIDCollection objectsIDCollection) {
            WorkingObjectsIDCollection = objectsIDCollection.Copy();
            ResultObjectsIDCollection = new ObjectsIDCollection();
            
            ProcessCollectionsByTransformations();
            ProcessCollectionsByRandomObjectInsertion();
            
            return ResultObjectsIDCollection;
        }

        private void InitializeObjectTypeIDCollection() {
            ObjectTypeIDCollection = new Dictionary<ObjectType, List<int>>();
            ObjectTypeIDCollection.Add(ObjectType.Product,Game.Configurations.Common.ObjectsTransformations.GetAllAvailableProductsIDs());
            ObjectTypeIDCollection.Add(ObjectType.Container,Game.Configurations.Common.ObjectsTransformations.GetAllAvailableContainersIDs());
            ObjectTypeIDCollection.Add(ObjectType.Tool,Game.Configurations.Common.ObjectsTransformations.GetAllAvailableToolsIDs());
            ObjectTypeIDCollection.Add(ObjectType.DummyMovable,Game.Configurations.Common.ObjectsTransformations.GetAllAvailableDummyMovablesIDs());
        }

        private void ProcessCollectionsByTransformations() {
            // Order matters because records share the working collection: a record earlier in the
            // list consumes sources that later records might also need.
            foreach (var transformationRecord in Game.Configurations.Common.ObjectsTransformations.GetTransformationsDescendingOrder(ID)) {
                ProcessSingleObjectsTransformation(transformationRecord);
            }
        }

        /// <summary>
        /// n is read before the loop, so exactly one random ID is added per leftover ID, whatever
        /// its type. The working collection is emptied afterwards.
        /// </summary>
        private void ProcessCollectionsByRandomObjectInsertion() {
            for (int i = 0, n = WorkingObjectsIDCollection.GetIDCount(); i < n; i++) {
                KeyValuePair<ObjectType, List<int>> randomObjectTypeCollection =
                    ObjectTypeIDCollection.RandomElement();
                ResultObjectsIDCollection.AddID(randomObjectTypeCollection.Key,randomObjectTypeCollection.Value.RandomElement());
            }
            WorkingObjectsIDCollection.Clear();
        }

        /// <summary>
        /// Each pass removes one occurrence of each source ID, so a record fires as many times as
        /// full sets of its sources exist.
        /// </summary>
        private void ProcessSingleObjectsTransformation(Configuration.ObjectsTransformationConfigurationData transformationRecord) {
            while (ObjectsTransformationExistsInWorkingCollection(transformationRecord)) {
                ResultObjectsIDCollection.AddElementsPresentInCollection(transformationRecord.TargetObjectsIDCollection);
                WorkingObjectsIDCollection.RemoveElementsPresentInCollection(transformationRecord.SourceObjectsIDCollection);
            }
        }

        /// <summary>
        /// All four type checks must pass. A type missing from the record's sources yields an empty
        /// required list, which always passes.
        /// </summary>
        private bool ObjectsTransformationExistsInWorkingCollection(Configuration.ObjectsTransformationConfigurationData transformationRecord) {
            return WorkingCollectionContainsRequiredProducts(transformationRecord.SourceObjectsIDCollection) &&
                   WorkingCollectionContainsRequiredContainers(transformationRecord.SourceObjectsIDCollection) &&
                   WorkingCollectionContainsRequiredTools(transformationRecord.SourceObjectsIDCollection) &&
                   WorkingCollectionContainsRequiredDummyMovables(transformationRecord.SourceObjectsIDCollection);
        }

        private bool WorkingCollectionContainsRequiredProducts(ObjectsIDCollection requiredObjectsIDCollection) {
            List<int> requiredProductsIDCollection = requiredObjectsIDCollection.GetIDCollection(ObjectType.Product);
            List<int> workingProductIDCollection = WorkingObjectsIDCollection.GetIDCollection(ObjectType.Product);
            return AreAllSourceElementsPresentInCollection(requiredProductsIDCollection, workingProductIDCollection);
        }

        private bool WorkingCollectionContainsRequiredContainers(ObjectsIDCollection requiredObjectsIDCollection) {
            List<int> requiredContainersIDCollection = requiredObjectsIDCollection.GetIDCollection(ObjectType.Container);
            List<int> workingContainerIDCollection = WorkingObjectsIDCollection.GetIDCollection(ObjectType.Container);
            return AreAllSourceElementsPresentInCollection(requiredContainersIDCollection, workingContainerIDCollection);
        }

        private bool WorkingCollectionContainsRequiredTools(ObjectsIDCollection requiredObjectsIDCollection) {
            List<int> requiredToolsIDCollection = requiredObjectsIDCollection.GetIDCollection(ObjectType.Tool);
            List<int> workingToolIDCollection = WorkingObjectsIDCollection.GetIDCollection(ObjectType.Tool);
            return AreAllSourceElementsPresentInCollection(requiredToolsIDCollection, workingToolIDCollection);
        }

        private bool WorkingCollectionContainsRequiredDummyMovables(ObjectsIDCollection requiredObjectsIDCollection) {
            List<int> requiredDummyMovablesIDCollection = requiredObjectsIDCollection.GetIDCollection(ObjectType.DummyMovable);
            List<int> workingDummyMovableIDCollection = WorkingObjectsIDCollection.GetIDCollection(ObjectType.DummyMovable);
            return AreAllSourceElementsPresentInCollection(requiredDummyMovablesIDCollection, workingDummyMovableIDCollection);
        }

        /// <summary>
        /// Multiset containment: each matched element is removed from a copy, so duplicates need as
        /// many copies. Required [3,3] fails against [3,5] but passes against [3,3,5].
        /// </summary>
        private bool AreAllSourceElementsPresentInCollection(List<int> sourceElements, List<int> collection) {
            var collectionCopy = new List<int>(collection);
            for (int i = 0; i < sourceElements.Count; i++) {
                if (collectionCopy.Contains(sourceElements[i]) == false) {
                    return false;
                }
                collectionCopy.Remove(sourceElements[i]);
            }
            return true;
        }
    }
}
