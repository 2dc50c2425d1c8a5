/*
 * A movable tool holds one loose product as an ID plus a weight in grams and spends it by spawning
 * topping particles over a round area when tilted. Adding a product reads the grams per particle
 * from configuration and rebuilds the particle spawner. Each tilt turns the area size into a
 * particle count through an animation curve, caps it by what the remaining grams can pay for, and
 * subtracts the grams that were actually spawned. The area size is clamped and pushed to both the
 * sight projector and a sensor, whose mask colliders limit where particles land. Visuals refresh
 * after every content change, and content is saved and restored through ToppingDecorationToolSave.
 */
using System.Collections.Generic;
using UnityEngine;
using CS;
using CS.GUI;
using DarkTonic.MasterAudio;

namespace Baking
{
    public class ToppingDecorationTool : MovableTool, IToppingTool, ITiltHandler, IDecorationTool
    {
        [Header("Topping Decoration Tool")]
        [SerializeField] private float spawnAreaMinimumSize            = 0.0f;
        [SerializeField] private float spawnAreaMaximumSize            = 0.0f;
        [SerializeField] private float spawnAreaDefaultSizeForNormalCake = 0.0f;
        [SerializeField] private float spawnAreaDefaultSizeForSmallCake  = 0.0f;
        /// <summary>
        /// Upper bound for LooseProductGrams; every add is clamped to it.
        /// </summary>
        [SerializeField] private float toolMaximumGramsCapacity        = 0.0f;
        [SerializeField] protected SightController sightController     = null;
        /// <summary>
        /// Maps spawn area size to a particle count, which is floored before use.
        /// </summary>
        [SerializeField] private AnimationCurve spawnerRadiusToParticleCount      = null;
        [SerializeField] private ToppingDecorationToolSensor toppingDecorationToolSensor  = null;
        [SerializeField] protected ToppingDecorationToolVisuals toppingDecorationToolVisuals = null;
        [SerializeField] private string spawnToppingSound = "";
        [SerializeField] protected GameObject particleToppingParent = null;

        public bool HasPreferredTiltTime => false;
        public float PreferredTiltTime => 0.0f;

        /// <summary>
        /// The value -1 marks the tool as holding no product.
        /// </summary>
        public int LooseProductID  { get; protected set; } = -1;
        public float LooseProductGrams  { get; protected set; } = 0.0f;

        /// <summary>
        /// Grams one spawned particle costs; set when a product is added and left unchanged by
        /// ClearContent.
        /// </summary>
        public float CurrentGramsPerInstance { get; protected set; } = 0.0f;
        public float ToolMaximumGramsCapacity => toolMaximumGramsCapacity;
        /// <summary>
        /// For example, capacity 50 with 45 grams held leaves 5 grams, clamped so it never goes
        /// negative.
        /// </summary>
        public float ToolRemainingGramsCapacity => Mathf.Clamp(ToolMaximumGramsCapacity - LooseProductGrams, 0.0f, ToolMaximumGramsCapacity);
        public float ToolGramsCapacityRatio => LooseProductGrams / toolMaximumGramsCapacity;
        /// <summary>
        /// Both checks use approximate equality, so tiny float leftovers still count as full or
        /// empty.
        /// </summary>
        public bool IsFull  => Mathf.Approximately(LooseProductGrams, ToolMaximumGramsCapacity);
        public bool IsEmpty  => Mathf.Approximately(LooseProductGrams, 0);

        // Clamp values
        private float SpawnAreaMinimumSize            => spawnAreaMinimumSize;
        private float SpawnAreaMaximumSize            => spawnAreaMaximumSize;
        private float SpawnAreaDefaultSizeForNormalCake => spawnAreaDefaultSizeForNormalCake;
        private float SpawnAreaDefaultSizeForSmallCake  => spawnAreaDefaultSizeForSmallCake;

        // State
        private float SpawnAreaSize { get; set; } = 0.0f;

        protected ParticleTopping CurrentParticleTopping { get; set; } = null;
        private List<Collider> CurrentToppingMaskColliders { get; set; } = new List<Collider>();

        public DecorationPhase AssignDecorationPhase => DecorationPhase.Topping;

        public override void Awake()
        {
            base.Awake();

            Game.SaveLoadManager.RegisterToSave(this);

            // This first size update runs before the sight controller is initialised; the call
            // below repeats it afterwards so the projector receives the size too.
            ResetSpawnAreaSize();

            sightController.Initialize(this, 0.0f);

            // Uses zero duration so the starting content, empty by default, is shown without a
            // tween.
            toppingDecorationToolVisuals?.UpdateVisualsByToppingType(LooseProductID, ToolGramsCapacityRatio, 0.0f);
            UpdateStateAfterSpawnAreaChanged();
        }

        protected override void OnDestroy()
        {
            Game.SaveLoadManager.UnregisterFromSave(this);
            base.OnDestroy();
        }

        /// <summary>
        /// Sizes are clamped, so repeated deltas stop at the minimum or maximum.
        /// </summary>
        public void ChangeSpawnAreaSize(float sizeDelta)
        {
            SetSpawnAreaSize(SpawnAreaSize + sizeDelta);
        }

        /// <summary>
        /// Resetting and selecting the normal size both apply the normal-cake default.
        /// </summary>
        public void ResetSpawnAreaSize()
        {
            SetSpawnAreaSize(SpawnAreaDefaultSizeForNormalCake);
        }
        public void SetNormalSpawnAreaSize()
        {
            SetSpawnAreaSize(SpawnAreaDefaultSizeForNormalCake);
        }
        public void SetSmallSpawnAreaSize()
        {
            SetSpawnAreaSize(SpawnAreaDefaultSizeForSmallCake);
        }

        /// <summary>
        /// Each tilt start spends one batch; tilt end does nothing.
        /// </summary>
        public void OnTiltBegin(float duration)
        {
            SpawnTopping();
        }

        public void OnTiltEnd()
        {
        }
        /// <summary>
        /// Restores only when the saved ID is not -1, going through AddLooseProduct, so the same
        /// validity check and capacity clamp apply and the spawner is rebuilt.
        /// </summary>
        public void AfterLoadApply(ToppingDecorationToolSave save)
        {
            if(save.LooseProductID != -1)
            {
                AddLooseProduct(save.LooseProductID, save.LooseProductGrams, 0.0f);
            }
        }

        /// <summary>
        /// Spends product for one spawn and returns the grams consumed.
        /// </summary>
        public float SpawnTopping()
        {
            // With no spawner, nothing is spent and 0 is returned.
            if (CurrentParticleTopping == null || CurrentParticleTopping.ParticlesSpawner == null)
                return 0.0f;

            CurrentParticleTopping.ParticlesSpawner.SetSpawnMaskColliders(toppingDecorationToolSensor.CurrentToppingMaskColliders);

            // Worked example: 10 grams at 0.5 grams each allows up to 20 particles. If the curve
            // gives 35.7, the floor makes it 35 and the clamp makes it 20. If the spawner places
            // 18, then 9 grams are consumed and 1 gram is left.
            int maxPossibleParticleCount = (int)Mathf.Clamp(LooseProductGrams / CurrentGramsPerInstance, 0.0f, float.MaxValue);

            int desiredSpawnedParticleCount = Mathf.FloorToInt(spawnerRadiusToParticleCount.Evaluate(SpawnAreaSize));
            desiredSpawnedParticleCount = Mathf.Clamp(desiredSpawnedParticleCount, 0, maxPossibleParticleCount);

            // The spawner may place fewer particles than requested, so consumption uses its
            // returned count.
            int actualSpawnedParticleCount = CurrentParticleTopping.ParticlesSpawner.SpawnParticles(desiredSpawnedParticleCount, SpawnAreaSize);

            float consumedLooseProductGrams = Mathf.Clamp(actualSpawnedParticleCount * CurrentGramsPerInstance, 0.0f, LooseProductGrams);
            LooseProductGrams -= consumedLooseProductGrams;

            // The sound plays only while grams remain after this spend.
            if(ToolGramsCapacityRatio > .0f && string.IsNullOrEmpty(spawnToppingSound) == false)
                MasterAudio.PlaySound3DAtTransformAndForget(spawnToppingSound, transform, 1.0f, null, 0.0f, null, null);
            
            toppingDecorationToolVisuals?.UpdateVisualsByToppingType(LooseProductID, ToolGramsCapacityRatio, 0.1f);

            // Any remainder below one gram is discarded, so the tool reads as empty instead of
            // holding a sliver. In the example above, exactly 1 gram stays.
            if (LooseProductGrams < 1.0f)
                ClearContent(0.1f);

            return consumedLooseProductGrams;
        }

        /// <summary>
        /// A product is valid when configuration holds decoration data for its ID.
        /// </summary>
        public bool IsLooseProductValid(int looseProductID)
        {
            return Game.Configurations.Baking.LooseProducts.FindLooseProductDecorationData(looseProductID) != null;
        }

        public bool CanAddProduct(int looseProductID)
        {
            // Accepts a valid product into an empty tool, or the same product into a tool that is
            // not full. For example, a tool holding 5 grams of product 3 refuses product 7 but
            // accepts more of product 3.
            return IsLooseProductValid(looseProductID) && looseProductID != -1 && (IsEmpty || looseProductID == LooseProductID && IsFull == false);
        }

        /// <summary>
        /// The quantity is clamped, so overflow is dropped: with capacity 50, adding 10 grams to 45
        /// leaves 50.
        /// </summary>
        public virtual void AddLooseProduct(int looseProductID, float quantity, float duration)
        {
            if (CanAddProduct(looseProductID) == false)
                return;

            LooseProductID = looseProductID;
            LooseProductGrams = Mathf.Clamp(LooseProductGrams + quantity, 0.0f, ToolMaximumGramsCapacity);

            LooseProductDecorationData currentDecorationData = Game.Configurations.Baking.LooseProducts.FindLooseProductDecorationData(LooseProductID);
            if(currentDecorationData != null)
            {
                CurrentGramsPerInstance = currentDecorationData.GetQuantityPerInstance();
                toppingDecorationToolVisuals?.UpdateVisualsByToppingType(LooseProductID, ToolGramsCapacityRatio, duration);
            }

            // The spawner is rebuilt on every successful add, even for the product already held.
            CreateToppingParticleSpawner();
        }

        public void ClearContent(float duration)
        {
            LooseProductID = -1;
            LooseProductGrams = 0.0f;

            toppingDecorationToolVisuals?.UpdateVisualsByToppingType(LooseProductID, ToolGramsCapacityRatio, duration);
        }

        /// <summary>
        /// Destroys the previous spawner first, so only one exists at a time.
        /// </summary>
        protected virtual void CreateToppingParticleSpawner()
        {
            if(CurrentParticleTopping != null)
            {
                MonoBehaviour.Destroy(CurrentParticleTopping.gameObject);
            }

            LooseProductDecorationData currentDecorationData = Game.Configurations.Baking.LooseProducts.FindLooseProductDecorationData(LooseProductID);
            if(currentDecorationData != null)
            {
                // If no particles are created, CurrentParticleTopping ends up null and
                // SpawnTopping returns 0 until the next add.
                ParticleSystem particleTopping = LanleTix.Singleton<QualityManager>.Me.TryCreateParticles(currentDecorationData.DecorationToolParticleType, particleToppingParent.transform);
                CurrentParticleTopping = particleTopping?.GetComponent<ParticleTopping>();
                CurrentParticleTopping?.SetupBaking(
                    LooseProductID,
                    CurrentGramsPerInstance,
                    currentDecorationData.IntensityMultiplier
                );
            }           
        }

        private void SetSpawnAreaSize(float newSize)
        {
            // Every size change passes through this clamp and then propagates to the projector and
            // sensor.
            SpawnAreaSize = Mathf.Clamp(newSize, SpawnAreaMinimumSize, SpawnAreaMaximumSize);
            UpdateStateAfterSpawnAreaChanged();
        }

        /// <summary>
        /// Null checks allow the call from Awake when either reference is unassigned.
        /// </summary>
        private void UpdateStateAfterSpawnAreaChanged()
        {
            if(sightController != null)
            {
                sightController.SetProjectorSize(SpawnAreaSize);
            }

            if(toppingDecorationToolSensor != null)
            {
                toppingDecorationToolSensor.SpawnAreaSize = SpawnAreaSize;
            }
        }

        protected override void sendInfoToHoverWindow()
        {
            GUIKitchen.Me.hoverWindow.Show(this);
        }

        /// <summary>
        /// Save data is built from the tool's current state through Set.
        /// </summary>
        public override MovableSave SaveMovable()
        {
            return new ToppingDecorationToolSave().Set(this);
        }
    }
}
