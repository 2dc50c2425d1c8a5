/*
 * A decoration piece placed on a pizza that owns its own thermal state, its optional settling
 * physics and its heat-stage material. Awake clones the product group's thermal goodness, sets the
 * displacement defaults with any sliced-product overrides, and calms an attached rigidbody. Update
 * removes the rigidbody once it sleeps or its test time runs out; the missing rigidbody is what
 * marks the piece as ready for mesh displacement. TakeHeat changes the thermal values, refreshes
 * the stage blend on the material and raises HeatTaken. Subclasses hook in through the virtual
 * Awake, Update, OnDestroy, TakeHeat, SetAfterCombine and HandleOnAfterDisplace.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Pizza
{
	public class PizzaDecorationProductBase : MonoBehaviour, IPizzaDecorationDisplaceableProduct, IPizzaDecorationProduct
	{
		public event Action<GoodnesType, float> HeatTaken;

		public int ProductID => productID;
		public string VariantName => variantName;

		public int GlobalID { get; private set; }
		public int PizzaIDAttachedTo { get; private set; }
		public bool IgnoreMeshDisplacement { get; protected set; }
		public bool IgnoreAffectOtherDisplacement { get; protected set; }
		/// <summary>
		/// True once the rigidbody is gone, whether Update or StopMoving removed it; IsMoving is
		/// its exact opposite.
		/// </summary>
		public bool MeshDisplacementReady => this.selfRigidbody == null;
		public bool IsMoving => this.selfRigidbody != null;
		public float MeshFlatness { get; protected set; }
		public PizzaDecorationProductType ProductType => productType;
		public GameObject ProductGameObject => this.gameObject;
		public Collider MainCollider => this.mainMeshCollider;
		public MeshRenderer MainMeshRenderer => this.mainMeshRenderer;
		public List<Collider> AllColliders => this.allColliders;
		private float CurrentTimeSleepTesting { get; set; }
		/// <summary>
		/// Holds one channel mask for each visual stage; the visual step index picks the entry, so
		/// only indices 0 to 2 have a mask.
		/// </summary>
		static Color[] STAGE_BLEND_MASKS =
		{
			Color.red,
			Color.green,
			Color.blue,
		};
		private Material MainMeshRendererMaterialInstance
		{
			get
			{
				// The first read makes a per-renderer material copy, so stage blending on this
				// piece does not change other pieces that share the material.
				if (mainMeshRendererMaterialInstance.IsNull())
					mainMeshRendererMaterialInstance = this.MainMeshRenderer.material;
				return mainMeshRendererMaterialInstance;
			}
		}
		public float GramsQuantity { get; private set; }
		public ThermalGoodness ThermalGoodness
		{
			get
			{
				return this.thermalGoodness;
			}

			set
			{
				this.thermalGoodness = value;
			}
		}
		public virtual bool MainMeshRendererEnabled => true;

		public Rigidbody SelfRigidbody => this.selfRigidbody;

		public HeightMapMeshDisplacement.MeshHeightMapDisplacementData CurrentMeshHeightMapDisplacementData { get; set; }

		[Header("[ Base Settings ]")]
		[SerializeField]
		private int productID;
		[SerializeField]
		private string variantName;
		[SerializeField]
		private PizzaDecorationProductType productType;
		[SerializeField]
		private Collider mainMeshCollider;
		[SerializeField]
		private MeshRenderer mainMeshRenderer;
		[SerializeField]
		private List<Collider> allColliders;

		[Header("[ Optional Physics Settings ]")]
		[SerializeField]
		private Rigidbody selfRigidbody;
		[SerializeField]
		private float sleepingThreshold = 0.1f;
		[SerializeField]
		private float sleepingTestSecondsDuration = 0.25f;

		[Header("[ Heating ]")]
		[SerializeField]
		[ReadOnly]
		protected ThermalGoodness thermalGoodness;
		[SerializeField]
		[ReadOnly]
		protected float bake;

		private Material mainMeshRendererMaterialInstance;

		protected virtual void OnDestroy()
		{
			// Releases the displacement data attached to this piece, if there is any.
			if (this.CurrentMeshHeightMapDisplacementData != null)
				this.CurrentMeshHeightMapDisplacementData.Clear();
		}

		public virtual void SetAttachedToPizza(int pizzaID)
		{
			this.PizzaIDAttachedTo = pizzaID;
		}

		public virtual void TakeHeat(GoodnesType goodnessType, float heat)
		{
			// The material is updated before HeatTaken is raised, so listeners see the new thermal
			// values and the new visuals.
			this.thermalGoodness.ChangeValues(heat, goodnessType, false);
			this.UpdateMaterialInstanceProperties();
			this.HeatTaken?.Invoke(goodnessType, heat);
		}

		public virtual float GetThermalGoodness(GoodnesType goodnessType)
		{
			return this.thermalGoodness.GetAverageValue(goodnessType);
		}

		public virtual IPizzaDecorationProductSave CreateSaveData()
		{
			return new PizzaDecorationProductBaseSave(this);
		}

		public void StopMoving()
		{
			UnityEngine.Object.DestroyImmediate(this.selfRigidbody);
		}

		protected virtual void Awake()
		{
			this.GramsQuantity = this.ProductID.GetProductDefaultQuantity();
			this.GlobalID = Game.SaveLoadManager.GetGlobalId();
			// Clones the group's template so each piece heats on its own state rather than the
			// shared one.
			this.thermalGoodness = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(this.ProductID).stats.ThermalGoodness.Clone();
			this.thermalGoodness.CreateArea(true);

			if (this.selfRigidbody != null)
			{
				this.selfRigidbody.sleepThreshold = this.sleepingThreshold;
				// Velocities are cleared so the piece settles from rest using the configured sleep
				// threshold.
				this.selfRigidbody.velocity = Vector3.zero;
				this.selfRigidbody.angularVelocity = Vector3.zero;
			}

			this.CurrentTimeSleepTesting = 0;
			// These defaults apply unless sliced-product configuration overrides them; subclass
			// Awake code that runs after this call can override both.
			this.IgnoreMeshDisplacement = false;
			this.IgnoreAffectOtherDisplacement = true;
			this.MeshFlatness = 1;

			if (Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductData(
				this.ProductID, out SlicedProductData slicedProductData))
			{
				this.MeshFlatness = slicedProductData.MeshFlatness;
				this.IgnoreMeshDisplacement = slicedProductData.IgnoreMeshDisplacement;
				this.IgnoreAffectOtherDisplacement = slicedProductData.IgnoreAffectOtherDisplacement;
			}

			this.UpdateMaterialInstanceProperties();
		}

		protected virtual void Update()
		{
			if (this.thermalGoodness != null)
				this.bake = this.thermalGoodness.GetAverageValue(GoodnesType.ThermalBaking);

			if (this.selfRigidbody != null)
			{
				// Stops physics when the body sleeps or after sleepingTestSecondsDuration, for
				// example 0.25 s by default, whichever comes first; the timer starts at zero in
				// Awake.
				if (this.selfRigidbody.IsSleeping()
					|| this.CurrentTimeSleepTesting >= this.sleepingTestSecondsDuration)
				{
					// DestroyImmediate makes selfRigidbody compare equal to null at once, so
					// MeshDisplacementReady is already true later in the same frame.
					UnityEngine.Object.DestroyImmediate(this.selfRigidbody);
				}
			}

			this.CurrentTimeSleepTesting += Time.deltaTime;
		}

		public void UpdateMaterialInstanceProperties()
		{
			float blendValue = this.thermalGoodness.Areas[0].GetVisualStepPercent(out int blendMaskIndex);
			// Keeps the blend just under the next whole stage, for example mask index 1 and a
			// value of 2.3 give 1.9999.
			blendValue = Mathf.Clamp(blendValue, 0f, blendMaskIndex + 1 - 0.0001f);
			this.MainMeshRendererMaterialInstance.SetFloat("_StagesBlend", blendValue);
			this.MainMeshRendererMaterialInstance.SetVector("_StagesBlendMask", STAGE_BLEND_MASKS[blendMaskIndex]);
		}

		public virtual void SetAfterCombine(IPizzaDecorationProduct origin)
		{
			// Replaces the thermal state with a clone of the origin's, so heating this piece later
			// leaves the origin unchanged.
			this.thermalGoodness = origin.ThermalGoodness.Clone();
			this.UpdateMaterialInstanceProperties();
		}
		public virtual void HandleOnAfterDisplace()
		{

		}
	}
}
