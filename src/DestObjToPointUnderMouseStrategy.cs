/*
 * Moves the destination object to where a virtual screen pointer's ray hits, raising it along the
 * surface normal and by half a product part's height, and turns it smoothly to follow the surface.
 * The strategy axes drive the pointer, not the mouse. ExecuteContext registers the source's
 * IMovable as the controller's CurrentMovable, and OnComplete clears it.
 */
using UnityEngine;
using LanleTix;
using System;

public class DestObjToPointUnderMouseStrategy : BaseContextStrategy
{
    public float Context_NormalVectorMultipler { get; set; }
    /// <summary>
    /// Mask that selects only layer 30.
    /// </summary>
    private const int Layers = 1 << 30;
    
    private RaycastHit _hit;
    private GameObject _destGameObject;
    private Vector3 _rayPosition;
    /// <summary>
    /// How far along the pointer ray to hold the object on a miss: half the camera's distance to
    /// the last hit object, starting at 1.
    /// </summary>
    private float _lastKnownDistance = 1f;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_NormalVectorMultipler = GetFloatPropertyValue(strategy, "Context_NormalVectorMultipler");

        Initialize(false);

        _destGameObject = DestData.gameObject;

        var movable = srcData.GetComponent<IMovable>();

        if (movable != null)
        {
            ContextStrategyController.Me.CurrentMovable = movable;
        }

        // The pointer starts at the screen centre, in pixels.
        _rayPosition = new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2);
        return this;
    }

    protected override void Update()
    {
        base.Update();

        Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;

        Cursor.lockState = CursorLockMode.None;
        var deltaTime = LanleTix.Singleton<ContextStrategyController>.Me.UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

        // A full axis moves the pointer 400 pixels per second; the lines below clamp it to the
        // screen.
        _rayPosition += new Vector3(Game.Input.StrategyHorizontal.GetAxis(false),Game.Input.StrategyVertical.GetAxis(false)) * deltaTime * 400f;

        _rayPosition.x = Mathf.Clamp(_rayPosition.x, 0f, Camera.main.pixelWidth);
        _rayPosition.y = Mathf.Clamp(_rayPosition.y, 0f, Camera.main.pixelHeight);
        
        if (Physics.Raycast(Camera.main.ScreenPointToRay(_rayPosition), out _hit, 2.5f, Layers))
        {
            var part = _hit.transform.GetComponentInParent<ProductPart>();
            var partBasedMoveUpVector = Vector3.zero;
            if (part != null && part.PhysicsController != null && part.PhysicsController.CurrentRenderer != null)
            {
                var bounds = part.PhysicsController.CurrentRenderer.bounds;
                // Half the part's renderer height, so the part rests on the surface instead of
                // sinking halfway into it.
                partBasedMoveUpVector.y = bounds.extents.y;
            }

            var direction = -_hit.normal.normalized;
            _destGameObject.transform.position = (_hit.point + _hit.normal.normalized * Context_NormalVectorMultipler) + partBasedMoveUpVector;
            // The direction is negated twice, so the look rotation faces along the normal. The
            // extra 90 degrees about X is applied to it below.
            var targetRotation = Quaternion.LookRotation(-direction);
            // The blend factor is deltaTime×8, about 0.13 per frame at 60 fps, so the rotation
            // eases toward its target.
            _destGameObject.transform.rotation = Quaternion.Lerp(_destGameObject.transform.rotation, (targetRotation * Quaternion.Euler(90f, 0f, 0f)), 0f + (deltaTime * 8f));

            _lastKnownDistance = Vector3.Distance(_hit.transform.position, Camera.main.transform.position) / 2;
        }
        else
        {
            var ray = Camera.main.ScreenPointToRay(_rayPosition);
            // On a miss, the object floats along the pointer ray at the last known distance.
            _destGameObject.transform.position = Camera.main.transform.position + ray.direction.normalized * _lastKnownDistance;
        }
    }

    protected override void OnComplete()
    {
        base.OnComplete();

        LanleTix.Singleton<ContextStrategyController>.Me.CurrentMovable = null;
    }
}
