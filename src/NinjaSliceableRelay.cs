/*
 * Forwards every Slice call unchanged to the assigned NinjaSliceable, letting another object
 * receive hits on its behalf.
 */
using UnityEngine;

public class NinjaSliceableRelay : MonoBehaviour, INinjaSliceable
{
    [SerializeField] public NinjaSliceable actualNinjaSliceable;

    public void Slice(Vector3 sliceDirection, float impactForceMagnitude, bool resetVelocityBeforeImpact)
    {
        actualNinjaSliceable.Slice(sliceDirection, impactForceMagnitude, resetVelocityBeforeImpact);
    }
}
