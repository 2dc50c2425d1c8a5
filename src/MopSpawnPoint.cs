/*
 * Manages a wall spot for one mop, matched by mopSpawnPointId, and records the id of the mop
 * registered to it for saving. A click is ignored in context or repair mode. If a grabber is
 * stored and the hand is empty, the click goes to that grabber. If the point is empty and a mop
 * grabber hand is held, that mop is dropped here. Otherwise the matching mop is found or rebuilt
 * and dropped here. Registration makes the rigidbody kinematic, and unregistration releases it. A
 * nested save pack re-registers the mop's grabber here after loading.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using LanleTix;

public class MopSpawnPoint : SpawnPoint, ISaveable
{
    [SerializeField]
    private Vector3 newMopRotation = new Vector3(-90, -90, 0);
    [SerializeField]
    private Transform MopPosHandle;
    [SerializeField]
    private int mopSpawnPointId;

    /// <summary>
    /// Id of the mop whose grabber is registered here, -1 once unregistered; copied into the save
    /// pack.
    /// </summary>
    [SerializeField]
    private int registeredMopId;

    [SerializeField]
    private GameObject fullMopPrefab;
    [SerializeField]
    private float yOffset;
    public GameObject LookAtTarget;

    public override void Awake()
    {
        base.Awake();
        // In cooking school the object is deactivated before it registers with the object
        // container or save manager.
        if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.CookingSchool))
        {
            gameObject.SetActive(false);
            return;
        }
        Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        Game.SaveLoadManager.RegisterToSave(this);
    }

    private void OnDestroy()
    {
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
    }

    public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
    {
        // The two conditions are exclusive, so the base hover runs at most once: with a droppable
        // mop grabber hand in hand, or with nothing held.
        if (Player.Me.ActiveMovable as MopGrabberHand != null && CheckDestination(Player.Me.ActiveMovable, this, false))
        {
            base.OnHover(over, beforeClick, lookForRange);
        }
        if (Player.Me.ActiveMovable == null)
        {
            base.OnHover(over, beforeClick, lookForRange);
        }
    }

    public override void OnLeftClick()
    {
        // The out value is the held mop grabber hand or null; only context mode or active repair
        // mode makes this return false.
        if (!CheckIsLocalMopGrabberHand(out var mopGrabberHand))
        {
            return;
        }
        if (spawn != null)
        {
            if (Player.Me.ActiveMovable != null)
            {
                return;
            }
            if (OnlyOneObjectOnSpawnPoint)
            {
                return;
            }
            // With an empty hand and a stored grabber, the click is passed on to that grabber with
            // this point as its argument.
            mopGrabberHand = spawn as MopGrabberHand;
            mopGrabberHand.OnLeftClick(this);
            return;
        }
        if (OwnerDisabled)
        {
            return;
        }
        if (mopGrabberHand != null)
        {
            if (!CheckDestination(mopGrabberHand, this, false))
            {
                return;
            }
            // The drop callback puts the mop at the handle, aligns it with this point, freezes
            // both rigidbodies, deactivates Mop and aims the stick at LookAtTarget.
            Singleton<ActionsManager>.Me.Drop(this, delegate
            {
                var mopTransform = mopGrabberHand.mop.transform;
                mopTransform.position = MopPosHandle.position;
                mopTransform.rotation = transform.rotation;
                mopGrabberHand.rb.isKinematic = true;
                mopGrabberHand.mop.rb.isKinematic = true;
                Mop.IsActive = false;
                mopGrabberHand.mopStick.lookAtTarget = LookAtTarget;
            }, false, null);

            return;
        }
        RetrieveMop();
    }

    /// <summary>
    /// Looks for the mop whose mopId equals this point's id. If none exists, any grabber hand still
    /// linked to that id is destroyed at once, and a full mop is instantiated at height 500, away
    /// from the play area, then given this point's rotation, start rotation, y offset and id. The
    /// mop is then dropped here through its grabber hand and returned.
    /// </summary>
    public Mop RetrieveMop()
    {
        var mop = Game.KitchenServices?.ObjectContainer?.GetObjects<Mop>(false).Where(x => x.mopId == mopSpawnPointId).FirstOrDefault();
        if (mop.IsNull())
        {
            var mopGrabberHand = Game.KitchenServices?.ObjectContainer?.GetObjects<MopGrabberHand>(false).Where(x => x.mop.mopId == mopSpawnPointId).FirstOrDefault();
            if (mopGrabberHand.IsNotNull())
            {
                DestroyImmediate(mopGrabberHand.gameObject);
            }
            var fullMop = Instantiate(fullMopPrefab);
            fullMop.transform.position = new Vector3(0, 500, 0);
            mop = fullMop.GetComponentInChildren<Mop>();
            mop.transform.rotation = transform.rotation;
            mop.SetStartRotation(Quaternion.Euler(newMopRotation));
            mop.AdditionalYOffset = yOffset;
            mop.mopId = mopSpawnPointId;
        }
        // Physics is switched on before the drop; the drop callback makes the mop's rigidbody
        // kinematic again once it is at the handle.
        mop.TryDisableIsKinematic();
        Singleton<ActionsManager>.Me.Drop(this, delegate
        {
            var mopTransform = mop.transform;
            mopTransform.position = MopPosHandle.position;
            mop.rb.isKinematic = true;
            Mop.IsActive = false;
            mop.mopStick.lookAtTarget = LookAtTarget;
            mopTransform.rotation = transform.rotation;

        }, false, mop.grabberHand);
        return mop;
    }

    protected override void TryDisplayHint()
    {
        // With an empty hand over this point, the hint offers retrieving a mop when none is stored
        // and picking up when one is.
        if (Player.Me.ActiveMovable.IsNull() && IsHovered)
        {
            Game.Input.LeftClick.ShowUIHint(spawn.IsNull()
                ? "retrieve_mop"
                : "tut_pickup");
        }
        base.TryDisplayHint();
    }

    public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
    {
        base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
        // Keeps the stored movable fixed on the wall; unregistering reverses it.
        if (toRegister.PhysicsController.MoveRigidbody != null)
        {
            toRegister.PhysicsController.MoveRigidbody.IsKinematicExtended(true);
        }
        // The mop id is stored so the save pack can find the mop on load.
        registeredMopId = (toRegister as MopGrabberHand).mop.mopId;
    }

    public override IMovable UnregisterMovable(IMovable what, bool stayInHand = false)
    {
        if (what.PhysicsController.MoveRigidbody != null)
        {
            what.PhysicsController.MoveRigidbody.IsKinematicExtended(false);
        }
        // -1 marks that no mop is registered.
        registeredMopId = -1;
        return base.UnregisterMovable(what, stayInHand);
    }

    [Serializable]
    private class MopSpawnPointSave : ISavePack
    {
        [JsonProperty]
        private int mopSpawnPointId;
        [JsonProperty]
        private int mopId;

        /// <summary>
        /// Finds the spawn point and mop by the saved ids. If both are found, it places the mop at
        /// the handle, freezes both rigidbodies and sets the look target. It then registers the
        /// grabber without copying, paying, sound or the fromSave flag.
        /// </summary>
        public virtual void AfterLoad()
        {
            var mopSpawnPoint = Game.KitchenServices?.ObjectContainer?.GetObjects<MopSpawnPoint>(false).Where(x => x.mopSpawnPointId == mopSpawnPointId).FirstOrDefault();
            if (mopSpawnPoint != null)
            {
                var mop = Game.KitchenServices?.ObjectContainer?.GetObjects<Mop>(false).Where(x => x.mopId == mopId).FirstOrDefault();
                if (mop != null)
                {
                    var grabberHand = mop.grabberHand;
                    grabberHand.mop.transform.position = mopSpawnPoint.MopPosHandle.position;
                    grabberHand.rb.IsKinematicExtended(true);
                    grabberHand.mop.rb.IsKinematicExtended(true);
                    grabberHand.mopStick.lookAtTarget = mopSpawnPoint.LookAtTarget;
                    mopSpawnPoint.RegisterMovable(grabberHand, false, false, false, false);
                }
            }
        }

        public virtual void BeforeSave()
        {
        }

        public virtual bool BinaryData(out int id, out byte[] data)
        {
            // No binary payload: id int.MinValue, null data and a false result.
            id = int.MinValue;
            data = null;
            return false;
        }

        public virtual void DeserializeBinary(System.Collections.Generic.Dictionary<int, byte[]> data)
        {
        }

        /// <summary>
        /// Copies the current mop id and point id and returns itself, so SaveYourself can build the
        /// pack in one expression.
        /// </summary>
        public ISavePack Set(MopSpawnPoint mopSpawnPoint)
        {
            mopId = mopSpawnPoint.registeredMopId;
            mopSpawnPointId = mopSpawnPoint.mopSpawnPointId;
            return this;
        }
    }

    public bool SaveInDefaultSave => true;

    public int SavePriority => 0;

    public ISavePack SaveYourself()
    {
        return new MopSpawnPointSave().Set(this);
    }

    internal static bool CheckIsLocalMopGrabberHand(out MopGrabberHand localMopGrabberHand)
    {
        localMopGrabberHand = Player.Me.ActiveMovable as MopGrabberHand;
        if (Singleton<ContextStrategyController>.Me.IsCurrentContextMode)
        {
            return false;
        }
        if (Singleton<RepairMode>.Me.IsActive)
        {
            return false;
        }
        return true;
    }
}
