/*
 * Adds no members to BasicPerk and keeps only the inherited unlock state.
 */
using UnityEngine;

public class ThermalVision : BasicPerk
{
}
