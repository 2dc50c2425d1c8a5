/*
 * Movable pastry syringe that holds one swappable nozzle attachment, carries the dyed cream data,
 * and aims cream through a raycast from the nozzle tip. Changing the attachment runs as
 * coroutines. Any current attachment is unscrewed and moved to a temporary spawn point. The new
 * one is then moved onto the syringe's spawn point and attached, which reinitializes the
 * components controller with cream data built from the attachment's definition. currentCoroutine
 * serializes these steps, and color changes go to the cream data and are mirrored on the filling
 * renderer.
 */
using System;
using System.Collections;
using UnityEngine;
using LanleTix;

namespace Baking.Cream
{
    public class PastrySyringeTool : MovableTool, ISyringeTool, ISightProjector, IDyeable, IDecorationTool
    {
        [Header("Pastry Syringe Tool")]
        [SerializeField] private CreamComponentsController creamComponentsController;
        [SerializeField] private SightController sightController;
        [SerializeField] private LayerMask layerMask;
        [SerializeField] private SpawnPoint attachementSpawnPoint;
        [SerializeField] private PastrySyringeAnimation pastrySyringeAnimation;
        [SerializeField] private MeshRenderer fillingRenderer;
        
        /// <summary>
        /// Non-null while a detach or attach step runs; the move callbacks clear it.
        /// </summary>
        private Coroutine currentCoroutine = null;
        private Baking.Cream.CreamDataDefinitionInstance creamDataInstance;

        public CreamComponentsController CreamComponentsController => creamComponentsController;
        public ISyringeAttachement CurrentAttachement { get; private set; }
        public SightController SightController => sightController;
        /// <summary>
        /// Reuses the existing instance and points it at the current attachment's definition, so
        /// the dye mix survives a nozzle swap. With no instance it builds one from the attachment,
        /// and with neither it is null. With an instance but no attachment, SetupData stores a null
        /// definition.
        /// </summary>
        public CreamDataDefinitionInstance CreamData => creamDataInstance = creamDataInstance?.SetupData(CurrentAttachement?.CreamData) ?? (CurrentAttachement != null ? new CreamDataDefinitionInstance(CurrentAttachement.CreamData) : null);
        public SpawnPoint AttachementSpawnPoint => attachementSpawnPoint;
        public PastrySyringeAnimation PastrySyringeAnimation => pastrySyringeAnimation;
        public bool CanChangeAttachment => currentCoroutine == null;

        public bool IsSettingAttachment { get; private set; } = false;
        
        public DecorationPhase AssignDecorationPhase => DecorationPhase.WhippedCream;


        public void AfterLoadApply(PastrySyringeToolSave save)
        {
            // The loaded instance has no definition yet; the CreamData getter supplies it once an
            // attachment exists.
            this.creamDataInstance = save.creamDataInstance;
            UpdateFillingColor();
        }

        public override void Awake()
        {
            base.Awake();
            
            Game.SaveLoadManager.RegisterToSave(this);
        }

        public override void Update()
        {
            base.Update();
            
            // The reset only applies while this tool is held and the cursor is not over a
            // dispenser.
            if (Player.Me.ActiveMovable == this 
                && Game.KitchenServices.KitchenInput.CurrentHovered is not IDispenser 
                && Game.Input.SpecialAction.GetButtonDown(true, "DLC_CC_reset_color"))
            {
                ResetColor(Color.white);
            }
        }

        public RaycastHit? HandleRaycast()
        {
            Transform attachementPosition = CurrentAttachement.AttachementEndPoint;
            // Turns the nozzle tip toward the point straight below it at height zero, so the ray
            // points down while the tip is above y = 0.
            attachementPosition.LookAt(attachementPosition.position.With(y: 0));

            float minDistance = float.MaxValue;
            RaycastHit minDistanceRaycastHit = default;
            bool didHit = false;

            var hits = Physics.RaycastAll(attachementPosition.position, attachementPosition.forward, float.MaxValue,
                (int)layerMask, QueryTriggerInteraction.Ignore);
            
            foreach (var hit in hits)
            {
                // RaycastAll returns hits in no set order, so the nearest hit with an
                // IDecorationMask collider is found by hand.
                if (hit.distance < minDistance && hit.collider.GetComponent<IDecorationMask>() != null)
                {
                    minDistance = hit.distance;
                    minDistanceRaycastHit = hit;
                    didHit = true;
                }
            }

            // A miss returns null.
            return didHit ? minDistanceRaycastHit : null;
        }

        public void TryChangeAttachement(ISyringeAttachement attachement)
        {
            StartCoroutine(TryChangeAttachementCoroutine(attachement));
        }

        public IEnumerator TryChangeAttachementCoroutine(ISyringeAttachement attachement)
        {
            // A request made while a step is running is dropped.
            if (currentCoroutine == null)
            {
                IsSettingAttachment = true;
                if (CurrentAttachement != null)
                    currentCoroutine = StartCoroutine(DetachAttachement(attachement));
                // With no current attachment no detach starts, currentCoroutine stays null, and
                // this wait passes at once.
                yield return new WaitUntil(() => currentCoroutine == null);
                // If the detach move failed, CurrentAttachement is still set, so attaching is
                // skipped and only the flag is cleared.
                if (CurrentAttachement == null)
                    currentCoroutine = StartCoroutine(AttachAttachement(attachement));
                else
                    IsSettingAttachment = false;
            }
        }

        /// <summary>
        /// Attaches with no animation or movement, as used after loading: it snaps to the spawn
        /// point, registers there, then runs the same setup as a normal attach.
        /// </summary>
        public void AttachAttachemntImmediate(ISyringeAttachement attachement)
        {
            attachement.gameObject.transform.position = AttachementSpawnPoint.transform.position;
            attachement.gameObject.transform.rotation = attachement.GetMoveEndRotation(AttachementSpawnPoint);
            AttachementSpawnPoint.RegisterMovable(attachement, false, false, true);
            AddAttachment(attachement);
        }

        private IEnumerator AttachAttachement(ISyringeAttachement attachement)
        {
            yield return new WaitForEndOfFrame();

            TryMoveAttachement(attachement, AttachementSpawnPoint, () =>
            {
                AddAttachment(attachement);
                
                currentCoroutine = null;
                IsSettingAttachment = false;
            },
            () =>
            {
                IsSettingAttachment = false;
            });
        }
        
        private void AddAttachment(ISyringeAttachement attachement)
        {
            // Initializing here hands fresh cream data to the controller before the swing plays.
            SetupCurrentAttachement(attachement, true);
            CurrentAttachement?.AnimationsComponent.Swing();
            CurrentAttachement?.SetupMovablePhysics(false, true, AttachementSpawnPoint.transform, true);
        }

        private IEnumerator DetachAttachement(ISyringeAttachement attachement)
        {
            yield return new WaitForEndOfFrame();

            CurrentAttachement?.AnimationsComponent.Unscrew();

            SpawnPoint temporarySpawnPoint = CreateTemporarySpawnPoint(attachement);
            
            // Waits out the unscrew animation before moving; the wait is 0 when there is no
            // attachment.
            float animationLength = CurrentAttachement?.AnimationsComponent.GetCurrentAnimationLength() ?? 0;
            yield return new WaitForSeconds(animationLength);

            TryMoveAttachement(CurrentAttachement, temporarySpawnPoint, () =>
            {
                // Physics are restored before the reference is cleared, because this call goes
                // through CurrentAttachement.
                CurrentAttachement?.SetupMovablePhysics(true, false, null);
                SetupCurrentAttachement(null);
                Destroy(temporarySpawnPoint.gameObject);

                currentCoroutine = null;
            },
            () =>
            {
                Destroy(temporarySpawnPoint.gameObject);

                currentCoroutine = null;
            });
        }

        private SpawnPoint CreateTemporarySpawnPoint(ISyringeAttachement attachement)
        {
            // Placed where the incoming attachment is, so the old and new nozzles swap places;
            // falls back to the hovered point.
            return SpawnPoint.CreateTemporarySpawnPointDestroyedOnUnregisterMovable(attachement?.PhysicsController?.transform?.position ?? Game.KitchenServices.KitchenInput.hoveredHitPoint);
        }

        private void SetupCurrentAttachement(ISyringeAttachement attachement, bool shouldInitialize = false)
        {
            CurrentAttachement = attachement;

            if (shouldInitialize)
                CreamComponentsController.Initialize(CreamData);
        }

        private void TryMoveAttachement(ISyringeAttachement attachement, SpawnPoint spawnPoint, Action callback, Action moveUnsuccessful = null)
        {
            IMovable movable = attachement;
            
            // A null attachment starts no move.
            if (attachement != null)
                ActionsManager.Me.Move(movable, spawnPoint, () => { callback?.Invoke(); }, () => { moveUnsuccessful?.Invoke(); });
        }

        public void AddColor(Color color, float milliliters)
        {
            // With no attachment and no instance, CreamData is null and the color is dropped, but
            // the filling still refreshes.
            CreamData?.AddColor(color, milliliters);
            UpdateFillingColor();
        }

        public void ResetColor(Color toColor)
        {
            CreamData?.ResetColor(toColor);
            UpdateFillingColor();
        }

        private void UpdateFillingColor()
        {
            // The filling shows white when there is no cream data.
            fillingRenderer.material.color = CreamData?.DyeableColorData?.Color ?? Color.white;
        }

        /// <summary>
        /// Begin and terminate hook the syringe's open and close animations, calling back when they
        /// end.
        /// </summary>
        public void BeginingAction(Action callback)
        {
            PastrySyringeAnimation.Open(() => { callback?.Invoke(); });
        }

        public void TerminatingAction(Action callback)
        {
            PastrySyringeAnimation.Close(() => { callback?.Invoke(); });
        }

        public override MovableSave SaveMovable()
        {
            return new PastrySyringeToolSave().Set(this);
        }
    }
}
