/*
 * Each frame, places the destination object where the mouse ray hits layer 30 within 2.5 units,
 * 0.02 units out from the surface, facing into it. On a miss the object stays where it is.
 */
using System;
using UnityEngine;
using LanleTix;

public class DestObjToRayPoint : BaseContextStrategy
{
    public float Context_NormalVectorMultipler { get; set; }
    RaycastHit _hit;
    GameObject _dest;
    Rigidbody _destRB;
    const int layers = 1 << 30;


    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_NormalVectorMultipler = GetFloatPropertyValue(strategy, "Context_NormalVectorMultipler");

        // The callback runs before IsInitialized is set and before the destination is captured.
        callback?.Invoke();
        IsInitialized = true;

        _dest = destData.gameObject;
        _destRB = destData.GetComponent<Rigidbody>();

        return this;
    }

    protected override void Update()
    {
        base.Update();

        Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;

        Cursor.lockState = CursorLockMode.None;

        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out _hit, 2.5f, layers))
        {
            // Looking along the inverted normal makes the object's forward axis point into the
            // surface.
            var rotationRestore = -_hit.normal.normalized;
            _dest.transform.position = _hit.point + _hit.normal.normalized * 0.02f;
            _dest.transform.rotation = Quaternion.LookRotation(rotationRestore);
        }
    }
}
