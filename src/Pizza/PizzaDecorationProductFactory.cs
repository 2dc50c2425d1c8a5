/*
 * Creates decoration pieces from asset bundle prefabs found by product ID, with an optional
 * variant suffix. The shorter CreateProduct overloads all forward to the five-argument version,
 * which uses a null parent and the origin pose when none is given. That version returns null if
 * the prefab is missing or has no IPizzaDecorationProduct component. GetProductType runs the same
 * lookup but only reports the concrete component type, without making an instance.
 */
using AssetBundles;
using System;
using UnityEngine;

namespace Pizza
{
	public class PizzaDecorationProductFactory : PizzaDecorationProductFactoryBase
	{
		private IAssetBundlesService AssetBundlesService { get; set; }

		public PizzaDecorationProductFactory(IAssetBundlesService assetBundlesService)
		{
			this.AssetBundlesService = assetBundlesService;
		}

		public override IPizzaDecorationProduct CreateProduct(int productID)
		{
			return CreateProduct(productID, null, Vector3.zero, Quaternion.identity);
		}

		public override IPizzaDecorationProduct CreateProduct(int productID, string variantName)
		{
			return CreateProduct(productID, variantName, null, Vector3.zero, Quaternion.identity);
		}

		public override IPizzaDecorationProduct CreateProduct(int productID, Transform parent, Vector3 worldPosition, Quaternion worldRotation)
		{
			// An empty variant makes the key the bare product ID.
			return CreateProduct(productID, string.Empty, parent, worldPosition, worldRotation);
		}

		public override IPizzaDecorationProduct CreateProduct(int productID, string variantName, Transform parent, Vector3 worldPosition, Quaternion worldRotation)
		{
			string productStringID = productID.ToString();

			// Builds the key, for example ID 12 with variant "big" becomes "12_big", and a null or
			// empty variant leaves it as "12".
			if (!string.IsNullOrEmpty(variantName))
				productStringID += "_" + variantName;

			GameObject productPrefab = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PIZZA_DECORATION_PRODUCT, productStringID);

			if (productPrefab != null && productPrefab.GetComponent<IPizzaDecorationProduct>() != null)
			{
				// Places the instance at the given world pose under the parent, or at the scene
				// root when the parent is null.
				GameObject instantiatedObj = UnityEngine.Object.Instantiate(productPrefab, worldPosition, worldRotation, parent);
				return instantiatedObj.GetComponent<IPizzaDecorationProduct>();
			}

			return null;
		}

		public override Type GetProductType(int productID)
		{
			return GetProductType(productID, string.Empty);
		}

		public override Type GetProductType(int productID, string variantName)
		{
			string productStringID = productID.ToString();

			if (!string.IsNullOrEmpty(variantName))
				productStringID += "_" + variantName;

			GameObject productPrefab = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PIZZA_DECORATION_PRODUCT, productStringID);

			IPizzaDecorationProduct iDecorationProduct = null;
			if (productPrefab != null)
			{
				iDecorationProduct = productPrefab.GetComponent<IPizzaDecorationProduct>();
			}

			if (iDecorationProduct == null)
			{
				return null;
			}

			// Returns the runtime class of the component, which can be a subclass such as the
			// cheese product.
			return iDecorationProduct.GetType();
		}
	}
}
