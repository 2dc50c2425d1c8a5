/*
 * Moves the player's stand camera to the viewpoint stored on SushiCutContextSetupHolder and
 * completes when the move ends. A temporary GameObject serves as the target transform carrying the
 * stored camera position and rotation. Stand.Lock's end callback destroys that object, invokes the
 * caller's callback and completes the strategy.
 */
using UnityEngine;

public class SushiCutCameraLockStrategy : BaseContextStrategy
{
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        SushiCutContextSetupHolder sushiSetupHolder = destData.GetComponent<SushiCutContextSetupHolder>();

        if (sushiSetupHolder == null)
        {
            Debug.LogError("Failed to fetch SushiCutContextSetupHolder from destination.");
            Initialize(true);
            return this;
        }

        Transform cameraPointTransform = new GameObject().transform;
        cameraPointTransform.position = sushiSetupHolder.CameraPosition;
        cameraPointTransform.rotation = sushiSetupHolder.CameraRotation;
        
        destData.GetComponent<Stand>().Lock(cameraPointTransform, new OnMoveEndCallback(() =>
        {
            if (cameraPointTransform != null)
            {
                Destroy(cameraPointTransform.gameObject);
            }

            callback?.Invoke();
            Strategy.Complete();
        }), 0.5f);

        // Initialize(false) keeps the strategy open; completion comes only from the Lock callback.
        Initialize(false);
        return this;
    }
}
