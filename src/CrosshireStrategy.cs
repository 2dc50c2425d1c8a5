/*
 * Drives a spatula-style tool in two modes each frame. When the tool holds no products and rotate
 * mode is off, a raycast from the world-space virtual cursor against the Ingredient layer outlines
 * the product under it, and a left-click picks that product onto the tool's spawn point.
 * Otherwise, holding left-click rotates the tool about Z from accumulated input, and a flip input
 * tweens it 180 degrees and back. _canContinue pauses Update while tweens or pickups run.
 * ExecuteContext must run first to fetch the components, the control strategy entry and the
 * tutorial index, and OnComplete unlocks input and hides the cursor and sight.
 */
using System;
using System.Collections;
using System.Linq;
using CS.GUI;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

public class CrosshireStrategy : BaseContextStrategy
{
    /// <summary>
    /// Cleared while a pick-up or rotation tween is running, so Update does nothing until that
    /// tween's or pickup's completion callback sets it back.
    /// </summary>
    bool _canContinue = true;
    ProductPart _productPart;
    ProductPart _lastProductPart;
    SpatulaController _tool;
    private SightController sightController;

    /// <summary>
    /// Accumulated scaled input collected only while left-click is held; only its x component
    /// drives the Z rotation target.
    /// </summary>
    Vector2 _mousePosRotate;

    Vector2 _mouseDelta;

    private MovablePhysics _movablePhysics;

    Quaternion _rotation;

    /// <summary>
    /// _rotZTarget is the wanted Z offset in degrees, _rotZ the smoothed offset and _rotVelZ the
    /// SmoothDampAngle velocity state. _startPosZ is the tool's Z angle at entry, which is added to
    /// every rotation and used as the rest angle.
    /// </summary>
    float _rotZTarget;
    float _rotZ;
    float _rotVelZ;
    float _startPosZ;
    private StrategyData _strategy;
    /// <summary>
    /// Index of the AnimationName tutorial, or -1 when there is none; Update guards it with
    /// ElementAtOrDefault before writing.
    /// </summary>
    private int _index;

    /// <summary>
    /// Set on entry when the tool already carries products, and again after a pick completes; while
    /// true, Update stays in rotate mode.
    /// </summary>
    public bool _holdLeftClickToRotate = false;
    /// <summary>
    /// Active DOTween rotation tween; while it is non-null the input rotation branch is skipped.
    /// </summary>
    Tween _tweeer;
    bool _lockCursor;

    private const string FLIP_PRODUCT = "inputAction_Spatula Flip Product";

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy,
        Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);
        // Kitchen input stays locked for the strategy's lifetime and is unlocked in OnComplete.
        Game.KitchenServices.KitchenInput.IsLocked = true;
        Game.KitchenServices.KitchenInput.SetCursor(true, false);
        
        // The virtual cursor is bounded by the current screen resolution and starts at the centre,
        // so the first pick-up raycast comes from mid-screen.
        GUIKitchen.Me.WorldSpaceVirtualCursor.Init(null, () => new Vector2(Screen.currentResolution.width, Screen.currentResolution.height), null, false);
        GUIKitchen.Me.WorldSpaceVirtualCursor.ResetToCenter();
        
        _tool = SrcData.GetComponent<SpatulaController>();
        _movablePhysics = SrcData.GetComponent<MovablePhysics>();
        sightController = SrcData.GetComponentInChildren<SightController>();
        _startPosZ = SrcData.transform.rotation.eulerAngles.z;
        // Update reads and writes this entry every frame, so a circle or square control strategy
        // must be among those queued to execute.
        _strategy = ContextStrategyController.Me.StrategiesToExecute.Find(x => x.Context is ControlCircleStrategy || x.Context is ControlSquareStrategy);
        _index = _strategy.Strategy.Tutorials.FindIndex(value => value.TutorialType == ContextTutorial.TutorialTypes.AnimationName);
        // Without a spatula the method returns before Initialize is called.
        if (_tool == null)
        {
            return this;
        }

        // Entering with products already on the tool puts Update straight into rotate mode.
        _holdLeftClickToRotate = IsToolWithProducts();

        Initialize(false);

        return this;
    }

    protected override void Update()
    {
        if (!CanExecuteContext() || !_canContinue)
        {
            return;
        }

        if (IsToolWithProducts() || _holdLeftClickToRotate)
        {
            // The tutorial prompt shows the rotate text in this branch and the pick-up text in the
            // other one.
            if (_strategy.Strategy.Tutorials.ElementAtOrDefault(_index) != null)
            {
                _strategy.Strategy.Tutorials[_index].TutorialValue = "context_10";
            }
            if (_tweeer == null)
            {
                // Axis input is scaled by 0.005 and then zeroed unless left-click is held, so
                // rotation only accumulates while the button is down.
                _mouseDelta = new Vector2(Game.Input.StrategyHorizontal.GetAxis(),
                    Game.Input.StrategyVertical.GetAxis()) * 0.005f;
                bool isLeftClickPressed = Game.Input.LeftClick.GetButton(true, "tut_rotate");
                
                // The control strategy is blocked only while the player is actively rotating.
                _strategy.Context.IsBlocked = isLeftClickPressed;
                
                _mouseDelta *= isLeftClickPressed ? 1 : 0;
                _mousePosRotate += _mouseDelta;
                // Example: an x axis of 2 held for 10 frames adds 0.1 to _mousePosRotate.x, which
                // gives a target of -36 degrees.
                _rotZTarget = _mousePosRotate.x * -360;
                // A 0.01 s smoothing time follows the target closely, and the angle variant
                // handles wrap-around past 360.
                _rotZ = Mathf.SmoothDampAngle(_rotZ, _rotZTarget, ref _rotVelZ, 0.01f);
                // Keeps the rigidbody's current X and Y angles and replaces only Z with the
                // smoothed offset plus the entry angle.
                _rotation = Quaternion.Euler(_movablePhysics.MoveRigidbody.rotation.eulerAngles.x, _movablePhysics.MoveRigidbody.rotation.eulerAngles.y,
                    _rotZ + _startPosZ);
                
                sightController?.EnableSight();

                if (_movablePhysics != null)
                {
                    _movablePhysics.MoveRigidbody.MoveRotation(_rotation);

                }
                 
                // The flip tweens the transform to the entry angle plus 180 degrees and then back
                // to the entry angle, 0.4 s per leg. _canContinue stays false until the second leg
                // completes.
                if (Game.Input.SpatulaFlipProduct.GetButtonDown(true, FLIP_PRODUCT))
                {
                    if (_tweeer != null)
                    {
                        return;
                    }
                    sightController?.DisableSight();
                    float angle = 180f;
                    float rotationDuration = 0.4f;
                    Ease easeType = Ease.InOutSine;

                    // The X and Y angles captured here are reused for both legs of the flip.
                    Quaternion rotation = _movablePhysics.MoveRigidbody.rotation;
                    Vector3 targetRotation = new Vector3
                    (
                        rotation.eulerAngles.x,
                        rotation.eulerAngles.y,
                        _startPosZ + angle
                    );

                    _canContinue = false;
                    _tweeer = _movablePhysics.transform.DORotate(targetRotation, rotationDuration).SetEase(easeType).OnComplete(() =>
                    {
                        _tweeer = _movablePhysics.transform.DORotate(new Vector3(
                            rotation.eulerAngles.x,
                            rotation.eulerAngles.y,
                            _startPosZ), rotationDuration).SetEase(easeType).OnComplete(() =>
                        {
                            _tweeer = null;
                            _canContinue = true;
                        });
                    });
                }
            }

            // With no products on the tool and no input this frame, the tool tweens back to its
            // entry angle. On completion it leaves rotate mode, resets the accumulated input and
            // hides the sight, which returns Update to the pick-up branch.
            if (IsToolWithProducts() == false && _mouseDelta.magnitude == 0)
            {
                Vector3 targetRotation = new Vector3
                (
                    _movablePhysics.MoveRigidbody.rotation.eulerAngles.x,
                    _movablePhysics.MoveRigidbody.rotation.eulerAngles.y,
                    _startPosZ
                );
                
                _canContinue = false;
                _tweeer = _movablePhysics.transform.DORotate(targetRotation, 0.4f).OnComplete(() =>
                {
                    _canContinue = true;
                    _holdLeftClickToRotate = false;
                    _tweeer = null;
                    _mousePosRotate = Vector2.zero;
                    sightController?.DisableSight();
                });
                
            }
            
        
        }
        else if (!IsToolWithProducts() && !_holdLeftClickToRotate)
        {
            if (_strategy.Strategy.Tutorials.ElementAtOrDefault(_index) != null)
            {
                _strategy.Strategy.Tutorials[_index].TutorialValue = "context_9";
            }
            // In pick-up mode the control strategy stays blocked and the virtual cursor is shown.
            _strategy.Context.IsBlocked = true;
            LockCursor(true);

            Vector3 virtualCursor = GUIKitchen.Me.WorldSpaceVirtualCursor.transform.position;
            // The virtual cursor's position is treated as a screen point, and the ray is limited
            // to 100 units and the Ingredient layer.
            Ray ray = Camera.main.ScreenPointToRay(virtualCursor);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 100.0f, LayerMask.GetMask("Ingredient")))
            {
            
                // The ProductPart is looked up on the hit collider's root, falling back to the
                // object that a MovableBackup on that root points to.
                Transform root = hit.collider.gameObject.transform.root;
                _productPart = root.GetComponent<ProductPart>() ?? GetProductPartFromBackup(root);

                if (_productPart != null)
                {
                    // Only one outline is kept, so the previous product's outline is removed when
                    // the hover moves to another product.
                    if (_lastProductPart != null && _lastProductPart != _productPart)
                    {
                        _lastProductPart.ShowOutline(false);
                    
                    }

                    _productPart.ShowOutline(true);
                    
                    if (Game.Input.LeftClick.GetButtonDown(true, "tut_pickup"))
                    {
                        // Once the pick finishes, rotate mode is entered so the carried product
                        // can be turned.
                        this.Move(_productPart, () =>
                        {
                            _holdLeftClickToRotate = true;
                        });
                    }
                }
                
                // Recorded even when null, so the next hit compares against this frame's result.
                _lastProductPart = _productPart;

                return;
            }
                else
                {
                    // Missing the Ingredient layer clears both outlines.
                    ClearOutline();
                }

           
        }
    }

    /// <summary>
    /// Picks the product onto the tool's main spawn point. ActionsManager's default speed modifier
    /// is forced to 1 during the move and restored on arrival. After a further 0.4 s the strategy
    /// returns to the default strategy, hides the cursor, unblocks the control strategy, re-enables
    /// Update and runs callback. _canContinue stays false the whole time, so Update cannot start a
    /// second pick.
    /// </summary>
    private void Move(ProductPart product, Action callback = null)
    {
        MovablePhysics physicsController = product.PhysicsController;
        IMovable movableProduct = product;

        Rigidbody rb = physicsController.MoveRigidbody;
        ClearOutline();
        _canContinue = false;
        var prevSpeedMode = ActionsManager.Me.defaultSpeedMod;
        ActionsManager.Me.defaultSpeedMod = 1.0f;
        ActionsManager.Me.Pick(movableProduct, new OnMoveEndCallback(
        () => 
        {
            ActionsManager.Me.defaultSpeedMod = prevSpeedMode;
            StartCoroutine(this.Wait(0.4f, () =>
            {
                ContextStrategyController.Me.ReturnToDefaultStrategy();
                LockCursor(false);
                _strategy.Context.IsBlocked = false;
                _canContinue = true;
                if (callback != null)
                {
                    callback();
                }
            }));
        }), _tool.MainSpawnPoint, true, false);
    }

    private IEnumerator Wait(float time, Action callback)
    {
        yield return new WaitForSeconds(time);
        callback();
    }

    /// <summary>
    /// Returns null when the root has no MovableBackup or its parent is unset.
    /// </summary>
    private ProductPart GetProductPartFromBackup(Transform root)
    {
        MovableBackup movableBackup = root.GetComponent<MovableBackup>();
        return movableBackup == null || movableBackup.parent == null ? null : movableBackup.parent.GetComponent<ProductPart>();
    }
    /// <summary>
    /// True only when there is a spatula whose trigger holds at least one product.
    /// </summary>
    private bool IsToolWithProducts()
    {
        return _tool != null && _tool.TTrigger != null && _tool.TTrigger.Products.Any();
    }

    private void ClearOutline()
    {
        if (_productPart != null)
        {
            _productPart.ShowOutline(false);
        }

        if (_lastProductPart != null)
        {
            _lastProductPart.ShowOutline(false);
        }
    }
    
    /// <summary>
    /// Shows or hides the world-space virtual cursor object.
    /// </summary>
    private void LockCursor(bool value)
    {
        GUIKitchen.Me.WorldSpaceVirtualCursor.gameObject.SetActive(value);
    }

    /// <summary>
    /// Reverses the input and cursor setup done in ExecuteContext and turns off the sight.
    /// </summary>
    protected override void OnComplete()
    {
        base.OnComplete();
        LockCursor(false);
        Game.KitchenServices.KitchenInput.IsLocked = false;
        Game.KitchenServices.KitchenInput.SetCursor(true, false);
        sightController?.DisableSight();
    }
}
