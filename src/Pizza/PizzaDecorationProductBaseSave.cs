/*
 * Stores a decoration piece as plain data, holding its identifiers, transform, mesh bytes and
 * thermal state, and builds it again on load. CreateInstance asks the factory for a fresh piece,
 * then puts the stored mesh on both the renderer and any mesh collider and runs the displacement
 * hook. It then rebuilds the thermal state from the product group and copies the saved areas into
 * it. Last, it refreshes the visuals and forces a cheese refresh so the events fire with the
 * loaded values.
 */
using System;
using UnityEngine;

namespace Pizza
{
	[Serializable]
	public class PizzaDecorationProductBaseSave : IPizzaDecorationProductSave
	{
		public int productID;
		public string variantName;
		public int globalID;
		public int pizzaIDAttachedTo;
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 localScale;
		public byte[] mesh;
		public ThermalGoodness thermalGoodness;

		public PizzaDecorationProductBaseSave()
		{

		}

		/// <summary>
		/// Captures the world pose and the main mesh, including any displacement, as serialized
		/// bytes.
		/// </summary>
		public PizzaDecorationProductBaseSave(PizzaDecorationProductBase referencedDecorationProduct)
		{
			this.productID = referencedDecorationProduct.ProductID;
			this.variantName = referencedDecorationProduct.VariantName;
			this.globalID = referencedDecorationProduct.GlobalID;

			this.position = referencedDecorationProduct.ProductGameObject.transform.position;
			this.rotation = referencedDecorationProduct.ProductGameObject.transform.rotation;
			this.localScale = referencedDecorationProduct.ProductGameObject.transform.localScale;

			Mesh mesh = referencedDecorationProduct.MainMeshRenderer.GetComponent<MeshFilter>().sharedMesh;
			this.mesh = MeshSerializer.WriteMesh(mesh, false);

			this.thermalGoodness = referencedDecorationProduct.ThermalGoodness;
		}

		public virtual IPizzaDecorationProduct CreateInstance()
		{
			IPizzaDecorationProduct product = Game.Services.GetService<PizzaService>().DecorationProductFactory.CreateProduct(this.productID, this.variantName, null, this.position, this.rotation);

			Mesh restoredMesh = MeshSerializer.ReadMesh(this.mesh);
			product.ProductGameObject.transform.localScale = this.localScale;
			// The mesh must be assigned before HandleOnAfterDisplace, because cheese copies this
			// mesh into its surface filter there.
			product.MainMeshRenderer.GetComponent<MeshFilter>().sharedMesh = restoredMesh;

			MeshCollider meshCollider = product.MainMeshRenderer.GetComponent<MeshCollider>();
			if (meshCollider != null)
			{
				meshCollider.sharedMesh = restoredMesh;
			}

			if (product is IPizzaDecorationDisplaceableProduct decorationDisplaceable)
			{
				decorationDisplaceable.HandleOnAfterDisplace();
			}

			product.ThermalGoodness = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(product.ProductID).stats.ThermalGoodness.Clone();
			product.ThermalGoodness.CreateArea(true);

			// Indexes the new areas by the saved count, so the product group must create at least
			// as many areas as were saved.
			for (int i = 0; i < this.thermalGoodness.Areas.Count; i++)
			{
				product.ThermalGoodness.Areas[i].Copy(this.thermalGoodness.Areas[i]);
			}

			if (product is PizzaDecorationProductBase decorationProductBase)
			{
				decorationProductBase.UpdateMaterialInstanceProperties();
			}

			if (product is IPizzaDecorationCheeseProduct cheeseProduct)
			{
				// Passing true fires the ratio change event even if the restored ratio equals the
				// previous value.
				cheeseProduct.RefreshAfterTakeHeat(true);
			}

			return product;
		}
	}
}
