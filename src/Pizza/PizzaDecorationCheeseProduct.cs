/*
 * Turns this cheese's averaged baking goodness into a ratio and uses it to drive melting and the
 * cheese surface shader. Heat from TakeHeat, state copied in SetAfterCombine, and restores that
 * call RefreshAfterTakeHeat all recompute the ratio from the base class's thermal goodness. The
 * ratio then goes through the same steps each time: a change event when it differs from the last
 * published value, a one-time melt event, then a material update. When debug input is enabled,
 * Update runs the same steps but takes the ratio from an inspector value instead. After
 * displacement, the surface mesh filter reuses the main mesh so both stay the same shape.
 */
using System;
using UnityEngine;
using LanleTix;

namespace Pizza
{
	public class PizzaDecorationCheeseProduct : PizzaDecorationProductBase, IPizzaDecorationCheeseProduct, IPizzaDecorationProduct
	{
		public event Action<IPizzaDecorationCheeseProduct> MeltingBegan;
		public event Action<IPizzaDecorationCheeseProduct> ThermalGoodnessRatioChanged;

		public float ThermalGoodnessRatio { get; private set; }
		/// <summary>
		/// Uses the same &gt;= test as TryTriggerMeltBeginEvent, so MainMeshRendererEnabled turns
		/// false at the exact ratio that hides the main renderer.
		/// </summary>
		public bool IsMelting => ThermalGoodnessRatio >= meltingThermalGoodnessThreshold;
		public override bool MainMeshRendererEnabled => !IsMelting;
		public MeshRenderer CheeseSurfaceMeshRenderer => cheeseSurfaceMeshRenderer;

		private bool MeltingEventTriggered { get; set; }
		private Material CheeseSurfaceMaterialInstance
		{
			get
			{
				// Reading renderer.material makes a per-renderer copy the first time; it is cached
				// here and destroyed in OnDestroy.
				if (cheeseSurfaceMaterialInstance.IsNull())
					cheeseSurfaceMaterialInstance = cheeseSurfaceMeshRenderer.material;
				return cheeseSurfaceMaterialInstance;
			}
		}
		private float PreviousThermalGoodnessRatio { get; set; }
		private MeshFilter MainMeshFilter { get; set; }
		private MeshFilter CheeseSurfaceMeshFilter { get; set; }

		[SerializeField]
		private CheeseType cheeseType;
		[SerializeField]
		private MeshRenderer cheeseSurfaceMeshRenderer;
		[SerializeField]
		private float meltingThermalGoodnessThreshold;
		[Header("[ Debug Control ]")]
		[SerializeField]
		private bool enableDebugInput;
		[SerializeField]
		private float debugThermalGoodnessRatio;
		private Material cheeseSurfaceMaterialInstance;

		public override void TakeHeat(GoodnesType goodnessType, float heat)
		{
			base.TakeHeat(goodnessType, heat);
			this.RefreshAfterTakeHeat(false);
		}

		public override void HandleOnAfterDisplace()
		{
			base.HandleOnAfterDisplace();
			// Copies the displaced main mesh into the surface filter so the melted surface follows
			// the same deformation; it relies on both filters cached in Awake.
			this.CheeseSurfaceMeshFilter.sharedMesh = this.MainMeshFilter.sharedMesh;
		}

		public void RefreshAfterTakeHeat(bool forceRefresh = false)
		{
			// Divides the averaged baking value by 100, for example an average of 60 gives a ratio
			// of 0.6.
			float bakedValue = this.GetThermalGoodness(GoodnesType.ThermalBaking) / 100f;
			this.ThermalGoodnessRatio = bakedValue;

			// forceRefresh raises the event even when the ratio is unchanged; a save restore
			// passes true, so listeners get the loaded value.
			if (ThermalGoodnessRatio != PreviousThermalGoodnessRatio || forceRefresh)
			{
				ThermalGoodnessRatioChanged?.Invoke(this);
				PreviousThermalGoodnessRatio = ThermalGoodnessRatio;
			}

			// The melt check runs before the material update, so the main renderer is hidden in
			// the same call that first sends the melted ratio to the shader.
			this.TryTriggerMeltBeginEvent();
			this.UpdateMaterial();
		}

		protected override void Awake()
		{
			base.Awake();

			// The filters are cached once here; HandleOnAfterDisplace reads both of them.
			this.MainMeshFilter = this.MainMeshRenderer?.GetComponent<MeshFilter>();
			this.CheeseSurfaceMeshFilter = this.CheeseSurfaceMeshRenderer?.GetComponent<MeshFilter>();
			// Reading the property creates the surface material copy here, and the copy is given
			// the shader index of the configured cheese type.
			this.CheeseSurfaceMaterialInstance.SetFloat("_MaterialIndex",
				Game.Services.GetService<PizzaService>().CheeseResourcesManager.GetCheeseTypeMaterialIndex(this.cheeseType));
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Destroys the per-instance material copy made by the lazy getter; the getter creates
			// one first if none exists yet.
			UnityEngine.Object.Destroy(this.CheeseSurfaceMaterialInstance);
		}

		protected override void Update()
		{
			base.Update();

			if (enableDebugInput)
			{
				// Debug mode overwrites the ratio every frame but leaves the thermal goodness
				// unchanged, so the next TakeHeat recomputes the real value.
				this.ThermalGoodnessRatio = this.debugThermalGoodnessRatio;

				if (ThermalGoodnessRatio != PreviousThermalGoodnessRatio)
				{
					ThermalGoodnessRatioChanged?.Invoke(this);
					PreviousThermalGoodnessRatio = ThermalGoodnessRatio;
				}

				this.TryTriggerMeltBeginEvent();
				this.UpdateMaterial();
			}
		}

		private void TryTriggerMeltBeginEvent()
		{
			// The MeltingEventTriggered latch lets the melt event fire at most once; this class
			// never clears it, so a later drop in the ratio does not re-show the main renderer.
			if (this.ThermalGoodnessRatio >= this.meltingThermalGoodnessThreshold && !this.MeltingEventTriggered)
			{
				this.MainMeshRenderer.enabled = false;
				this.MeltingEventTriggered = true;
				this.MeltingBegan?.Invoke(this);
			}
		}

		private void UpdateMaterial()
		{
			this.CheeseSurfaceMaterialInstance.SetFloat("_TemperatureRatio", this.ThermalGoodnessRatio);
		}

		public override void SetAfterCombine(IPizzaDecorationProduct origin)
		{
			// Takes a clone of the origin's thermal goodness, then recomputes the ratio so the
			// events and the material match the copied state.
			this.thermalGoodness = origin.ThermalGoodness.Clone();
			this.RefreshAfterTakeHeat(false);
		}
	}
}
