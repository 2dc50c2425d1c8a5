/*
 * Accepts a held object that matches any entry in a serialized list of type-and-id pairs. The
 * public override walks the list and stops at the first match. The private overload tests one pair
 * by pattern-matching the object against the entry's class and comparing ids.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCHoldStandard : CSQCHoldObjectBase
    {
        [SerializeField] private List<ObjectsPack> allowedObjects;

        protected override bool IsObjectCorrect(object targetObject)
        {
            // An empty allowedObjects list matches no object.
            foreach (var objectPack in allowedObjects)
            {
                if (IsObjectCorrect(targetObject, objectPack))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsObjectCorrect(object targetObject, ObjectsPack objectPack)
        {
            // Product and ProductPart compare ID, and the other types compare id. A type value
            // with no case, or a target of the wrong class, gives false.
            switch (objectPack.type)
            {
                case ObjectType.Product:
                    {
                        return targetObject is Product product && product.ID == objectPack.id;
                    }
                case ObjectType.ProductPart:
                    {
                        return targetObject is ProductPart productPart && productPart.ID == objectPack.id;
                    }
                case ObjectType.Container:
                    {
                        return targetObject is Container container && container.id == objectPack.id;
                    }
                case ObjectType.MovableTool:
                    {
                        return targetObject is MovableTool movableTool && movableTool.id == objectPack.id;
                    }
                case ObjectType.BoxOfStuff:
                    {
                        return targetObject is BoxOfStuff boxOfStuff && boxOfStuff.id == objectPack.id;
                    }
                case ObjectType.DummyMovable:
                    {
                        return targetObject is DummyMovable dummyMovable && dummyMovable.id == objectPack.id;
                    }
            }

            return false;
        }

        /// <summary>
        /// One allowed entry: the class the object must be and the id it must carry. For example,
        /// type Container with id 4 accepts only a Container whose id is 4.
        /// </summary>
        [System.Serializable]
        private class ObjectsPack
        {
            public ObjectType type;
            public int id;
        }
    }
}
