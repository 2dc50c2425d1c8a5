/*
 * Runs the tamagoyaki cooking state inside a pan Container. BeginProcess starts it with a product
 * and a liquid layer. GainHeat heats the product at a reduced rate unless the container's fluid
 * quantity lies in the proper range. Roll consumes the liquid and AddLiquid adds the next layer,
 * repeating until MaximumRollCount rolls. Init subscribes to the container's fluid changes, and a
 * disallowed liquid or too much fluid turns the product back into liquid. The save data holds the
 * stats, roll index and liquid flag, and loading it redraws the visuals.
 */
using System;
using Sushi.Configuration;
using UnityEngine;

namespace Sushi
{
    public class TamagoyakiFryingLogic : MonoBehaviour
    {
        /// <summary>
        /// A null productPartStats in saved data means no process was running.
        /// </summary>
        [Serializable]
        public class SaveData
        {
            public ProductPartStats productPartStats;
            public int currentRollIndex;
            public bool hasLiquid;
        }

        [SerializeField] private TamagoyakiFryingVisuals visuals;
        private SushiTamagoyakiConfiguration Config => Game.Configurations.Sushi.Tamagoyaki;

        private Container owner;
        public ProductPartStats ProductPartStats { get; private set; }
        public int CurrentRollIndex { get; private set; }
        public bool HasLiquid { get; private set; }

        /// <summary>
        /// Non-null stats is the only marker of a running process, and every other state check
        /// depends on it.
        /// </summary>
        public bool IsActive => ProductPartStats != null;

        // Returns true if the product has been fully rolled.
        public bool IsDone => IsActive && CurrentRollIndex >= Config.MaximumRollCount;

        public bool HasRemainingRolls => IsActive && !IsDone;

        /// <summary>
        /// Rolling needs the average frying temperature in the half-open rolling range and an
        /// unrolled liquid layer.
        /// </summary>
        public bool CanRoll => IsActive && !IsDone && IsTemperatureWithinRollingRange() && HasLiquid;

        /// <summary>
        /// The visuals stay hidden until BeginProcess or a load shows them.
        /// </summary>
        private void Awake()
        {
            visuals.Init();
            visuals.Hide();
        }

        /// <summary>
        /// Re-blends the mesh colors every frame from the product's current thermal state.
        /// </summary>
        private void Update()
        {
            if (ProductPartStats != null)
            {
                visuals.RefreshByOriginalProduct(ProductPartStats);
            }
        }

        /// <summary>
        /// The owner is needed by GainHeat and the fluid handler, and Deinit must undo this
        /// subscription.
        /// </summary>
        public void Init(Container container)
        {
            owner = container;
            owner.OnFluidQuantityChange += HandleOnFluidQuantityChange;
        }

        public void Deinit()
        {
            owner.OnFluidQuantityChange -= HandleOnFluidQuantityChange;
            owner = null;
        }

        /// <summary>
        /// The first layer counts as present liquid, so a roll is possible once the temperature is
        /// in range.
        /// </summary>
        public void BeginProcess(ProductPartStats productPartStats)
        {
            ProductPartStats = productPartStats;
            CurrentRollIndex = 0;
            HasLiquid = true;

            visuals.Show();
            visuals.SetLiquidActive(HasLiquid);
            visuals.SetLiquidDefaultStage();
        }

        public void EndProcess()
        {
            ProductPartStats = null;
            CurrentRollIndex = 0;
            HasLiquid = false;

            visuals.Hide();
        }

        /// <summary>
        /// The caller must check IsActive first, because the stats are used without a null check.
        /// If the proper range is (10, 20), a fluid quantity of 15 heats at full rate, while 25 or
        /// no fluid uses the improper multiplier.
        /// </summary>
        public void GainHeat(float deltaTime, float heat, GoodnesType goodnesType)
        {
            // The Unity object check treats a missing or destroyed owner as having no fluid.
            ProductPartStats mixture = owner ? owner.GetFluid() : null;

            float heatMultiplier = Config.TamagoyakiImproperLiquidHeatMultiplier;
            if (mixture != null)
            {
                Vector2 validQuantityRange = Config.TamagoyakiProperFryLiquidRange;
                float minValid = validQuantityRange.x;
                float maxValid = validQuantityRange.y;
                bool hasValidLiquid = mixture.quantity >= minValid && mixture.quantity <= maxValid;
                if (hasValidLiquid)
                {
                    heatMultiplier = 1;
                }
            }

            ProductPartStats.ReceiveHeating(deltaTime, heat * heatMultiplier, goodnesType, false);
        }

        /// <summary>
        /// Liquid can only be added after a roll has used up the previous layer, within the
        /// mix-adding temperature range, and before the final roll.
        /// </summary>
        public bool CanAddLiquid()
        {
            return IsActive && IsTemperatureWithinMixAddingRange() && !HasLiquid && !IsDone;
        }

        public void AddLiquid(float quantity)
        {
            ProductPartStats.quantity += quantity;

            HasLiquid = true;

            // Zeroing the thermals makes the new layer start cooking from cold instead of
            // inheriting the previous heat.
            ResetThermals();

            visuals.SetLiquidActive(HasLiquid);
            visuals.SetLiquidDefaultStage();
        }

        /// <summary>
        /// If rolling is not allowed, nothing happens and finished is never called.
        /// </summary>
        public void Roll(Action<bool> finished)
        {
            if (CanRoll && HasRemainingRolls)
            {
                CurrentRollIndex += 1;
                // The liquid is marked consumed at once, but the renderer is hidden only in the
                // callback after the roll animation ends.
                HasLiquid = false;

                visuals.VisualizeRoll(CurrentRollIndex, () =>
                {
                    visuals.SetLiquidActive(HasLiquid);

                    // The callback receives true only after the final roll.
                    finished?.Invoke(IsDone);
                });
            }
        }

        private void ResetThermals()
        {
            // Reset the thermals.
            foreach (var area in ProductPartStats.thermalGoodness.Areas)
            {
                area.SetVisualValue(0.0f);
                foreach (var type in GoodnessTypes.Array)
                {
                    area.SetPointValue(type, 0.0f);
                }
            }
        }

        private bool IsTemperatureWithinRollingRange()
        {
            var temperature = ProductPartStats.thermalGoodness.GetAverageValue(GoodnesType.ThermalFrying);
            // The upper bound is exclusive, so a temperature exactly at RollingTempRangeMax cannot
            // roll.
            var withinRange = temperature >= Config.RollingTempRangeMin && temperature < Config.RollingTempRangeMax;
            return withinRange;
        }

        private bool IsTemperatureWithinMixAddingRange()
        {
            var temperature = ProductPartStats.thermalGoodness.GetAverageValue(GoodnesType.ThermalFrying);
            var withinRange = temperature >= Config.MixAddingTempRangeMin && temperature < Config.MixAddingTempRangeMax;
            return withinRange;
        }

        /// <summary>
        /// Reacts to any fluid change while cooking. A liquid product outside the allowed list, or
        /// a total above the top of the proper range, ends the process.
        /// </summary>
        private void HandleOnFluidQuantityChange()
        {
            if (!IsActive)
            {
                return;
            }

            Vector2 properFryLiquidRange = Config.TamagoyakiProperFryLiquidRange;
            ProductPartStats mixture = owner.GetFluid();

            if (mixture == null)
            {
                return;
            }

            foreach (var flavorPair in mixture.takenFlavours)
            {
                if (Game.Configurations.Common.Products.GetProductByID(flavorPair.Key).type == ProductType.Liquid &&
                    !Config.IsLiquidAllowedForTamagoyaki(flavorPair.Key))
                {
                    TransformTamagoyakiIntoLiquid();
                    return;
                }
            }

            // Only the upper bound ends the process here. Too little fluid just slows heating in
            // GainHeat.
            float maxValidQuantity = properFryLiquidRange.y;

            if (owner.FluidsQuantity > maxValidQuantity)
            {
                TransformTamagoyakiIntoLiquid();
            }
        }

        private void TransformTamagoyakiIntoLiquid()
        {
            // Unsubscribing while clearing and refilling keeps the fluid changes this causes from
            // re-entering the handler.
            owner.OnFluidQuantityChange -= HandleOnFluidQuantityChange;
            owner.ClearContaierFromFluid();
            // The quantity is read before EndProcess clears the stats.
            ContainerHelpers.AddLiquidToContainer(owner, 6116, ProductPartStats.quantity);
            EndProcess();
            owner.OnFluidQuantityChange += HandleOnFluidQuantityChange;
        }

        public SaveData GetSaveData()
        {
            return new SaveData
            {
                hasLiquid = HasLiquid,
                currentRollIndex = CurrentRollIndex,
                productPartStats = ProductPartStats
            };
        }

        public void LoadSaveData(SaveData save)
        {
            HasLiquid = save.hasLiquid;
            CurrentRollIndex = save.currentRollIndex;
            ProductPartStats = save.productPartStats;

            // With null stats nothing is shown, because Awake already hid the visuals.
            if (ProductPartStats != null)
            {
                // Resets the active thermal, else it will be vanish after load.
                ProductPartStats.thermalGoodness.LoadArea(0);
                RestoreVisualsState();
            }
        }

        /// <summary>
        /// A nonzero roll index jumps the roll animation to its end, so the saved roll stage shows
        /// without replaying.
        /// </summary>
        private void RestoreVisualsState()
        {
            visuals.Show();
            visuals.SetLiquidActive(HasLiquid);
            if (HasLiquid)
            {
                visuals.SetLiquidDefaultStage();
            }

            if (CurrentRollIndex != 0)
            {
                visuals.PlayRollAnimation(CurrentRollIndex, instantComplete: true);
            }
        }
    }
}
