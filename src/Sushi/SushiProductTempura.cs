/*
 * Tracks a product part's tempura progress: flour, tempura with its temperature and perfect flags,
 * and the oil temperatures recorded at draining. It raises one event per aspect when that aspect
 * is set. The component registers with the save system in Awake and unregisters in OnDestroy.
 * Saving produces a SushiProductTempuraSave keyed by the owning part's GlobalId. Loading returns
 * through SetFromSave, which goes through SetData so that listeners such as the visuals refresh.
 */
using System;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class SushiProductTempura : MonoBehaviour, ISaveable
    {
        public event Action FlourChanged;
        public event Action TempuraChanged;
        public event Action OilDrained;

        [ReadOnly, SerializeField] private SushiProductTempuraData data = new SushiProductTempuraData();
        /// <summary>
        /// Taken from the same GameObject in Awake; SaveYourself needs it for the GlobalId.
        /// </summary>
        [ReadOnly] public ProductPart owner;

        public bool HasFlour => data.hasFlour;
        public bool HasTempura => data.hasTempura;
        public bool HasCorrectTemperature => data.hasCorrectTemperature;
        public bool IsPerfect => data.isPerfect;
        public float OilDrainThermalFrying => data.oilDrainThermalFrying;
        public float OilDrainThermalDeepFrying => data.oilDrainThermalDeepFrying;

        public bool SaveInDefaultSave => true;
        public int SavePriority => 502;

        /// <summary>
        /// Because every field is a value type, the copy can be changed without touching this
        /// component's state.
        /// </summary>
        public SushiProductTempuraData CloneTempuraData() => data.Clone();

        protected void Awake()
        {
            owner = GetComponent<ProductPart>();

            var saveLoadManager = Game.SaveLoadManager;
            saveLoadManager.RegisterToSave(this);
        }

        protected void OnDestroy()
        {
            var saveLoadManager = Game.SaveLoadManager;
            saveLoadManager.UnregisterFromSave(this);
        }

        protected void Start()
        {
        }

        /// <summary>
        /// Raises FlourChanged even when flour was already present.
        /// </summary>
        public void SetHasFlour()
        {
            data.hasFlour = true;
            FlourChanged?.Invoke();
        }

        /// <summary>
        /// Always raises TempuraChanged, unlike SetData, which raises events only for fields that
        /// changed.
        /// </summary>
        public void SetHasTempura(bool correctTemperature, bool isPerfect)
        {
            data.hasTempura = true;
            data.isPerfect = isPerfect;
            data.hasCorrectTemperature = correctTemperature;
            TempuraChanged?.Invoke();
        }

        /// <summary>
        /// The recorded values are what OilDrainTemperaturesDiffer later compares against.
        /// </summary>
        public void SetOilDrained(float currentThermalFrying, float currentThermalDeepFrying)
        {
            data.oilDrainThermalFrying = currentThermalFrying;
            data.oilDrainThermalDeepFrying = currentThermalDeepFrying;
            OilDrained?.Invoke();
        }

        /// <summary>
        /// True when either stored value is not approximately equal to the current one, which
        /// absorbs small float differences.
        /// </summary>
        public bool OilDrainTemperaturesDiffer(float currentThermalFrying, float currentThermalDeepFrying)
        {
            return !Mathf.Approximately(data.oilDrainThermalFrying, currentThermalFrying) ||
                   !Mathf.Approximately(data.oilDrainThermalDeepFrying, currentThermalDeepFrying);
        }

        /// <summary>
        /// The save pack receives the data object itself, not a clone.
        /// </summary>
        public ISavePack SaveYourself() => new SushiProductTempuraSave(owner.GlobalId, data);

        /// <summary>
        /// Compares against the old data before replacing it, so only changed aspects raise events.
        /// A change to hasCorrectTemperature or isPerfect alone raises nothing. newData is stored
        /// as given, not copied.
        /// </summary>
        public void SetData(SushiProductTempuraData newData)
        {
            var flourChanged = newData.hasFlour != data.hasFlour;
            var tempuraChanged = newData.hasTempura != data.hasTempura;
            var oilDrained = newData.oilDrainThermalFrying != data.oilDrainThermalFrying ||
                             newData.oilDrainThermalDeepFrying != data.oilDrainThermalDeepFrying;
            data = newData;

            if (flourChanged)
            {
                FlourChanged?.Invoke();
            }

            if (tempuraChanged)
            {
                TempuraChanged?.Invoke();
            }

            if (oilDrained)
            {
                OilDrained?.Invoke();
            }
        }

        public void SetFromSave(SushiProductTempuraData saveData)
        {
            SetData(saveData);
        }
    }
}
