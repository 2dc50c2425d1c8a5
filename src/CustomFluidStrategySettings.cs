/*
 * Inspector-set Y and Z angles and a rotate time, exposed through read-only properties.
 */
using Baking;
using UnityEngine;

public class CustomFluidStrategySettings : MonoBehaviour
{
    [SerializeField] private float contextAngleY;
    [SerializeField] private float contextAngleZ;
    [SerializeField] private float contextRotateTime;

    public float ContextAngleY => contextAngleY;
    public float ContextAngleZ => contextAngleZ;
    public float ContextRotateTime => contextRotateTime;
}
