/*
 * Reports true when any scene object of objectType with id objectId has its position inside this
 * object's collider bounds. Start takes the scene objects once and filters them by id as a lazy
 * query. Check then tests each remaining object's position against the world-space axis-aligned
 * bounds.
 */
using CS.CookingSchool;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
	[RequireComponent(typeof(Collider))]
	public class CSTFCObjectInArea : MonoBehaviour, ICookSchoolTaskFinishCondition
	{
		public ObjectType objectType;
		public int objectId;

		private Collider collider;
		private IEnumerable selectedObjects;

		private void Awake()
		{
			// GetComponentInChildren looks at this object before its children, so the collider
			// that RequireComponent demands is the one used.
			collider = GetComponentInChildren<Collider>();
		}

		private void Start()
		{
			// Kinds other than Product, ProductPart, Container, MovableTool and BoxOfStuff give
			// null, which makes Check throw.
			selectedObjects = ExistingObjects(objectType);
		}

		public bool Check()
		{
			if(selectedObjects == null)
			{
				throw new Exception("FenrezaException: you tried to find not existing object.");
			}

			foreach(Component c in selectedObjects)
			{
				if(c != null)
				{
					// Only the object's pivot position is tested. Because the bounds are
					// axis-aligned, a rotated collider covers a larger box than its own shape.
					if(collider.bounds.Contains(c.transform.position))
					{
						return true;
					}
				}
			}

			return false;
		}

		protected IEnumerable ExistingObjects(ObjectType type)
		{
			switch (type)
			{
				case ObjectType.Product:
					return FindObjectsOfType<Product>().Where(x => x.ID == objectId);
				case ObjectType.ProductPart:
					return FindObjectsOfType<ProductPart>().Where(x => x.ID == objectId);
				case ObjectType.Container:
					return FindObjectsOfType<Container>().Where(x => x.id == objectId);
				case ObjectType.MovableTool:
					return FindObjectsOfType<MovableTool>().Where(x => x.id == objectId);
				case ObjectType.BoxOfStuff:
					return FindObjectsOfType<BoxOfStuff>().Where(x => x.id == objectId);
				default:
					return null;
			}
		}
	}
}
