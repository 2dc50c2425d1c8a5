/*
 * Defines the contract for making decoration pieces, with overloads for the default pose, a
 * variant name and an explicit parent and pose, plus a lookup of the product's component type that
 * makes no instance.
 */
using System;
using UnityEngine;

namespace Pizza
{
	public abstract class PizzaDecorationProductFactoryBase
	{
		public abstract IPizzaDecorationProduct CreateProduct(int productID);
		public abstract IPizzaDecorationProduct CreateProduct(int productID, string variantName);
		public abstract IPizzaDecorationProduct CreateProduct(int productID, Transform parent, Vector3 worldPosition, Quaternion worldRotation);
		public abstract IPizzaDecorationProduct CreateProduct(int productID, string variantName, Transform parent, Vector3 worldPosition, Quaternion worldRotation);

		public abstract Type GetProductType(int productID);
		public abstract Type GetProductType(int productID, string variantName);
	}
}
