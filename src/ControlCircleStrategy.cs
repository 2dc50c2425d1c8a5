/*
 * Moves a held source object within a circle around a start point over the destination, driven by
 * the strategy axes and turned to follow the camera's heading. ExecuteContext reads the clamp
 * radius, move mode and scroll block, picks a start point offset by object type, and registers the
 * movable with the controller. FixedUpdate adds axis input to an offset, clamps it to the radius,
 * turns it by the camera heading and moves the rigidbody at its current height. Update resets the
 * object on the throw button unless scrolling is blocked, and FixedUpdate leaves the body alone
 * while that reset tween runs.
 */
using System;
using LanleTix;
using DG.Tweening;
using UnityEngine;

public class ControlCircleStrategy : BaseContextStrategy
{
    public float Context_ClampRadius { get; set; }
    public float Context_IsMovePositionOrNot { get; set; }
    public float Context_BlockScroll { get; set; }

    private MovablePhysics _movablePhysics;
    private Sequence _resetPositionTween;

    private Vector2 _mouseDelta, _mouseDeltaMultiplied;
    /// <summary>
    /// _mousePosTranslate is the offset added up from input, relative to _startPosition in
    /// camera-heading space; only its X and Z ever change.
    /// </summary>
    private Vector3 _mousePosTranslate, _position, _startPosition, defaultResetPosition;

    private IMovable _movable;

    private Transform childTransform;  // Zmienna do przechowywania dziecka

    private StrategyData strategyData;

    private float objectHeight;
    private float objectWidth;

    /// <summary>
    /// Set for some object types in ExecuteContext, consumed once by CenterObject and cleared in
    /// OnComplete.
    /// </summary>
    private bool shouldCenterObject;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_ClampRadius = GetFloatPropertyValue(strategy, "Context_ClampRadius");
        Context_IsMovePositionOrNot = GetFloatPropertyValue(strategy, "Context_IsMovePositionOrNot");
        Context_BlockScroll = GetFloatPropertyValue(strategy, "Context_BlockScroll");

        // A radius of -1 means it is derived from the destination container's renderer; e.g.
        // extents.x 0.4 gives 0.4 / 2 × 0.85 = 0.17. Without a container the radius is 0, so the
        // offset stays zero and the object stays at the start point.
        if (Context_ClampRadius == -1f)
        {
            Container container = destData.GetComponent<Container>();
            if (container != null)
            {
                Context_ClampRadius = container.PhysicsController.CurrentRenderer.bounds.extents.x / 2f * 0.85f;
            }
            else
            {
                Context_ClampRadius = 0f;
            }
        }

        _movable = srcData.GetComponent<IMovable>();
        _movablePhysics = srcData.GetComponent<MovablePhysics>();

        // World-space renderer bounds taken once on entry, then reused for the type offsets and
        // centering.
        objectHeight = _movablePhysics.CurrentRenderer.bounds.size.y;
        objectWidth = _movablePhysics.CurrentRenderer.bounds.size.x;

        Vector3 fpsCameraForwardDirection = new Vector3(FpsCamera.Me.transform.forward.x, 0f, FpsCamera.Me.transform.forward.z);

        switch (srcData.Type)
        {
            case ContextObjectsTypes.Fluids:
                _startPosition = destData.GetStartPosition(SrcData.Type).position;
                // A carton lying wider than tall is shifted half its width to the right and half
                // away from the camera; e.g. width 0.2 moves it 0.1 each way. Other fluid sources
                // are centered later instead.
                if (srcData.GetComponent<InfiniteFluidProduct>().IsCarton && objectHeight < objectWidth)
                {
                    _startPosition += Quaternion.LookRotation(fpsCameraForwardDirection, Vector3.up) * new Vector3(objectWidth / 2f, 0, objectWidth / 2f);
                }
                else
                {
                    shouldCenterObject = true;
                }
                break;

            case ContextObjectsTypes.Spices:
                // Shifted half the object's height to the right and half away from the camera.
                _startPosition = destData.GetStartPosition(SrcData.Type).position + Quaternion.LookRotation(fpsCameraForwardDirection, Vector3.up) * new Vector3(objectHeight / 2f, 0, objectHeight / 2f);
                break;

            case ContextObjectsTypes.Spawn:
                _startPosition = destData.GetStartPosition(SrcData.Type).position;
                shouldCenterObject = true;
                break;

            case ContextObjectsTypes.BigPot:
                float maxSize = Mathf.Max(objectHeight, objectWidth);
                // Uses the larger dimension and shifts only sideways; e.g. height 0.3 and width
                // 0.5 move it 0.25 to the right.
                _startPosition = destData.GetStartPosition(SrcData.Type).position + Quaternion.LookRotation(fpsCameraForwardDirection, Vector3.up) * new Vector3(maxSize / 2f, 0, 0f);
                break;

            case ContextObjectsTypes.DyeFluid:
                _startPosition = destData.GetStartPosition(SrcData.Type).position;
                shouldCenterObject = true;
                break;

            case ContextObjectsTypes.PizzaDoughBag:
                _startPosition = destData.GetStartPosition(SrcData.Type).position + Quaternion.LookRotation(fpsCameraForwardDirection, Vector3.up) * new Vector3(objectHeight / 2f, 0, objectHeight / 2f);
                break;

            case ContextObjectsTypes.PlasticCup:
                _startPosition = destData.GetStartPosition(SrcData.Type).position;
                shouldCenterObject = true;
                break;

            default:
                _startPosition = destData.GetStartPosition(SrcData.Type).position;
                break;
        }

        // Position the reset tween returns the object to.
        defaultResetPosition = SrcData.transform.position;
        _mousePosTranslate = Vector3.zero;

        ContextStrategyController.Me.CurrentMovable = _movable;
        IsInitialized = true;
        callback?.Invoke();

        // Finds a FluidStrategy queued in the same run; centering waits until that strategy is
        // initialized, and never happens if none is found.
        strategyData = ContextStrategyController.Me.StrategiesToExecute.Find(x => x.Context is FluidStrategy);

        return this;
    }

    protected override void Update()
    {
        if (!CanExecuteContext() || _movablePhysics == null) return;

        // Reset is allowed only when BlockScroll is not greater than zero.
        if (!(Context_BlockScroll > 0f) && Game.Input.Throw.GetButtonDown(true, "context_12"))
        {
            ResetTransform();
        }
    }

    protected override void FixedUpdate()
    {
        if (!CanExecuteContext() || _movablePhysics == null) return;

        // Runs once, on the first physics step after the fluid strategy is initialized, because
        // CenterObject clears the flag.
        if (shouldCenterObject && strategyData != null && strategyData.Context.IsInitialized)
        {
            CenterObject();
        }

        // Set kinematic every step so the body follows the positions set below rather than
        // physics.
        _movablePhysics.MoveRigidbody.isKinematic = true;

        // Example: axis input (1, 0) gives a delta of 0.005, halved to 0.0025 and added to X each
        // physics step.
        _mouseDelta = new Vector2(Game.Input.StrategyHorizontal.GetAxis(), Game.Input.StrategyVertical.GetAxis()) * 0.005f;
        _mouseDeltaMultiplied = _mouseDelta * 0.5f;

        _mousePosTranslate.z += _mouseDeltaMultiplied.y;
        _mousePosTranslate.x += _mouseDeltaMultiplied.x;

        // Clamping the whole vector keeps the offset inside a circle; e.g. (0.3, 0, 0.4) with
        // radius 0.25 becomes (0.15, 0, 0.2).
        Vector3 clampedVector = Vector3.ClampMagnitude(_mousePosTranslate, Context_ClampRadius);

        // Writing the clamped value back stops input past the edge from building up, so reversing
        // moves the object at once.
        _mousePosTranslate.z = clampedVector.z;
        _mousePosTranslate.x = clampedVector.x;

        // Pobieramy kierunek "forward" kamery głównej
        Vector3 cameraForwardDirection = new Vector3(Camera.main.transform.forward.x, 0f, Camera.main.transform.forward.z);

        // Obliczamy pozycję relatywną względem kamery głównej
        _position = _startPosition + (Quaternion.LookRotation(cameraForwardDirection, Vector3.up) * new Vector3(_mousePosTranslate.x, _mousePosTranslate.y, _mousePosTranslate.z));

        // While the reset tween runs, no input position is applied, so the tween alone moves the
        // object.
        if (_movablePhysics != null && _resetPositionTween == null)
        {
            // Zero sets the rigidbody position directly; any other value uses MovePosition. Both
            // keep the source's current Y.
            if (Context_IsMovePositionOrNot == 0f)
            {
                _movablePhysics.MoveRigidbody.position = new Vector3(_position.x, SrcData.transform.position.y, _position.z);
            }
            else
            {
                _movablePhysics.MoveRigidbody.MovePosition(new Vector3(_position.x, SrcData.transform.position.y, _position.z));
            }
        }
    }

    public void ResetTransform()
    {
        // Repeated presses are ignored while a reset is running.
        if (_resetPositionTween != null) return;

        _resetPositionTween = DOTween.Sequence()
            .Append(_movablePhysics.transform.DOLocalMove(defaultResetPosition, 0.25f))
            .OnComplete(() =>
            {
                // A MoveYStrategy on the same GameObject gets its CurrentLevel set to -1.
                var moveYStrategy = GetComponent<MoveYStrategy>();
                if (moveYStrategy != null)
                {
                    moveYStrategy.CurrentLevel = -1;
                }

                // Input added up during the reset is discarded here, so the next step starts at
                // the start point with no offset.
                _mousePosTranslate = Vector3.zero;
                _resetPositionTween = null;
            });
    }

    protected override void OnComplete()
    {
        base.OnComplete();
        // Unregisters the movable that ExecuteContext set on the controller.
        ContextStrategyController.Me.CurrentMovable = null;

        // Clears centering for the next run, because ExecuteContext only sets the flag for some
        // types.
        shouldCenterObject = false;
    }

    // Nowa metoda do wyśrodkowania obiektu
    private void CenterObject()
    {
        // Example: bounds of 0.1 × 0.3 move the start point 0.3 along the child's down direction,
        // once.
        float maxSize = Mathf.Max(objectHeight, objectWidth);
        // The source must have a child; GetChild(0) throws otherwise.
        childTransform = SrcData.transform.GetChild(0);

        // Przechodzimy do lokalnej przestrzeni dziecka, biorąc w pod uwagę jego rotację
        Vector3 localDownDirection = childTransform.TransformDirection(Vector3.down);

        // Przesuwamy _startPosition w lokalnym kierunku dziecka
        _startPosition += localDownDirection * maxSize;

        // Ustawiamy flagę, że obiekt został już wyśrodkowany
        shouldCenterObject = false;
    }
}
