/*
 * Serializable entry that holds Min and Max values for one destructible state.
 */
using UnityEngine;
using System;

[Serializable]
public class DestructibleStatesInfo
{
    public DestructibleBase.States state;
    public float Max;
    public float Min;
}
