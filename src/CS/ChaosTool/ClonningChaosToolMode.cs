/*
 * Right-clicking a movable stores clone data for it as ammo, and left-clicking rebuilds clones
 * from that data and fires them. Each clone registers at a temporary spawn point at the tool tip,
 * is hidden, and is shot one frame later; once thrown it starts at a fraction of its scale and
 * tweens back to full size. Shooting does not consume the ammo, so one load fires repeatedly until
 * another right-click replaces or clears it. Timed flags plus the ammo count choose the cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using ProductsTransformation;
using UnityEngine;
using LanleTix;

namespace CS.ChaosTool
{
    class ClonningChaosToolMode : ObjectShootChaosToolMode{
        [SerializeField] float scaleTime = 1.5f;
        /// <summary>
        /// With 0.2 and a scale of (1,1,1), a thrown clone starts at (0.2,0.2,0.2) and tweens back
        /// over scaleTime seconds.
        /// </summary>
        [SerializeField] float percentageOfStartingScale = 0.2f;
        [SerializeField] float highlightTime = 0.7f;
        [SerializeField] string loadedMovableSound = "";

        [SerializeField] protected CustomCursor enterEmptyCursor;
        [SerializeField] protected CustomCursor enterFullCursor;

        [SerializeField] protected CustomCursor idleEmptyCursor;
        [SerializeField] protected CustomCursor idleFullCursor;

        [SerializeField] protected CustomCursor onTargetEmptyCursor;
        [SerializeField] protected CustomCursor onTargetFullCursor;

        [SerializeField] protected CustomCursor fillEmptyCursor;
        [SerializeField] protected CustomCursor fillFullCursor;

        [SerializeField] float fillCursorTime;
        [SerializeField] protected CustomCursor noAmmoClickCursor;

        [SerializeField] float noAmmoCursorTime;

        /// <summary>
        /// Replaced wholesale on each right-click; being non-empty is what counts as loaded ammo.
        /// </summary>
        List<MovableSave> SavedPrototypes = new List<MovableSave>();

        #region Cursor logic

        bool AmmoLoaded => SavedPrototypes.Count > 0;
        
        bool onTarget = false;
        bool filling = false;
        bool fillingAmmoWasLoaded = false;
        bool noAmmoClick = false;

        public override CustomCursor ModeEnterCursor => AmmoLoaded ? enterFullCursor : enterEmptyCursor;

        /// <summary>
        /// Priority order: the no-ammo flash, then the fill animation, then on-target, then idle;
        /// the last three have full and empty variants.
        /// </summary>
        public override CustomCursor Cursor{
            get{
                if (noAmmoClick)
                    return noAmmoClickCursor;

                if (filling){
                    // Uses the ammo state from before the load, so the fill cursor differs between
                    // a first load and a reload over existing ammo.
                    return fillingAmmoWasLoaded ? fillFullCursor : fillEmptyCursor;
                }

                if (onTarget){
                    return AmmoLoaded ? onTargetFullCursor : onTargetEmptyCursor;
                }

                return AmmoLoaded ? idleFullCursor : idleEmptyCursor;
            }
        }
        #endregion

        public override bool RightClickEnabled => true;

        public override void HandleLeftClick(){
            // With no ammo, the no-ammo cursor shows for noAmmoCursorTime and nothing spawns;
            // unlike the base handler, no empty-magazine sound plays.
            if (SavedPrototypes.Count == 0){
                noAmmoClick = true;
                Game.Coroutines.StartWaitForSeconds(
                    () => {
                        noAmmoClick = false;
                    }, noAmmoCursorTime);
                return;
            }
            // Resets the hold timer so the inherited hold repeat waits a full LeftClickDelay
            // before the next shot.
            elapsedHoldTime = 0f;
            var temporarySpawnpoint = SpawnPoint.CreateTemporarySpawnPointDestroyedOnRegisterMovable(chaosToolTipSpawnpoint.transform.position, chaosToolTipSpawnpoint);
            
            // Attached before cloning starts so the handler is in place when the clone registers
            // at this spawn point.
            temporarySpawnpoint.MovableRegistered += PerformOnRegister;
            
            MovableClonner.HandleCloneMovableSaves(SavedPrototypes, temporarySpawnpoint);
        }

        void PerformOnRegister(IMovable movable){
            // Hidden at once; the base ShootObject reactivates it when the shot is made.
            movable.gameObject.SetActive(false);
            StartCoroutine(ShootOnNextFrame(movable));
        }

        IEnumerator ShootOnNextFrame(IMovable movable){
            Action handler = null;
            // Runs on the first OnThrew only and then unsubscribes itself; the scale captured at
            // throw time is the tween's target.
            handler = () =>{
                Vector3 tempScale = movable.gameObject.transform.localScale;
                movable.gameObject.transform.localScale *= percentageOfStartingScale;
                movable.gameObject.transform.DOScale(tempScale,
                    scaleTime);
                movable.OnThrew -= handler;
            };

            movable.OnThrew += handler;
            yield return null;
            ShootObject(movable);
        }
        public override void HandleRightClick(Clickable clickable, Vector3 hitPoint){
            // A BurnPart found on the target is swapped for another IMovable component on the same
            // GameObject, if there is one.
            IMovable tempMovable = MovableBackup.TryGetComponent<IMovable>(clickable.gameObject, true);
            //tech-hack =S
            if (tempMovable is BurnPart)
            {
                tempMovable = HandleBurnPart(tempMovable);
            }
            
            SetIsaveablePrototype(tempMovable);
        }

        private IMovable HandleBurnPart( IMovable burnpartRoot){
            IMovable[] movables = burnpartRoot.gameObject.GetComponents<IMovable>();
            foreach (var movable in movables){
                if (!(movable is BurnPart)){
                    return movable;
                }
            }
            
            return burnpartRoot;
        }

        private void SetIsaveablePrototype(IMovable movable)
        {
            // No movable under the cursor clears the ammo without sound or cursor feedback.
            if (movable == null)
            {
                SavedPrototypes = new List<MovableSave>();
                return;
            }
            bool ammoLoadedBefore = AmmoLoaded;
            SavedPrototypes = MovableClonner.HandleMovableSaveGetClone(movable);

            // Null saves are dropped; if none remain, the ammo stays empty and no load feedback
            // runs.
            SavedPrototypes.RemoveAll(data => data.IsNull());

            if (SavedPrototypes.Count > 0){
                MasterAudio.PlaySound3DAtTransform(loadedMovableSound, transform);
                if (movable != null)
                    movable.OnHover(true, false, false);
                // The target stays highlighted for highlightTime, then HoverDisabling turns the
                // highlight off.
                DisableHoverAfterTime(movable);
                filling = true;
                fillingAmmoWasLoaded = ammoLoadedBefore;
                Game.Coroutines.StartWaitForSeconds(() => { filling = false; }, fillCursorTime);
            }
        }

        void DisableHoverAfterTime(IMovable movable){
            if (movable == null)
                return;
            
            StartCoroutine(HoverDisabling(movable));
        }

        private IEnumerator HoverDisabling(IMovable movable){
            yield return new WaitForSeconds(highlightTime);
            movable.OnHover(false, false, true);
        }

        public override void HandleHover(Clickable clickable, bool over){
            if (clickable is IMovable){
                onTarget = over;
            } else{
                onTarget = false;
            }
        }
} }
