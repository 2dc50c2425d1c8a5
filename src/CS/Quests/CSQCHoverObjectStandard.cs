/*
 * Accepts a hovered clickable that matches any entry in a serialized list of type-and-id pairs,
 * using the same per-type id comparison as the hold variant. The clickable is passed on as object
 * so that one pattern-matching switch can test each class.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCHoverObjectStandard : CSQCHoverObjectBase
    {
        [SerializeField] private List<ObjectsPack> allowedObjects;

        protected override bool IsObjectCorrect(Clickable clickable)
        {
            // The loop returns on the first matching entry; an empty list matches nothing, so
            // Check never succeeds.
            foreach (var objectPack in allowedObjects)
            {
                if (IsObjectCorrect(clickable, objectPack))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsObjectCorrect(object targetObject, ObjectsPack objectPack)
        {
            // Each case needs both the right class and an equal id; a type value with no case
            // returns false.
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
        /// Example entry: type Product with id 12 accepts only a hovered Product whose ID is 12.
        /// </summary>
        [System.Serializable]
        private class ObjectsPack
        {
            public ObjectType type;
            public int id;
        }
    }
}
