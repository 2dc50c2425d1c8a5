/*
 * Perk exposing a thermal processing multiplier set in the inspector.
 */
using UnityEngine;
using LanleTix;

public class HotGuy : BasicPerk
{
    [SerializeField] private float thermalProcessingMultiplier;

    public float ThermalProcessingMultiplier => thermalProcessingMultiplier;
}
