/*
 * Tongs-like tool that grabs one product part between its jaws and carries it. CloseJaws sets the
 * closed and rotating flags, and ClosingHitProduct steps the top jaw until overlap spheres at
 * castPoint and castPoint2 find the same ProductPart. That part is then tied by a FixedJoint to
 * pickPoint, the hand joint is locked, and a helper object carries the part each frame. Dropping,
 * throwing, the release button and the drop-after-tilt path all go through ReleaseProduct, which
 * undoes the joint, layers and links before the jaws reopen, with isRotating blocking input until
 * the tweens finish.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class Fork : MovableTool
{
    public Transform top;
    public Transform bottom;
    public Transform castPoint;
    public Transform castPoint2;
    public float maxSpawnYBounds;
    public Transform partPositionOnClosing;

    public LayerMask pickMask;
    public float pickRadious;
    public Rigidbody pickPoint;
    
    public bool isRotating;

    private bool isClosed;
    /// <summary>
    /// Open pose of the top jaw, read in Start; every reopen tweens back to it.
    /// </summary>
    public Vector3 startingRotation;
    private Joint joint;
    private Rigidbody _toolRigidbody;
    
    private GameObject copiedObject;
    private MovableBackup _mbCopied;
    public ProductPart partAttached { get; private set; }

    public float dropRotationAngle;
    public float rotateBackTime;
    

    private void Start()
    {
        _toolRigidbody = GetComponent<Rigidbody>();
        startingRotation = top.localEulerAngles;
        Game.SaveLoadManager.RegisterToSave(this);
    }
    protected override void OnDestroy()
    {
        Game.SaveLoadManager.UnregisterFromSave(this);
        base.OnDestroy();
        if (copiedObject != null)
        {
            Destroy(copiedObject);
        }
    }
    /// <summary>
    /// Hook points turn the tool so the hook point's local offset lines up with the back-right
    /// diagonal, or give identity when no hook point exists; table points use the player's look
    /// rotation and any other point keeps its own rotation.
    /// </summary>
    public override Quaternion GetMoveEndRotation(SpawnPoint spawnPoint)
    {
        if (spawnPoint is HookSpawnPoint)
        {
            if (PhysicsController.hookPoint != null)
            {
                return spawnPoint.transform.rotation *
                       Quaternion.FromToRotation(PhysicsController.hookPoint.localPosition, Vector3.back + Vector3.right);
            }

            return Quaternion.identity;
        }
        if (spawnPoint is TableSpawnPoint)
        {
            return Player.Me.LookRotation;
        }
        return spawnPoint.transform.rotation;
    }

    public override void Update()
    {
        if (GameManager.Paused)
        {
            return;
        }
        base.Update();

        // While holding, the helper object follows partPositionOnClosing and the spawn point's
        // rotation, and the part's moving rigidbody is snapped onto it every frame.
        if (copiedObject != null)
        {
            copiedObject.transform.position = partPositionOnClosing.transform.position;
            copiedObject.transform.rotation = MainSpawnPoint.transform.rotation;
            if (partAttached != null)
            {
                partAttached.PhysicsController.MoveRigidbody.transform.position = copiedObject.transform.position;
            }
        }

        // Release is accepted only while the tool is in hand, closed and no jaw tween is running;
        // a held part is let go before the jaw reopens.
        if (Game.KitchenServices.KitchenInput.IsInPlayerHand(this) && isClosed && !isRotating &&
            Game.Input.SpecialAction.GetButton(true,"Tongs Release"))
        {
            if (partAttached != null)
            {
                ReleaseProduct();
            }

            OpenJawsWithoutRotation();
        }
    }

    /// <summary>
    /// Requires a held part, since it reads a component from partAttached; runs the context
    /// strategy between the part and the container, then starts the tilt-and-drop and throws the
    /// player's active movable.
    /// </summary>
    public void OpenHologramStrategy(Container trigger)
    {
        LanleTix.Singleton<ContextStrategyController>.Me.Execute(partAttached.GetComponent<ContextObjectData>(), trigger.GetComponentInChildren<ContextObjectData>());
        RotateAndDropProduct();
        LanleTix.Singleton<ActionsManager>.Me.Throw(Player.Me.ActiveMovable,false, 1f, false);
    }

    public override SpawnPoint OnDrop(SpawnPoint where)
    {
        ReleaseProduct();
        OpenJawsWithoutRotation();
        return base.OnDrop(where);
    }

    public override void OnLeftClick()
    {
        base.OnLeftClick();
    }

    public override void OnThrow()
    {
        ReleaseProduct();
        OpenJawsWithoutRotation();
        base.OnThrow();
    }

    public void ReleaseProduct()
    {
        DestroyJoint();
        removeProduct();
    }

    /// <summary>
    /// The callback runs one frame later, by which point the joint destroyed above is actually
    /// gone, as Unity defers Destroy until the end of the current frame.
    /// </summary>
    public void ReleaseProduct(Action OnReleaseEnd)
    {
        DestroyJoint();
        removeProduct();
        if (OnReleaseEnd != null)
        {
            StartCoroutine(OneFrameDelay(OnReleaseEnd));
        } 
    }

    private IEnumerator OneFrameDelay(Action OnEnd)
    {
        yield return null;
        OnEnd();
    }
    /// <summary>
    /// Both bodies are made kinematic so physics does not act on them during the half-second tilt
    /// by dropRotationAngle; only after it completes is the part released and the jaws fully
    /// reopened.
    /// </summary>
    public void RotateAndDropProduct()
    {
        _toolRigidbody.isKinematic = true;
        if (partAttached != null)
        {
            partAttached.SetRigidbodiesKinematic(true);
        }

        transform.DOLocalRotate(new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y,transform.localEulerAngles.y + dropRotationAngle),0.5f).
            OnComplete(() => { ReleaseProduct();
                OpenJaws();
            });
    }

    /// <summary>
    /// Reopens only the top jaw, in 0.1 s; isClosed stays true and release input stays blocked
    /// until the tween completes.
    /// </summary>
    public void OpenJawsWithoutRotation()
    {
        isRotating = true;
        top.DOLocalRotate(startingRotation, 0.1f).OnComplete(() =>
        {
            isRotating = false;
            isClosed = false;
        });

    }
    /// <summary>
    /// Full reopen after a drop: the jaw opens in 0.1 s, then after rotateBackTime the tool becomes
    /// dynamic again and its whole transform turns back to zero local rotation in 0.3 s before the
    /// flags clear.
    /// </summary>
    private void OpenJaws()
    {
        top.DOLocalRotate(startingRotation, 0.1f).OnComplete(() =>
        {
            StartCoroutine(RotateToStartingStateCorutine());
        });
    }

    IEnumerator RotateToStartingStateCorutine()
    {
        yield return new WaitForSeconds(rotateBackTime);
        if(_toolRigidbody != null) _toolRigidbody.isKinematic = false;
        RotateToStartingState();
    }
    private void RotateToStartingState()
    {
        transform.DOLocalRotate(Vector3.zero, 0.3f).OnComplete(() =>
        {
            isRotating = false;
            isClosed = false;
        });
    }

    /// <summary>
    /// Each tool collider is expected to carry a MovableBackup; both its stored and current layers
    /// move to InContainer, which removeProduct reverts.
    /// </summary>
    public void CopyColliders()
    {
        if (copiedObject != null)
        {
            Destroy(copiedObject);
        }

        foreach (var collider in this.PhysicsController.colliders)
        {
            MovableBackup mb = collider.GetComponent<MovableBackup>();
            mb.ChangeBackupLayer(LayerMask.NameToLayer("InContainer"));
            mb.SetLayer(LayerMask.NameToLayer("InContainer"));
        }

        // The helper starts at the main spawn point; partPositionOnClosing is then moved to the
        // part's current position so the part is held where it was grabbed, and its
        // NullParentWhenInHand transforms become children of the helper.
        copiedObject = Instantiate(new GameObject(), MainSpawnPoint.transform.position, transform.rotation);
        _mbCopied = copiedObject.AddComponent<MovableBackup>();
        _mbCopied.Init(false);
        _mbCopied.SetLayer(LayerMask.NameToLayer("Ingredient"));


        if (partAttached != null)
        {
            partPositionOnClosing.position = partAttached.PhysicsController.MoveRigidbody.transform.position;
            foreach (var nullParent in partAttached.NullParentWhenInHand)
            {
                nullParent.SetParent(copiedObject.transform);
            }
        }
    }

    public void DestroyCopiedColliders()
    {
        // The field is cleared at once while the object lives one more second, so a new
        // CopyColliders will not destroy it again.
        if (copiedObject != null)
        {
            Destroy(copiedObject, 1f);
            copiedObject = null;
        }
    }

    /// <summary>
    /// isRotating stays true until ClosingHitProduct either grabs a part or falls back to opening.
    /// </summary>
    public void CloseJaws()
    {
        isRotating = true;
        isClosed = true;
        ClosingHitProduct();
    }

    public bool HoldsItem()
    {
        return partAttached != null && !isRotating;
    }
    private IEnumerator SetHoldedItemToKinematicAfterTime()
    {
        yield return new WaitForSeconds(0.25f);
        if (partAttached != null)
        {
            partAttached.SetRigidbodiesKinematic(true);
        }
    }
    /// <summary>
    /// A part counts as held only when the spheres at both cast points report the same ProductPart,
    /// so touching it with one side is not enough; colliders on the Paintable layer are skipped.
    /// </summary>
    private void ClosingHitProduct()
    {
        bool detected = false;
        Collider[] forkColliders = Physics.OverlapSphere(castPoint.position, pickRadious, pickMask, QueryTriggerInteraction.Ignore).Where(p => p.gameObject.layer != LayerMask.NameToLayer("Paintable")).ToArray();
        foreach (var col in forkColliders)
        {
            ProductPart productPart = MovableBackup.TryGetComponent<ProductPart>(col.gameObject);
            if (productPart != null)
            {
                Collider[] forkColliders2 = Physics.OverlapSphere(castPoint2.position, pickRadious, pickMask, QueryTriggerInteraction.Ignore).Where(p => p.gameObject.layer != LayerMask.NameToLayer("Paintable")).ToArray();
                bool detected2 = false;
                foreach (var col2 in forkColliders2)
                {
                    ProductPart productPart2 = MovableBackup.TryGetComponent<ProductPart>(col2.gameObject);
                    if (productPart2 != null)
                    {
                        if (productPart2 == productPart)
                        {
                            detected2 = true;
                            break;
                        }
                    }
                }

                if (detected2)
                {
                    // AttachedMovable is set both ways so each side can find the other;
                    // removeProduct clears both.
                    partAttached = productPart;
                    CopyColliders();
                    AddJoint(productPart);
                    detected = true;
                    StartCoroutine(SetHoldedItemToKinematicAfterTime());
                    isRotating = false;
                    AttachedMovable = productPart;
                    productPart.AttachedMovable = this;
                    break;
                }
            }
        }

        // No part found: while the jaw angle is above 180, say 340, it turns 1 degree every 0.02 s
        // and retries, so from 340 it takes 20 steps (about 0.4 s) to wrap to 0, after which the
        // angle is at most 180 and the jaw opens and releases.
        if (!detected)
        {
            if (top.transform.localRotation.eulerAngles.x < 360)
            {
                if (top.transform.localRotation.eulerAngles.x > 180)
                {
                    top.transform.DOLocalRotate(
                        top.transform.localRotation.eulerAngles + new Vector3(1, 0, 0), 0.02f).OnComplete(ClosingHitProduct);
                }
                else
                {
                    OpenJawsWithoutRotation();
                    ReleaseProduct();
                }
            }
            else
            {
                OpenJawsWithoutRotation();
                ReleaseProduct();
            }
        }
    }

    /// <summary>
    /// -1 is rejected outright, as is anything above maxSpawnYBounds; with a bound of 2, a height
    /// of 2 passes and 2.5 fails.
    /// </summary>
    public bool CheckHeight(float heightToCheck)
    {
        if (heightToCheck == -1 | heightToCheck > maxSpawnYBounds)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Does nothing without a held part. NullParentWhenInHand transforms are unparented before the
    /// helper is destroyed, otherwise they would be destroyed along with it.
    /// </summary>
    public void removeProduct()
    {
        if (partAttached != null)
        {
            MainSpawnPoint.UnregisterMovable();
            partAttached.SetRigidbodiesKinematic(false);
            if (partAttached.PhysicsController != null)
            {
                Rigidbody partAttachedMoveRb = partAttached.PhysicsController.MoveRigidbody;
                if (partAttachedMoveRb != null)
                {
                    partAttachedMoveRb.isKinematic = false;
                }
            }
            foreach (var collider in this.PhysicsController.colliders)
            {
                MovableBackup mb = collider.GetComponent<MovableBackup>();
                mb.RevertBackupLayer();
                mb.RevertLayer();
            }

            if (copiedObject != null)
            {
                foreach (var nullParent in partAttached.NullParentWhenInHand)
                {
                    nullParent.SetParent(null);
                }

                DestroyCopiedColliders();
            }

            partAttached.ReEnterTriggers();
            partAttached.AttachedMovable = null;
            partAttached = null;
            AttachedMovable = null;
        }
    }

    public void OutsideAddJoint(IMovable movable)
    {
        AddJoint(movable);
    }
    /// <summary>
    /// Any FixedJoint already on the part's rigidbody is removed first so only one links it to
    /// pickPoint; the hand joint is locked in all three rotations with a zero linear limit, which
    /// DestroyJoint loosens back to 0.001.
    /// </summary>
    private void AddJoint(IMovable movable)
    {
        Destroy(movable.PhysicsController.MoveRigidbody.gameObject.GetComponent<FixedJoint>());
        joint = movable.PhysicsController.MoveRigidbody.gameObject.AddComponent<FixedJoint>();
        joint.connectedBody = pickPoint;
        var handJoint = Player.Me.HandSpawnPoint.HandJoint;
        if (handJoint != null)
        {
            handJoint.angularXMotion = ConfigurableJointMotion.Locked;
            handJoint.angularYMotion = ConfigurableJointMotion.Locked;
            handJoint.angularZMotion = ConfigurableJointMotion.Locked;
            
            var limit = handJoint.linearLimit;
            limit.limit = 0f;
            handJoint.linearLimit = limit;
        }
    }

    public void OutsideDestroyJoints()
    {
        DestroyJoint();
    }
    
    private void DestroyJoint()
    {
        var handJoint = Player.Me.HandSpawnPoint.HandJoint;
        if (handJoint != null)
        {
            handJoint.angularXMotion = ConfigurableJointMotion.Limited;
            handJoint.angularYMotion = ConfigurableJointMotion.Limited;
            handJoint.angularZMotion = ConfigurableJointMotion.Limited;
            
            var limit = handJoint.linearLimit;
            limit.limit = 0.001f;
            handJoint.linearLimit = limit;
        }
        Destroy(joint);
    }
}
