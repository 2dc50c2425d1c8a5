/*
 * Serializable dish-component tuning: toxic taste IDs, multipliers for the perfect, good and
 * eatable ranges, and three unwanted-ingredient ratio thresholds with matching multipliers.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class DishComponentInfos
{
    public List<int> toxicTastesIds;

    public float perfectRangeMultiplier;
    public float goodRangeMultiplier;
    public float eatableRangeMultiplier;

    public float unwantedInsignificantRatio;
    public float unwantedNoticableRatio;
    public float unwantedUnacceptableRatio;

    public float unwantedInsignificantMultiplier;
    public float unwantedNoticableMultiplier;
    public float unwantedUnacceptableMultiplier;
}
