/*
 * Accumulates baking heat on a pizza and drives the dough material from it. SetOwnerPizza hooks
 * the pizza's OnHeatTaken. Each heat event is scaled by a multiplier picked from the current heat
 * and clamped to 0–200. The first time heat passes 120 it snaps once to the midpoint, 100. The
 * handler then refreshes the material blend and raises OnHeatStepReached for each configured
 * threshold crossed. The save round-trips the raw heat and the snap flag, and the raw/burned
 * checks read their thresholds from configuration with fixed fallbacks.
 */
using System;
using Pizza.Saves;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    public class PizzaHeatTakerComponent : MonoBehaviour, IPizzaComponent
    {
        [Serializable]
        public class PizzaHeatTakerComponentSave : PizzaComponentSave
        {
            public float takenHeat;
            public bool takenHeatByMarginAdjusted;

            public PizzaHeatTakerComponentSave()
            {
            }

            public PizzaHeatTakerComponentSave(PizzaHeatTakerComponent owner)
            {
                takenHeat = owner.takenHeat;
                takenHeatByMarginAdjusted = owner.takenHeatByMarginAdjusted;
            }

            public override void ApplySaveData(PizzaBase pizza)
            {
                pizza.PizzaHeatTakerComponent.takenHeat = takenHeat;
                pizza.PizzaHeatTakerComponent.takenHeatByMarginAdjusted = takenHeatByMarginAdjusted;
            }
        }

        public const float MIN_CLAMP_TAKEN_HEAT = 0f;
        public const float MAX_CLAMP_TAKEN_HEAT = 200f;
        private const float MIN_REMAPED_TAKEN_HEAT = 0f;
        private const float MAX_REMAPED_TAKEN_HEAT = 1f;
        private const float TAKEN_HEAT_ADJUST_THRESHOLD = 120f;

        private readonly Color[] STAGE_BLEND_MASKS = new Color[3] { Color.red, Color.green, Color.blue };

        /// <summary>
        /// Until the snap has happened, any raw value above 100 reads as 100. Example: raw 115
        /// before the snap reports 100, while after the snap a raw 115 reports 115.
        /// </summary>
        public float TakenHeat
        {
            get
            {
                if (!takenHeatByMarginAdjusted && takenHeat > OptimalTakenHeat)
                {
                    return OptimalTakenHeat;
                }

                return takenHeat;
            }
        }

        /// <summary>
        /// The fallback threshold is 120. Before the snap TakenHeat never exceeds 100, so with the
        /// fallback a pizza can only count as burned after snapping.
        /// </summary>
        public bool IsBurned => TakenHeat > (Game.Configurations?.Pizza?.PizzaDoughInfo?.ThermalPointToPassScoreStage
            .y).GetValueOrDefault(TAKEN_HEAT_ADJUST_THRESHOLD);

        public bool IsExtremelyBurned => TakenHeat >
                                         (Game.Configurations?.Pizza?.PizzaDoughInfo?.ThermalExtremsPointToPassScoreStage
                                             .y).GetValueOrDefault(166);

        public bool IsRaw => TakenHeat <= (Game.Configurations?.Pizza?.PizzaDoughInfo?.ThermalPointToPassScoreStage.x)
            .GetValueOrDefault(60);

        public bool IsExtremelyRaw => TakenHeat <=
                                      (Game.Configurations?.Pizza?.PizzaDoughInfo?.ThermalExtremsPointToPassScoreStage.x)
                                          .GetValueOrDefault(20);

        /// <summary>
        /// Lerp(0, 200, 0.5) = 100, which is both the snap target and the pre-snap cap.
        /// </summary>
        private float OptimalTakenHeat => Mathf.Lerp(MIN_CLAMP_TAKEN_HEAT, MAX_CLAMP_TAKEN_HEAT, 0.5f);

        private PizzaBase owner;

        [SerializeField]
        private float underMultiplierBake;

        [SerializeField]
        private float overMultiplierBake;

        [SerializeField]
        [ReadOnly]
        private float takenHeat;

        [SerializeField]
        [Header("[ Debug Control ]")]
        private bool enableDebugInput;

        /// <summary>
        /// Used only when enableDebugInput is set, and then copied into takenHeat every frame.
        /// </summary>
        [Range(MIN_CLAMP_TAKEN_HEAT, MAX_CLAMP_TAKEN_HEAT)]
        public float debugTakenHeat;

        /// <summary>
        /// Heat thresholds. Each one crossed upward by a single heat event raises OnHeatStepReached
        /// once.
        /// </summary>
        [SerializeField]
        private float[] heatChangeEventValues;

        private PizzaConstants pizzaConstants;

        /// <summary>
        /// Not serialized by Unity. It survives only through the save class.
        /// </summary>
        private bool takenHeatByMarginAdjusted;

        public event Action OnHeatStepReached;

        /// <summary>
        /// Cached here so UpdateMaterial can already run in Start.
        /// </summary>
        private void Awake()
        {
            pizzaConstants = Game.Configurations.Pizza.Constants.PizzaConstants;
        }

        public void SetOwnerPizza(PizzaBase pizzaBase)
        {
            owner = pizzaBase;
            owner.OnHeatTaken += PizzaBaseOnHeatTaken;
        }

        private void Start()
        {
            UpdateMaterial();
        }

        /// <summary>
        /// The handler runs with zero added heat, so the slider value goes through clamping, the
        /// snap and the material update. A slider value above 120 snaps to 100 the first time.
        /// </summary>
        private void Update()
        {
            if (enableDebugInput)
            {
                takenHeat = debugTakenHeat;
                PizzaBaseOnHeatTaken(0);
            }
        }

        private void OnDestroy()
        {
            owner.OnHeatTaken -= PizzaBaseOnHeatTaken;
        }

        private void PizzaBaseOnHeatTaken(float value)
        {
            // The multiplier depends on the heat before this event. Example: heat 50,
            // under-multiplier 1.5 and value 10 give 65.
            float multiplier = takenHeat > TAKEN_HEAT_ADJUST_THRESHOLD ? overMultiplierBake : underMultiplierBake;
            float newTakenHeat = takenHeat + (value * multiplier);
            float prevTakenHeat = takenHeat;
            takenHeat = Mathf.Clamp(newTakenHeat, MIN_CLAMP_TAKEN_HEAT, MAX_CLAMP_TAKEN_HEAT);

            TryAdjustTakenHeatByMargin();

            UpdateMaterial();

            // Check If New Heat to take reached To Heat Step
            for (int i = 0; i < heatChangeEventValues.Length; i++)
            {
                // Compares the reported (capped) heat against the raw previous value. Example:
                // threshold 100, raw 95 rising to raw 110 before the snap reports 100 and fires.
                if (TakenHeat >= heatChangeEventValues[i] && prevTakenHeat < heatChangeEventValues[i])
                {
                    OnHeatStepReached?.Invoke();
                }
            }
        }

        /// <summary>
        /// Runs at most once per pizza. Example: 118 plus 5 gives 123, which becomes 100 with the
        /// flag set.
        /// </summary>
        private void TryAdjustTakenHeatByMargin()
        {
            if (takenHeat > TAKEN_HEAT_ADJUST_THRESHOLD && !takenHeatByMarginAdjusted)
            {
                takenHeat = OptimalTakenHeat;
                takenHeatByMarginAdjusted = true;
            }
        }

        /// <summary>
        /// Picks the stage band that contains TakenHeat and remaps the heat's place in that band
        /// onto 0..1. Heat below the first transition ratio falls to the last branch, giving blend
        /// 0 with the first mask.
        /// </summary>
        private void UpdateMaterial()
        {
            int step;
            float interpolationValue;
            float zeroTwoTransitionRatio = pizzaConstants.StageOneTwoTransitionRatio;
            float twoThreeTransitionRatio = pizzaConstants.StageTwoThreeTransitionRatio;
            float threeFourTransitionRatio = pizzaConstants.StageThreeFourTransitionRatio;

            if (TakenHeat >= zeroTwoTransitionRatio && TakenHeat < twoThreeTransitionRatio)
            {
                step = 0;
                interpolationValue =
                    TakenHeat.RemapValue(zeroTwoTransitionRatio, twoThreeTransitionRatio, 0f,
                        MAX_REMAPED_TAKEN_HEAT);
                UpdateMaterialProperties(step, interpolationValue);
            }
            else if (TakenHeat >= twoThreeTransitionRatio && TakenHeat < threeFourTransitionRatio)
            {
                step = 1;
                interpolationValue =
                    TakenHeat.RemapValue(twoThreeTransitionRatio, threeFourTransitionRatio, 0f,
                        MAX_REMAPED_TAKEN_HEAT);
                UpdateMaterialProperties(step, interpolationValue);
            }
            else if (TakenHeat >= threeFourTransitionRatio && TakenHeat <= MAX_CLAMP_TAKEN_HEAT)
            {
                step = 2;
                interpolationValue =
                    TakenHeat.RemapValue(threeFourTransitionRatio, MAX_CLAMP_TAKEN_HEAT, 0f,
                        MAX_REMAPED_TAKEN_HEAT);
                UpdateMaterialProperties(step, interpolationValue);
            }
            else
            {
                UpdateMaterialProperties(0, 0f);
            }
        }

        /// <summary>
        /// The step picks the red, green or blue mask. Renderer.material makes a per-renderer
        /// material copy.
        /// </summary>
        private void UpdateMaterialProperties(int step, float interpolationValue)
        {
            owner.PizzaRenderer.material.SetFloat("_StagesBlend", interpolationValue);
            owner.PizzaRenderer.material.SetVector("_StagesBlendMask", STAGE_BLEND_MASKS[step]);
        }

        public PizzaComponentSave Save()
        {
            return new PizzaHeatTakerComponentSave(this);
        }
    }
}
