/*
 * Describes one transformation as a named pair of source and target id collections and provides a
 * comparison for sorting such entries. The count properties ask each collection for its id count.
 * The static comparer orders entries from most to fewest source ids, with nulls last.
 */
using UnityEngine;
using ProductsTransformation;
using System;

namespace Configuration
{
    [System.Serializable]
    public class ObjectsTransformationConfigurationData
    {
        [SerializeField]
        private string displayName = null;

        [SerializeField]
        private ObjectsIDCollection sourceObjectsIDCollection = null;

        [SerializeField]
        private ObjectsIDCollection targetObjectsIDCollection = null;

        /// <summary>
        /// Both counts dereference their collection, so each collection must be assigned before its
        /// count is read.
        /// </summary>
        public int SourceObjectsIDCount => SourceObjectsIDCollection.GetIDCount();
        public int TargetObjectsIDCount => TargetObjectsIDCollection.GetIDCount();

        public ObjectsIDCollection SourceObjectsIDCollection => sourceObjectsIDCollection;
        public ObjectsIDCollection TargetObjectsIDCollection => targetObjectsIDCollection;

        /// <summary>
        /// Fits Comparison&lt;T&gt;, for example List.Sort: with first at 5 source ids and second
        /// at 2, 2.CompareTo(5) returns -1, so first sorts ahead; a null sorts after any non-null,
        /// and two nulls compare equal.
        /// </summary>
        public static int SourceObjectsIDCountDescendingComparer(ObjectsTransformationConfigurationData first, ObjectsTransformationConfigurationData second)
        {
            if (first == null && second != null)
            {
                return 1;
            }
            else if (first != null && second == null)
            {
                return -1;
            }
            else if (first == null && second == null)
            {
                return 0;
            }
            else
            {
                return second.SourceObjectsIDCount.CompareTo(first.SourceObjectsIDCount);
            }
        }
    }
}
