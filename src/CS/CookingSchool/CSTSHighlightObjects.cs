/*
 * A setup or finale step that turns tutorial outlines on or off for groups of scene objects. Each
 * ObjectsPack names a kind of object and an id. ExistingObjects turns a pack into a query over the
 * matching components. Apply walks the results, optionally keeping only those inside a box area,
 * and shows each outline with customOutlineId before restoring the object's own outline ID.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanleTix;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSHighlightObjects : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement, ICookSchoolTaskSetupElement
    {
        /// <summary>
        /// One target. Its kind decides which component type and which id field ExistingObjects
        /// matches against.
        /// </summary>
        [System.Serializable]
        public class ObjectsPack
        {
            public ObjectType type;

            public int id;
        }

        public bool OnOff = true;

        public int customOutlineId = 3;

        /// <summary>
        /// Applies to products only: when set, the search covers this object's children instead of
        /// the whole scene.
        /// </summary>
        public bool searchProductInChildren;

        public List<ObjectsPack> objects;

        [SerializeField]
        private bool highlightObjectsInArea;

        [SerializeField]
        private BoxCollider areaToCheck;

        [SerializeField]
        private bool atFinale;

        public bool AtFinale
        {
            get
            {
                return atFinale;
            }
            set
            {
                atFinale = value;
            }
        }

        [ContextMenu("Apply")]
        public void Apply()
        {
            foreach (ObjectsPack @object in objects)
            {
                IEnumerable enumerable = ExistingObjects(@object);
                if (enumerable == null)
                {
                    continue;
                }
                // Each result is cast to Clickable, so every component kind returned must be a
                // Clickable.
                foreach (Clickable item in enumerable)
                {
                    // The area filter applies only when highlightObjectsInArea is set and
                    // areaToCheck is assigned; otherwise every match is outlined.
                    if (!highlightObjectsInArea || !(areaToCheck != null) || LanleTix.Utils.IsInside(item.transform.position, areaToCheck))
                    {
                        // The saved ID is put back right after the call, so each object's
                        // OutlineID is unchanged once Apply ends.
                        int outlineID = item.OutlineID;
                        item.OutlineID = customOutlineId;
                        item.ShowTutorialOutline(OnOff);
                        item.OutlineID = outlineID;
                    }
                }
            }
        }

		/// <summary>
		/// Returns a lazy query that runs when Apply enumerates it. Kinds not handled return null,
		/// and Apply skips them.
		/// </summary>
		protected IEnumerable ExistingObjects(ObjectsPack pack)
		{
			switch (pack.type)
			{
			case ObjectType.Product:
				// Both search modes leave out products without a group.
				if (!searchProductInChildren)
				{
					return from x in (from x in Object.FindObjectsOfType<Product>()
					where x.@group != null
					select x)
					where x.ID == pack.id
					select x;
				}
				return from x in (from x in this.transform.GetComponentsInChildren<Product>().ToList()
				where x.@group != null
				select x)
				where x.ID == pack.id
				select x;
			case ObjectType.ProductPart:
				return from x in Object.FindObjectsOfType<ProductPart>()
				where x.ID == pack.id
				select x;
			case ObjectType.Container:
				return from x in Object.FindObjectsOfType<Container>()
				where x.id == pack.id
				select x;
			case ObjectType.MovableTool:
				return from x in Object.FindObjectsOfType<MovableTool>()
				where x.id == pack.id
				select x;
			case ObjectType.BoxOfStuff:
				return from x in Object.FindObjectsOfType<BoxOfStuff>()
				where x.id == pack.id
				select x;
			case ObjectType.WorkStand:
				return from x in Object.FindObjectsOfType<WorkStand>()
				where x.id == pack.id
				select x;
			// UniqueClickable matches any Clickable by its tutorial ID, not by an object id.
			case ObjectType.UniqueClickable:
				return from x in Object.FindObjectsOfType<Clickable>()
				where x.UniqueTutorialId == pack.id
				select x;
			// Stacks are matched on the ID of the object they create.
			case ObjectType.Stack:
				return from x in Object.FindObjectsOfType<Stack>()
				where x.idToCreate == pack.id
				select x;
			case ObjectType.DummyMovable:
				return from x in Object.FindObjectsOfType<DummyMovable>()
				where x.id == pack.id
				select x;
			default:
				return null;
			}
		}
	}
}
