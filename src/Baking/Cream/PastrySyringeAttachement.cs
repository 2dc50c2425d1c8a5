/*
 * A syringe nozzle that can be picked up as a movable tool and fitted onto a syringe. Awake
 * registers it for saving and with the kitchen object container, and OnDestroy removes it from the
 * container. Clicking it while holding a syringe tool starts that tool's attachment-change
 * coroutine, restarting any earlier one. SetupMovablePhysics lets the owner switch collisions and
 * kinematics and parent or unparent the nozzle when it is fitted or removed.
 */
using UnityEngine;

namespace Baking.Cream
{
    public class PastrySyringeAttachement : MovableTool, ISyringeAttachement
    {
        [Header("Pastry Syringe Nozzle")]
        [SerializeField]
        private CreamType creamType;
        [SerializeField]
        private Transform nozzleEndPoint;
        [SerializeField]
        private PastrySyringeAttachementAnimation pastrySyringeAttachementAnimation;

        private CreamDataDefinition creamData;
        /// <summary>
        /// Looks up the cream data from creamType on first access and caches it. A null result is
        /// looked up again on the next access.
        /// </summary>
        public CreamDataDefinition CreamData => creamData ?? (creamData = Game.Configurations.Baking.Common.GetCreamDataByCreamType(creamType));
        public Transform AttachementEndPoint => nozzleEndPoint;
        public MovablePhysics MovablePhysics => PhysicsController;
        public PastrySyringeAttachementAnimation AnimationsComponent => pastrySyringeAttachementAnimation;

        public override void Awake()
        {
            base.Awake();
            Game.SaveLoadManager.RegisterToSave(this);
            // The null-conditional calls let this run when no kitchen services or container exist.
            Game.KitchenServices?.ObjectContainer?.RegisterObject<PastrySyringeAttachement>(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject<PastrySyringeAttachement>(this);
        }

        /// <summary>
        /// Shows the hover highlight when the hands are empty. While something is held, it shows
        /// only if a context is available or the held item is a PastrySyringeTool. The hover event
        /// is raised in every case.
        /// </summary>
        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            if (Player.Me.ActiveMovable != null)
            {
                if (ContextStrategyController.Me.IsAvailableContext() || Player.Me.ActiveMovable is PastrySyringeTool)
                {
                    ShowOnHover(over, beforeClick);
                }
                else
                {
                    ShowOnHover(false, false);
                }
            }
            else
            {
                ShowOnHover(over, beforeClick);
            }

            Game.Services.GetService<BakingService>()?.OthersEvents?.NotifySyringeAttachmentHovered(this);
        }

        public override void OnLeftClick()
        {
            base.OnLeftClick();
            if (Player.Me.ActiveTool is ISyringeTool activeSyringe)
            {
                // Stops any earlier attachment change so that only one coroutine drives this
                // nozzle.
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
                coroutine = StartCoroutine(activeSyringe.TryChangeAttachementCoroutine(this));
            }
        }

        private Coroutine coroutine;

        /// <summary>
        /// A non-null parent attaches the nozzle through MovableBackup. Null detaches it and moves
        /// it to the scene root. Resetting the position zeroes localPosition, which places it at
        /// the parent's origin, or at the world origin when unparented.
        /// </summary>
        public void SetupMovablePhysics(bool isDetectCollisions, bool isKinematic, Transform parent, bool shouldResetPosition = false)
        {
            MovablePhysics.MoveRigidbody.detectCollisions = isDetectCollisions;
            MovablePhysics.MoveRigidbody.isKinematic = isKinematic;
            if (parent != null)
            {
                MovablePhysics.MovableBackup.Attach(parent);
            }
            else
            {
                MovablePhysics.MovableBackup.Detach();
                MovablePhysics.transform.SetParent(null);
            }
            if (shouldResetPosition)
            {
                MovablePhysics.transform.localPosition = Vector3.zero;
            }
        }
        
        public override string ToString()
        {
            return $"Pastry syringe attachement - Name: {gameObject.name} - Id: {id}";
        }
    }
}
