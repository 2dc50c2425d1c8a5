/*
 * Shifts the destination's start point for the source's type by a configured offset while this
 * strategy exists, and restores it on destroy. When IsFlexible is zero, the offset is added along
 * the world axes. Any other value first turns the offset to match the camera's horizontal heading.
 */
using System;
using LanleTix;
using UnityEngine;

public class ChangeStartPosition : BaseContextStrategy
{
    private Vector3 _originalStartPostion;

    public float Context_IsFlexible { get; set; }
    public float Context_AddStartYPos { get; set; }
    public float Context_AddStartXPos { get; set; }
    public float Context_AddStartZPos { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_IsFlexible = GetFloatPropertyValue(strategy, "Context_IsFlexible");
        Context_AddStartYPos = GetFloatPropertyValue(strategy, "Context_AddStartYPos");
        Context_AddStartXPos = GetFloatPropertyValue(strategy, "Context_AddStartXPos");
        Context_AddStartZPos = GetFloatPropertyValue(strategy, "Context_AddStartZPos");

        // Saved before any change so OnDestroy can put the start point back.
        _originalStartPostion = DestData.GetStartPosition(srcData.Type).transform.position;

        // Example: an offset of (0, 0.1, 0) raises the point by 0.1 on Y, whichever way the camera
        // faces.
        if (Context_IsFlexible == 0f)
        {
            var newPosition = DestData.GetStartPosition(srcData.Type).position;
            newPosition.y += Context_AddStartYPos;
            newPosition.x += Context_AddStartXPos;
            newPosition.z += Context_AddStartZPos;
            DestData.GetStartPosition(srcData.Type).position = newPosition;
        }
        else
        {
            var defaultStartPosition = DestData.GetStartPosition(srcData.Type).position;
            // Y is zeroed so only the camera's heading turns the offset, not its pitch.
            var fpsCameraForwardDirection = new Vector3(
                Camera.main.transform.forward.x,
                0f,
                Camera.main.transform.forward.z);

            // Example: an offset of (0, 0, 0.2) with the camera facing world +X moves the point
            // 0.2 along +X.
            var newPosition = defaultStartPosition + 
                (Quaternion.LookRotation(fpsCameraForwardDirection.normalized, 
                    Vector3.up) *
                    new Vector3(this.Context_AddStartXPos, this.Context_AddStartYPos, this.Context_AddStartZPos));

            DestData.GetStartPosition(srcData.Type).position = newPosition;
        }

        Initialize(true);

        return this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Restores the world position captured in ExecuteContext.
        DestData.GetStartPosition(SrcData.Type).position = _originalStartPostion;
    }
}
