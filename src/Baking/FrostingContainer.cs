/*
 * Holds up to a configured number of portions of one cake covering, shown as a fill mesh whose
 * local position tweens between an empty and a fully filled position. Portions come in through
 * TryAddCakeCoveringToContainer, which the save loader also uses. They leave one at a time through
 * ApplyCakeCoveringToTool, which hands a portion over only after a lid-open animation finishes and
 * then closes the lid. OpenClose runs one lid coroutine at a time, and a callback cut short by a
 * newer call is carried into the next run. The container registers with the save manager in Start,
 * and FrostingContainerSave restores the portion count and covering through the same add path.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using LanleTix;

namespace Baking
{
    public class FrostingContainer : MovableTool, ICakeCoveringTool, IOpenable, ICakeCoveringProvider
    {
        [SerializeField] private Animator lidAnimationController = null;
        [SerializeField] private GameObject lidGameobject = null;
        [SerializeField] private GameObject fillGameobject = null;
        [SerializeField] private Vector3 emptyPosition = Vector3.zero;
        [SerializeField] private Vector3 fullyFilledPosition = Vector3.zero;
        /// <summary>
        /// Capacity is a float while the portion count is an int, so the comparisons and the fill
        /// ratio below mix the two types.
        /// </summary>
        [SerializeField] private float maxNumberOfCoverings = 0f;

        /// <summary>
        /// Tracks the running fill tween so it can be killed before a new one starts, which keeps a
        /// single tween moving the fill.
        /// </summary>
        private Tweener currentFillTween = null;

        public float MaxNumberOfCoverings { get { return maxNumberOfCoverings; } }
        public int CurrentPortionCount { get; private set; }
        public bool IsApplying { get; private set; }
        public bool IsOpened { get; protected set; }

        public Animator LidAnimationController
        {
            get
            {
                if (lidAnimationController == null)
                {
                    // Found lazily in the children on first access when nothing was assigned in
                    // the inspector.
                    lidAnimationController = GetComponentInChildren<Animator>();
                }

                return lidAnimationController;
            }
        }

        public CakeCoveringDefinitionInstance CurrentCoveringDefinitionInstance { get; private set; }
        public bool CanHoldMorePortions { get { return CurrentPortionCount < maxNumberOfCoverings; } }
        public bool IsFull { get { return CurrentPortionCount == MaxNumberOfCoverings; } }
        public bool IsEmpty { get { return CurrentPortionCount == 0; } }

        public override void Awake()
        {
            base.Awake();
            IsOpened = false;
        }

        private void Start()
        {
            Game.SaveLoadManager.RegisterToSave(this);
        }

        protected override void OnDestroy()
        {
            Game.SaveLoadManager.UnregisterFromSave(this);
            base.OnDestroy();
        }

        public override void Update()
        {
            base.Update();

            // Runs only while this container is the player's carried movable and the hovered
            // clickable is a covering dispenser.
            if (Player.Me.ActiveMovable == this && Game.KitchenServices.KitchenInput.hoveredClickable is CakeCoveringDispenser)
            {
                Game.Input.LeftClick.GetButtonDown(true, "DLC_CC_UI_FillFrostingContainer");
            }
        }

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            if (Player.Me.ActiveMovable != null && Player.Me.ActiveMovable is ICakeCoveringTool)
            {
                // While any covering tool is carried, including another container, hovering shows
                // this container's info directly and skips the base hover path and its range flag.
                ShowOnHover(over, beforeClick);
            }
            else
            {
                base.OnHover(over, beforeClick, LookForRange);
            }
        }

        protected override void sendInfoToHoverWindow()
        {
            CS.GUI.GUIKitchen.Me.hoverWindow.Show(this);
        }

        public void OpenClose(bool shouldOpen = true, System.Action onEnd = null)
        {
            // Returns early only when the lid is already in the requested state and no routine is
            // tracked. While a routine is tracked, a new run starts even for the same state, so
            // its callback chain continues.
            if (shouldOpen == IsOpened && currentRoutine == null)
            {
                return;
            }

            if (currentRoutine != null)
            {
                // Stopping the previous routine carries its onEnd callback over to the new one, so
                // a pending apply or empty is still finished.
                StopCoroutine(currentRoutine);
                onEnd = pendingOnEnd + onEnd;
            }
            // Keeps the combined callback so a later interruption can carry it forward again.
            pendingOnEnd = onEnd;
            currentRoutine = StartCoroutine(LidCoroutine(shouldOpen, onEnd));
        }

        #region Coroutines

        private Coroutine currentRoutine = null;
        private System.Action pendingOnEnd = null;

        private void ChangeLidActiveState(bool newState)
        {
            lidGameobject.SetActive(newState);
        }

        private void ResetTriggers() 
        {
            LidAnimationController.ResetTrigger("Close");
            LidAnimationController.ResetTrigger("Open");
        }

        public IEnumerator LidCoroutine(bool open, System.Action onEnd)
        {
            string animName = !open ? "Close" : "Open";
            //Activate the lid container if is necessary
            ChangeLidActiveState(true);

            MovableBackup movableBackup = lidGameobject.GetComponent<MovableBackup>();
            // The lid is moved to the "InMove" layer while it animates, and RevertLayer restores
            // its layer at the end.
            movableBackup.SetLayer(LayerMask.NameToLayer("InMove"));

            ResetTriggers();
            yield return null;
            LidAnimationController.SetTrigger(animName);
            // Waits for the length of the animator's current state on layer 0, or for zero seconds
            // when no animator is found.
            yield return new WaitForSeconds(LidAnimationController?.GetCurrentAnimatorStateInfo(0).length ?? 0f);
            
            //Deactivate the lid container once the lid is open
            if (open)
            {
                ChangeLidActiveState(false);
            }
            // Derived from lid visibility: opening hides the lid, so IsOpened becomes true, while
            // closing leaves the lid active, so IsOpened becomes false.
            IsOpened = !lidGameobject.activeSelf;
            movableBackup.RevertLayer();
            // Cleared before invoking, so when a callback calls OpenClose (as the apply callback
            // does to close the lid), this finished callback is not chained into the new run.
            pendingOnEnd = null;
            onEnd?.Invoke();
        }
        #endregion

        public bool CanAddCovering(CakeCoveringDefinitionInstance cakeCoveringDefinitionInstance)
        {
            if (CurrentCoveringDefinitionInstance == null) 
            {
                // An empty container accepts any covering. Otherwise the container needs free room
                // and the same definition ID.
                return true;
            }
            return CurrentPortionCount < maxNumberOfCoverings && CurrentCoveringDefinitionInstance.OriginalDefinition.ID == cakeCoveringDefinitionInstance.OriginalDefinition.ID;
        }

        private void UpdateVisualHeight()
        {
            if (currentFillTween != null)
            {
                currentFillTween.Kill();
            }      

            // The target is Lerp(empty, full, Clamp01(count / max)), and the division is a float
            // division because max is a float. For example, 3 of 6 portions puts the fill halfway,
            // and the fill reaches that point over 0.25 seconds.
            currentFillTween = fillGameobject.transform.DOLocalMove(Vector3.Lerp(emptyPosition,fullyFilledPosition,Mathf.Clamp01(CurrentPortionCount/maxNumberOfCoverings)), 0.25f).OnComplete(() => currentFillTween = null);
        }

        public override MovableSave SaveMovable()
        {
            return new FrostingContainerSave().Set(this);
        }

        private int ChangeNumberOfHeldCoverings(float toAdd, bool showHover = true)
        {
            // The amount is capped at the remaining room and truncated to an int. With max 6,
            // count 4 and toAdd 5, 2 portions are added. Negative amounts such as -1 pass through
            // Min unchanged and remove portions.
            int canBeFilledWith = (int)Mathf.Min(maxNumberOfCoverings - CurrentPortionCount, toAdd);

            CurrentPortionCount += canBeFilledWith;

            UpdateVisualHeight();

            // When the count drops to zero or below, the covering is dropped and the fill mesh is
            // hidden.
            CheckClear();

            if (showHover)
            {
                sendInfoToHoverWindow();
            }

            return canBeFilledWith;
        }

        private void CheckClear()
        {
            if (CurrentPortionCount <= 0)
            {
                ClearCurrentCakeCoveringDefinition();
            }
        }

        /// <summary>
        /// Returns -1 when the covering differs or the container is full, and otherwise returns the
        /// number of portions actually added. An empty container adopts the incoming covering
        /// first, so its ID check always passes.
        /// </summary>
        public int TryAddCakeCoveringToContainer(CakeCoveringDefinitionInstance cakeCoveringDefinitionInstance, float numberOfUses, bool showHover = true)
        {
            if (CurrentCoveringDefinitionInstance == null)
            {
                SetCakeCovering(cakeCoveringDefinitionInstance);
            }

            if (CurrentCoveringDefinitionInstance.OriginalDefinition.ID != cakeCoveringDefinitionInstance.OriginalDefinition.ID 
                || CurrentPortionCount == maxNumberOfCoverings)
            {    
                return -1;
            }
            
            return ChangeNumberOfHeldCoverings(numberOfUses, showHover);
        }

        public void SetCakeCovering(CakeCoveringDefinitionInstance cakeCoveringDefinitionInstance)
        {
            CurrentCoveringDefinitionInstance = cakeCoveringDefinitionInstance;
            // A new Material is created from the covering's material so each container's fill gets
            // its own instance instead of sharing the asset.
            fillGameobject.GetComponent<MeshRenderer>().material = new Material(cakeCoveringDefinitionInstance.CakeCoveringMaterial);

            fillGameobject.SetActive(true);
        }

        public void TryTrashContainer(SpawnPoint sp)
        {
            // A container with a covering is emptied in place by opening the lid, clearing, and
            // closing. Only an empty container is moved to the spawn point.
            if (CurrentCoveringDefinitionInstance != null)
            {
                OpenClose(true, () => 
                {
                    ClearCurrentCakeCoveringDefinition();
                    OpenClose(false);
                });
            }
            else
            {
                Singleton<ActionsManager>.Me.Move(this, sp);
            }
        }

        public void ClearCurrentCakeCoveringDefinition()
        {
            CurrentCoveringDefinitionInstance = null;
            fillGameobject.SetActive(false);
            CurrentPortionCount = 0;
            // Tweens the fill back to the empty position; the count is already zero here.
            UpdateVisualHeight();
        }

        public void ApplyCakeCoveringToTool(ICakeCoveringTool cakeCoveringTool)
        {
            // Nothing is handed over without a covering, with zero portions, or while a previous
            // apply is still waiting for the lid.
            if (CurrentCoveringDefinitionInstance == null || CurrentPortionCount == 0 || IsApplying)
            {
                return;
            }
            // IsApplying blocks a second apply until the lid-open callback has run. A newer
            // OpenClose call carries that callback over, so the flag is still cleared.
            IsApplying = true;
            OpenClose(true, () =>
            {
                // The covering is read when the lid has finished opening, not when the apply was
                // requested.
                cakeCoveringTool.SetCakeCovering(CurrentCoveringDefinitionInstance);
                ChangeNumberOfHeldCoverings(-1);
                IsApplying = false;
                OpenClose(false);
            });      
        }

        public CakeCoveringDefinitionInstance GetCakeCoveringDefinitionInstance()
        {
            return CurrentCoveringDefinitionInstance;
        }
    }

    /// <summary>
    /// Saves the portion count and the covering, both as a configuration ID and as a full instance,
    /// and only when the container holds a covering.
    /// </summary>
    [System.Serializable]
    public class FrostingContainerSave : ToolSave
    {
        public float fillAmount;
        public string coveringID;
        public CakeCoveringDefinitionInstance coveringDecinitionInstance;

        public override MovableSave Set(IMovable movable)
        {
            FrostingContainer frostingContainer = movable as FrostingContainer;

            if (frostingContainer != null && frostingContainer.CurrentCoveringDefinitionInstance != null)
            {
                fillAmount = frostingContainer.CurrentPortionCount;
                coveringID = frostingContainer.CurrentCoveringDefinitionInstance.ConfigurationID;
                coveringDecinitionInstance = frostingContainer.CurrentCoveringDefinitionInstance;
            }

            return base.Set(movable);
        }

        public override IMovable AfterLoadMovable()
        {
            IMovable movable = base.AfterLoadMovable();

            FrostingContainer frostingContainer = movable as FrostingContainer;

            // If we already have the complete definition instance, we can directly assign it
            if (frostingContainer != null && coveringDecinitionInstance != null)
            {
                // Restores through the add path, which adopts the covering when the container
                // holds none and caps the amount at capacity.
                frostingContainer.TryAddCakeCoveringToContainer(coveringDecinitionInstance, fillAmount, showHover: false);
                return movable;
            }

            if (!string.IsNullOrEmpty(coveringID) && frostingContainer != null)
            {
                // When only the ID was saved, a fresh definition instance is built from that
                // configuration ID.
                frostingContainer.TryAddCakeCoveringToContainer(new CakeCoveringDefinitionInstance(coveringID), fillAmount, showHover: false);
            }

            return movable;
        }
    }
}
