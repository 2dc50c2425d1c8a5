/*
 * Adds bake points to a bakeable product while it overlaps heat sources. Trigger enter and exit
 * maintain the list of overlapping thermal areas and recompute the hottest one after each change.
 * Each frame, when both a hottest area and a bakeable exist, the bakeable receives that area's
 * temperature and the frame time, or its own preferred temperature when forcing is on. The
 * bakeable is taken from a parent in Awake and can be replaced through SetBakeable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    public class BakingThermalSensor : MonoBehaviour
    {
        [SerializeField]
        private bool forceBakeablePreferredTemperature;

        private IBakeable Bakeable { get; set; }
        private IThermalArea HottestThermalArea { get; set; }
        private List<IThermalArea> ThermalAreas { get; set; }

        public void SetBakeable(IBakeable bakeable)
        {
            Bakeable = bakeable; 
        }

        protected virtual void Awake()
        {
            HottestThermalArea = null;
            ThermalAreas = new List<IThermalArea>();
            Bakeable = GetComponentInParent<IBakeable>();
        }

        protected virtual void OnTriggerEnter(Collider other)
        {
            var thermalArea = other.GetComponentInParent<IThermalArea>();
            if (thermalArea != null)
            {
                // Duplicates are kept: an area with two colliders is added twice, and each exit
                // removes one entry, so the area stays active until both colliders have left.
                ThermalAreas.Add(thermalArea);
                HottestThermalArea = GetHottestThermalArea();
            }
        }

        protected virtual void OnTriggerExit(Collider other)
        {
            var thermalArea = other.GetComponentInParent<IThermalArea>();
            if (thermalArea != null)
            {
                ThermalAreas.Remove(thermalArea);
                HottestThermalArea = GetHottestThermalArea();
            }
        }

        protected virtual void Update()
        {
            if (HottestThermalArea == null || Bakeable == null)
            {
                return;
            }

            if (forceBakeablePreferredTemperature)
            {
                // Forcing still requires being inside some thermal area; only the temperature
                // passed in changes.
                Bakeable.ModifyBakePoints(Bakeable.BakingParameters.PreferredCelsiusTemperature, Time.deltaTime);
            }
            else
            {
                Bakeable.ModifyBakePoints(HottestThermalArea.Temperature, Time.deltaTime);
            }
        }

        private IThermalArea GetHottestThermalArea()
        {
            if (ThermalAreas.Count == 0)
            {
                return null;
            }

            IThermalArea hottestThermalArea = null;
            // Starting at float.MinValue lets any finite temperature win; the strict comparison
            // keeps the earliest-entered area on ties, e.g. two areas at 180 yield the first
            // added.
            var lastTemperature = float.MinValue;
            foreach (var thermalArea in ThermalAreas)
            {
                if (thermalArea.Temperature > lastTemperature)
                {
                    hottestThermalArea = thermalArea;
                    lastTemperature = thermalArea.Temperature;
                }
            }
            return hottestThermalArea;
        }
    }
}
