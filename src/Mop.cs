/*
 * A pickable mop that wipes paint off surfaces. Clicking it hands its grabber hand to
 * ActionsManager; while the player holds that hand, FixedUpdate pushes the mop body toward the
 * MopTarget, raycasts backward from the mop to paint with the clearing brush, and throws the mop
 * when it is more than 3.5 units from the main camera. Every physics step also pins the mop's
 * rotation to StartRotation and its height to AdditionalYOffset. Position, rotation and mopId are
 * saved and restored on load by matching mopId, and in cooking school mode the object deactivates
 * itself.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

public class Mop : Clickable, ISaveable
{
    private RaycastHit _hit;
    private Quaternion StartRotation = Quaternion.identity;

    public float AdditionalYOffset { get; set; }

    /// <summary>
    /// Length of the cleaning raycast.
    /// </summary>
    public float CleanRange = 0.02f;

    [Header("Mop")]
    [SerializeField]
    private float DistanceBetweenPlayer;

    public MopTarget mopTarget;
    public MopStick mopStick;
    public Vector3 cleanPivot;
    public Rigidbody rb;
    public MopGrabberHand grabberHand;
    /// <summary>
    /// Distance from the target above which the follow force is applied.
    /// </summary>
    public float FollowThreshold = 0.08f;
    public float FollowSpeed = 1.5f;
    public BrushData ClearBrush;
    /// <summary>
    /// Static, so it is shared by every mop; set in OnLeftClick, and while it is true clicks and
    /// hovers on any mop are ignored.
    /// </summary>
    public static bool IsActive;
    public int mopId;
    [SerializeField]
    private float positionLockYValue;

    public bool SaveInDefaultSave => true;

    public int SavePriority => 0;

    public override void Awake()
    {
        base.Awake();
        // Returning here means a cooking-school mop is neither saved nor registered in the object
        // container.
        if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.CookingSchool))
        {
            gameObject.SetActive(false);
            return;
        }
        Game.SaveLoadManager.RegisterToSave(this);
        Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        // LockYPosition holds the mop at this height, starting from the serialized
        // positionLockYValue.
        AdditionalYOffset = positionLockYValue;
    }

    public virtual void Start()
    {
        // Identity is treated as unset, so a rotation given earlier through SetStartRotation is
        // kept, while an intended identity rotation is replaced by the current local rotation.
        if (StartRotation == Quaternion.identity)
        {
            StartRotation = transform.localRotation;
        }

        mopTarget = Game.KitchenServices?.ObjectContainer?.GetObject<MopTarget>();
    }

    public virtual void Update()
    {
        TryDisplayHint();
    }

    protected virtual void TryDisplayHint()
    {
        if (IsHovered && Player.Me.ActiveMovable.IsNull())
        {
            Game.Input.LeftClick.ShowUIHint("tut_pickup");
        }
    }

    private void OnDestroy()
    {
        Game.SaveLoadManager.UnregisterFromSave(this);
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
    }

    public void SetStartRotation(Quaternion desiredRota)
    {
        StartRotation = desiredRota;
    }

    public ISavePack SaveYourself()
    {
        return new MopSave().Set(this);
    }

    public override void OnLeftClick()
    {
        // Ignores the click when any mop is active or the player already holds something.
        if (IsActive || Player.Me.ActiveMovable.IsNotNull())
        {
            return;
        }

        // A false result can mean this mop has just been destroyed, so nothing more may run on it.
        if (!TryDisableIsKinematic())
        {
            return;
        }

        base.OnLeftClick();

        // Moves the grabber hand onto the Clickable layer before it is handed to Pick.
        grabberHand.gameObject.layer = LayerMask.NameToLayer("Clickable");

        LanleTix.Singleton<ActionsManager>.Me.Pick(grabberHand, () =>
        {
            mopStick.FollowingGrabber = false;
        }
        );

        mopStick.lookAtTarget = mopStick.startLookAtTarget;

        IsActive = true;
    }

    public bool TryDisableIsKinematic()
    {
        if (grabberHand.IsNull())
        {
            // With the grabber hand gone, the mop destroys itself and asks the spawn point to
            // retrieve a mop on the next frame, after the Destroy has taken effect.
            Debug.LogError("Vital element of mop got destroyed. Destroying self and initiating full respawn. Early return");
            Game.Coroutines.StartWaitForNextFrame(() =>
            {
                Game.KitchenServices?.ObjectContainer?.GetObject<MopSpawnPoint>().RetrieveMop();
            });
            Destroy(gameObject);
            return false;
        }
        // Both bodies must be non-kinematic for the follow force and the hand to move them.
        if (grabberHand.rb.isKinematic)
        {
            grabberHand.rb.isKinematic = false;
        }
        if (rb.isKinematic)
        {
            rb.isKinematic = false;
        }

        return true;
    }

    /// <summary>
    /// Hover is ignored while a mop is active; lookForRAnge is not passed on, so the base default
    /// applies.
    /// </summary>
    public override void OnHover(bool over, bool beforeClick, bool lookForRAnge = true)
    {
        if (IsActive)
        {
            return;
        }
        
        base.OnHover(over, beforeClick);
    }

    private void FixedUpdate()
    {
        // The locks run before the IsActive check, so they hold even when the mop is not being
        // used.
        LockMopRotation();
        LockYPosition();
        if (!IsActive)
        {
            return;
        }

        // Following, cleaning and the distance check only run while the held movable is this mop's
        // own grabber hand.
        if (Player.Me.ActiveMovable == grabberHand)
        {
            FollowMopTarget();
            Cleaning();
            BreakDistance();
        }
    }
    private void FollowMopTarget()
    {
        // The force aims at the target flattened to y 0; for a target 0.2 units away along x with
        // FollowSpeed 1.5 it is 0.2 × 25 × 1.5 = 7.5 along x. The threshold check uses the
        // unflattened position, and any y part of the force is undone by LockYPosition each step.
        var pos = new Vector3(mopTarget.transform.position.x, 0, mopTarget.transform.position.z);
        if (Vector3.Distance(mopTarget.transform.position, transform.position) > FollowThreshold)
        {
            rb.AddForce((pos - transform.position) * 25 * FollowSpeed);
        }
    }
    
    private void LockMopRotation()
    {
        transform.localRotation = StartRotation;
    }

    private void LockYPosition()
    {
        transform.position = new Vector3(transform.position.x, AdditionalYOffset, transform.position.z);
    }

    private void Cleaning()
    {
        // Casts from the mop along its backward axis for CleanRange units, only against the paint
        // layers, and paints the hit point with ClearBrush.
        if (Physics.Raycast(transform.position, -transform.forward, out _hit, CleanRange, (int)LanleTix.Singleton<PaintManager>.Me.PaintLayers))
        {
            LanleTix.Singleton<PaintManager>.Me.Paint(new PaintInfoData(_hit, ClearBrush, transform.position, -transform.forward));
        }
    }

    private void BreakDistance()
    {
        // The distance to the main camera is stored in the serialized field; beyond 3.5 units the
        // held movable is thrown.
        DistanceBetweenPlayer = Vector3.Distance(Camera.main.transform.position, transform.position);
        if (DistanceBetweenPlayer > 3.5f)
        {
            LanleTix.Singleton<ActionsManager>.Me.Throw(Player.Me.ActiveMovable, false, 1, false);
        }
    }

    [System.Serializable]
    private class MopSave : ISavePack
    {
        [JsonProperty] Vector3 position;
        [JsonProperty] Quaternion rotation;
        [JsonProperty] int mopId;
        [JsonProperty] MopSpawnPoint spawnPoint;

        public ISavePack Set(Mop mop)
        {
            var mopTransform = mop.transform;
            position = mopTransform.position;
            rotation = mopTransform.rotation;
            mopId = mop.mopId;

            return this;
        }

        public virtual void AfterLoad()
        {
            // Takes the first active Mop in the scene with the saved mopId; if none matches,
            // nothing is restored.
            var mop = FindObjectsOfType<Mop>().FirstOrDefault(x => x.mopId == this.mopId);

            if (mop.IsNotNull())
            {
                var mopTransform = mop.transform;
                mopTransform.position = position;
                mopTransform.rotation = rotation;
                mop.mopId = this.mopId;
            }
        }

        /// <summary>
        /// No binary part; returns false with empty outputs.
        /// </summary>
        public virtual bool BinaryData(out int id, out byte[] data)
        {
            id = int.MinValue;
            data = null;
            return false;
        }

        public virtual void BeforeSave()
        {
        }

        public virtual void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }
    }
}
