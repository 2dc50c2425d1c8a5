/*
 * Drives a dough machine through flag-based states held in MachineState. Cleaning empties the
 * mixer container, blocking closes the cage, mixing runs a countdown, and dividing splits the
 * mixed mass into dough pieces spawned onto a conveyor belt. The usual order is
 * BlockMixerContainer, then BeginProcessOfCreatingDough, whose timed callback calls
 * BeginProcessOfDividingDough; that works out the piece sizes and runs the DividingLoop coroutine,
 * and EndDividing returns the machine to Idle. Each CanX method reports why an action is refused,
 * as error flags or as cursors for the interaction layer. Lamps are lit by toggling material
 * emission, the public lock flags make actions return early, and an unlocked instant-machines perk
 * halves the cleaning, mixing and spawn intervals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Pizza.Configuration;
using TMPro;
using UnityEngine;

namespace Pizza
{

    public class PizzaDoughMachine : MonoBehaviour
    {
        /// <summary>
        /// How long the main button lamp stays lit in the warning colour before
        /// MainButtonControlLampSetActiveEmissionCoroutine turns it off.
        /// </summary>
        private const float BUTTON_HIGHLIGHT_DURATION = 3.0f;

        [SerializeField]
        private PizzaDoughMachineMixerContainer mixerContainer;

        [SerializeField]
        private PizzaDoughMachineConveyorBelt conveyorBelt;

        [SerializeField]
        private Transform doughStartTransform;

        [SerializeField]
        private Transform cageTransform;

        [SerializeField, Header("[ Animations ]")]
        private Animator machineElementsAnimator;

        /// <summary>
        /// Parameter names on machineElementsAnimator. The cage and button keys are fired as
        /// triggers, while mixingAnimationKey is a bool held true for the whole mixing phase.
        /// </summary>
        [SerializeField]
        private string openCageAnimationKey;

        [SerializeField]
        private string closeCageAnimationKey;

        [SerializeField]
        private string mixingAnimationKey;

        [SerializeField]
        private string startButtonAnimationKey;

        [SerializeField]
        private string cleanButtonAnimationKey;

        [SerializeField, Header("[ Visuals ]")]
        private MeshRenderer mainButtonControlLampRenderer;
        /// <summary>
        /// Emission colours for the lamps. The first marks normal operation; the second marks
        /// cleaning and the warning shown when unwanted objects sit in the mixer.
        /// </summary>
        [SerializeField]
        private Color controlIndicatorFirstColor;
        [SerializeField]
        private Color controlIndicatorSecondColor;
        [SerializeField]
        private MeshRenderer mixingControlLampRenderer;
        [SerializeField]
        private MeshRenderer cleaningControlLampRenderer;
        [SerializeField]
        private MeshRenderer dividingControlLampRenderer;
        [SerializeField]
        private TextMeshProUGUI timerText;

        /// <summary>
        /// Enabled once the cage has finished closing and disabled once it has opened again, after
        /// the blocking delay in each case.
        /// </summary>
        [SerializeField]
        private GameObject containerBlockingCollider;

        /// <summary>
        /// Seconds between the cage animation starting and the block or unblock callback; the perk
        /// does not shorten it.
        /// </summary>
        [SerializeField, Range(0.0f, 3.0f)]
        private float blockingAndUnblockingPrcessTime = 2.0f;
        [SerializeField, Range(0.0f, 3.0f)]
        private float clearProcessTime = 1.0f;
        [SerializeField, Range(0.0f, 60.0f)]
        private float mixingIngredientsProcessTime = 15.0f;
        /// <summary>
        /// Seconds between spawned dough pieces, halved when the perk is unlocked.
        /// </summary>
        [SerializeField, Range(0.0f, 5.0f)]
        private float frequencyOfDoughSpawn = 1.0f;
        /// <summary>
        /// Extra seconds the belt keeps running after the last piece before it is switched off.
        /// </summary>
        [SerializeField, Range(0.0f, 5.0f)]
        private float timeOfWorkingConveyorBeltAfterFinishDividingProcess = 3.0f;

        [SerializeField]
        private string mixerSound = "mixer_sound";

        /// <summary>
        /// Every state this class assigns pairs one activity flag (Idle, Cleaning, Mixing or
        /// Dividing) with Blocked or Unblocked; the machine starts idle with the cage open.
        /// </summary>
        private PizzaDoughMachineState machineState = PizzaDoughMachineState.Idle | PizzaDoughMachineState.Unblocked;

        /// <summary>
        /// Seconds left in the mixing countdown. A positive value makes the next mixing run resume
        /// from it instead of using the full time.
        /// </summary>
        private float currentTimerValue = default;

        /// <summary>
        /// Set from outside; when true, the matching action returns without doing anything.
        /// ClearMixerLock stops cleaning, BlockMixerLock stops blocking but not unblocking, and
        /// BeginMixerLock stops mixing.
        /// </summary>
        private bool clearMixerLock = default;
        private bool blockMixerLock = default;
        private bool beginMixerLock = default;

        public PizzaDoughMachineState MachineState
        {
            get => machineState;
            // Raises StateChanged on every assignment, even when the new value equals the old one.
            set
            {
                machineState = value;
                StateChanged?.Invoke(machineState);
            }
        }

        public float CurrentTimerValue
        {
            get => currentTimerValue;
            // Shows the value as minutes and seconds, e.g. 75 s shows 01:15. Zero or negative
            // values show 00:00, and fractions are dropped, so 0.5 s also shows 00:00.
            set
            {
                currentTimerValue = value;

                if (timerText != null)
                {
                    var time = TimeSpan.FromSeconds(currentTimerValue);

                    if (currentTimerValue > 0.0f)
                    {
                        timerText.text = string.Format("{0:00}:{1:00}", (int)time.TotalMinutes, time.Seconds);
                    }
                    else
                    {
                        timerText.text = string.Format("{0:00}:{1:00}", 00, 00);
                    }
                }
            }
        }

        /// <summary>
        /// Ingredient ID to quantity for the batch being made. SetupDoughIngredients fills it,
        /// BeginDividingLoop replaces it with a copy, and EndDividing empties it.
        /// </summary>
        public Dictionary<int, float> DoughIngredients { get; set; } = new Dictionary<int, float>();
        /// <summary>
        /// Dough volume level keys still to be spawned. LoadPizzaDough fills it, and DividingLoop
        /// removes one entry per piece and clears it at the end.
        /// </summary>
        public List<int> CurrentLoadWithVolume { get; set; }
        /// <summary>
        /// Passed to the dough generator with each piece; reset to false when dividing ends.
        /// </summary>
        public bool IncludeDangerousObjects { get; set; }

        public Quaternion CageRotation
        {
            get => cageTransform.rotation;
            set => cageTransform.rotation = value;
        }

        public bool ClearMixerLock
        {
            get => clearMixerLock;
            set => clearMixerLock = value;
        }

        public bool BlockMixerLock
        {
            get => blockMixerLock;
            set => blockMixerLock = value;
        }

        public bool BeginMixerLock
        {
            get => beginMixerLock;
            // The main lamp is lit only while mixing or blocked, and only when the lock is being
            // cleared; setting the lock darkens it. The lamp keeps whatever emission colour it
            // last had.
            set
            {
                var active = MachineState.HasFlag(PizzaDoughMachineState.Mixing) || MachineState.HasFlag(PizzaDoughMachineState.Blocked);

                active = active && !value;

                ControlIndicatorSetActiveEmission(mainButtonControlLampRenderer, active);
                beginMixerLock = value;
            }
        }

        /// <summary>
        /// One-shot request: the next mixing run makes the recipe in OverriddenCreateDoughID when
        /// the ingredients do not already match it, and then this flag resets.
        /// </summary>
        public bool OverrideCreateDoughID { get; set; }
        public int OverriddenCreateDoughID { get; set; }
        /// <summary>
        /// True when the last mixing run replaced its ingredients with the overridden recipe.
        /// </summary>
        public bool OverriddenCurrentDoughIngredients { get; private set; }

        public event Action<PizzaDoughMachineState> StateChanged;
        public event Action<PizzaDough> DoughMade;

        private void Start()
        {
            // The ?. operators let the machine run without kitchen services or an object container
            // present.
            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        }

        protected virtual void OnDestroy()
        {
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
        }

        public bool CanClear() => CanClear(out _);

        public bool CanClear(out PizzaDoughMachineError error)
        {
            error = PizzaDoughMachineError.None;

            // HasFlag with a combined mask needs both Idle and Unblocked set, so cleaning is
            // refused while the cage is closed or while any process runs.
            if (!MachineState.HasFlag(PizzaDoughMachineState.Idle | PizzaDoughMachineState.Unblocked))
            {
                error |= PizzaDoughMachineError.NotIdleUnblocked;
            }

            return error == PizzaDoughMachineError.None;
        }

        /// <summary>
        /// Both cursors start as the dumping cursor. Only the refusal cursor changes, to
        /// BlockPicking, when cleaning is not allowed.
        /// </summary>
        public bool CanClear(out CustomCursor canClear, out CustomCursor cantClear)
        {
            canClear = CustomCursor.Dumping;
            cantClear = CustomCursor.Dumping;

            if (!CanClear())
            {
                cantClear = CustomCursor.BlockPicking;

                return false;
            }

            return true;
        }

        public void BeginProcessOfCleaningMixerContainer()
        {
            if (ClearMixerLock)
            {
                return;
            }

            if (CanClear())
            {
                // The cage stays open during cleaning. After the delay the container is emptied
                // and the machine goes back to Idle|Unblocked.
                MachineState = PizzaDoughMachineState.Unblocked | PizzaDoughMachineState.Cleaning;
                ControlIndicatorSetActiveEmission(cleaningControlLampRenderer, controlIndicatorSecondColor, true);

                machineElementsAnimator?.SetTrigger(cleanButtonAnimationKey);

                Game.Coroutines.StartWaitForSeconds(() =>
                {
                    ControlIndicatorSetActiveEmission(cleaningControlLampRenderer, controlIndicatorSecondColor, false);

                    mixerContainer.Clear();
                    MachineState = PizzaDoughMachineState.Idle | PizzaDoughMachineState.Unblocked;
                }, GetCleaningProcessTime());
            }
        }

        /// <summary>
        /// With the perk, 1.0 s becomes 0.5 s.
        /// </summary>
        private float GetCleaningProcessTime()
        {
            if (InstantMachinesPerkEnabled())
            {
                return clearProcessTime / 2;
            }

            return clearProcessTime;
        }

        public bool CanBlock() => CanBlock(out _);

        /// <summary>
        /// Blocking has the same precondition as cleaning: the machine must be idle with the cage
        /// open.
        /// </summary>
        public bool CanBlock(out PizzaDoughMachineError error)
        {
            error = PizzaDoughMachineError.None;

            if (!MachineState.HasFlag(PizzaDoughMachineState.Idle | PizzaDoughMachineState.Unblocked))
            {
                error |= PizzaDoughMachineError.NotIdleUnblocked;
            }

            return error == PizzaDoughMachineError.None;
        }

        /// <summary>
        /// The cage closes and the state switches at once, but the blocking collider, the main lamp
        /// and the callback wait for blockingAndUnblockingPrcessTime. A refused call still invokes
        /// the callback straight away; when BlockMixerLock is set, the callback never runs.
        /// </summary>
        public void BlockMixerContainer(Action callback)
        {
            if (BlockMixerLock)
            {
                return;
            }

            StopCoroutine(MainButtonControlLampSetActiveEmissionCoroutine());
            if (CanBlock())
            {
                MachineState = PizzaDoughMachineState.Idle | PizzaDoughMachineState.Blocked;
                CloseCage();
                // The mixer container refuses clicks from the moment the cage starts closing until
                // the unblock delay ends.
                mixerContainer.CanBeClicked = false;

                MasterAudio.PlaySound3DAtTransform("cage_sound", transform);

                Game.Coroutines.StartWaitForSeconds(() =>
                {
                    containerBlockingCollider.SetActive(true);

                    // The main button lamp invites a start unless mixing is locked.
                    ControlIndicatorSetActiveEmission(mainButtonControlLampRenderer, controlIndicatorFirstColor, !BeginMixerLock);

                    callback?.Invoke();
                }, blockingAndUnblockingPrcessTime);
            }
            else
            {
                callback?.Invoke();
            }
        }

        public bool CanUnblock() => CanUnblock(out _);

        /// <summary>
        /// Unblocking needs the cage closed and the machine idle or dividing, so it is refused
        /// during mixing; each failure adds its own flag.
        /// </summary>
        public bool CanUnblock(out PizzaDoughMachineError error)
        {
            error = PizzaDoughMachineError.None;

            if (!MachineState.HasFlag(PizzaDoughMachineState.Blocked))
            {
                error |= PizzaDoughMachineError.NotBlocked;
            }

            if (!MachineState.HasFlag(PizzaDoughMachineState.Idle) && !MachineState.HasFlag(PizzaDoughMachineState.Dividing))
            {
                error |= PizzaDoughMachineError.NotIdleOrDividing;
            }

            return error == PizzaDoughMachineError.None;
        }

        /// <summary>
        /// Opening keeps the Dividing flag when pieces are still coming out, so dividing carries on
        /// with the cage open and EndDividing later restores Idle|Unblocked. The container becomes
        /// clickable and the collider is removed only after the delay, and a refused call still
        /// invokes the callback immediately.
        /// </summary>
        public void UnblockMixerContainer(Action callback)
        {
            if (CanUnblock())
            {
                if (MachineState.HasFlag(PizzaDoughMachineState.Idle))
                {
                    MachineState = PizzaDoughMachineState.Idle | PizzaDoughMachineState.Unblocked;
                }
                else if (MachineState.HasFlag(PizzaDoughMachineState.Dividing))
                {
                    MachineState = PizzaDoughMachineState.Unblocked | PizzaDoughMachineState.Dividing;
                }

                OpenCage();

                MasterAudio.PlaySound3DAtTransform("cage_sound", transform);

                if (MachineState.HasFlag(PizzaDoughMachineState.Idle))
                {
                    MachineState = PizzaDoughMachineState.Idle | PizzaDoughMachineState.Unblocked;
                }
                else if (MachineState.HasFlag(PizzaDoughMachineState.Dividing))
                {
                    MachineState = PizzaDoughMachineState.Unblocked | PizzaDoughMachineState.Dividing;
                }

                Game.Coroutines.StartWaitForSeconds(() =>
                {
                    ControlIndicatorSetActiveEmission(mainButtonControlLampRenderer, controlIndicatorFirstColor, false);
                    mixerContainer.CanBeClicked = true;
                    containerBlockingCollider.SetActive(false);

                    callback?.Invoke();
                }, blockingAndUnblockingPrcessTime);
            }
            else
            {
                callback?.Invoke();
            }
        }

        public void OpenCage()
        {
            machineElementsAnimator?.SetTrigger(openCageAnimationKey);
        }

        public void CloseCage()
        {
            machineElementsAnimator?.SetTrigger(closeCageAnimationKey);
        }

        public bool CanSwitchBlocker() => CanSwitchBlocker(out _);

        /// <summary>
        /// Runs the check for whichever direction the switch would go: unblock when Blocked is set,
        /// block otherwise.
        /// </summary>
        public bool CanSwitchBlocker(out PizzaDoughMachineError error)
        {
            error = PizzaDoughMachineError.None;

            if (MachineState.HasFlag(PizzaDoughMachineState.Blocked))
            {
                CanUnblock(out error);
            }
            else
            {
                CanBlock(out error);
            }

            return error == PizzaDoughMachineError.None;
        }

        /// <summary>
        /// As with CanClear, only the refusal cursor changes.
        /// </summary>
        public bool CanSwitchBlocker(out CustomCursor canSwitchBlocker, out CustomCursor cantSwitchBlocker)
        {
            canSwitchBlocker = CustomCursor.PizzaDoughMachineBlocking;
            cantSwitchBlocker = CustomCursor.PizzaDoughMachineBlocking;

            if (!CanSwitchBlocker())
            {
                cantSwitchBlocker = CustomCursor.PizzaDoughMachineBlockingDisabled;

                return false;
            }

            return true;
        }

        public bool CanMix() => CanMix(out _);

        /// <summary>
        /// Error flags accumulate, except Empty, which is assigned outright and so replaces any
        /// others; an empty mixer reports only Empty. The mixer counts as empty only when the
        /// container has no parts and DoughIngredients is also empty.
        /// </summary>
        public bool CanMix(out PizzaDoughMachineError error)
        {
            error = PizzaDoughMachineError.None;

            if (!MachineState.HasFlag(PizzaDoughMachineState.Idle))
            {
                error |= PizzaDoughMachineError.NotIdle;
            }

            if (!MachineState.HasFlag(PizzaDoughMachineState.Blocked))
            {
                error |= PizzaDoughMachineError.NotBlocked;
            }

            if (mixerContainer.ContainAnyUnwantedMovable())
            {
                error |= PizzaDoughMachineError.UnwantedMovable;
            }

            if(!mixerContainer.Parts.Any() && !DoughIngredients.Any())
        {
                error = PizzaDoughMachineError.Empty;
            }

            return error == PizzaDoughMachineError.None;
        }

        /// <summary>
        /// Snapshots the container contents as ingredient quantities, along with whether unwanted
        /// objects are inside, for use when mixing starts.
        /// </summary>
        public void SetupDoughIngredients()
        {
            DoughIngredients = new Dictionary<int, float>(ContainerHelpers.TransformContentsToIngredientsQuantitiesCollection(mixerContainer));
            IncludeDangerousObjects = mixerContainer.ContainAnyUnwantedMovable();
        }

        /// <summary>
        /// Picks the refusal cursor by priority: not idle, then not blocked, then unwanted objects,
        /// then empty. The returned result is the same as CanMix's.
        /// </summary>
        public bool CanMix(out CustomCursor canMix, out CustomCursor cantMix)
        {
            var result = CanMix(out PizzaDoughMachineError error);

            canMix = CustomCursor.SwitchButton;
            cantMix = CustomCursor.SwitchButton;

            if (error.HasFlag(PizzaDoughMachineError.NotIdle))
            {
                cantMix = CustomCursor.PizzaMachineWorking;

                return result;
            }
            else if (error.HasFlag(PizzaDoughMachineError.NotBlocked))
            {
                cantMix = CustomCursor.BlockPicking;

                return result;
            }
            else if (error.HasFlag(PizzaDoughMachineError.UnwantedMovable))
            {
                cantMix = CustomCursor.PizzaCantPushButtonUnwantedMovable;

                return result;
            }
            else if (error.HasFlag(PizzaDoughMachineError.Empty))
            {
                cantMix = CustomCursor.BlockPicking;
            }

            return result;
        }

        /// <summary>
        /// The red outlines and the warning lamp run even when mixing is then refused. After the
        /// mixing delay, dividing starts before the container is cleared, because LoadPizzaDough
        /// reads the container's fluid and part masses.
        /// </summary>
        public void BeginProcessOfCreatingDough()
        {
            if (BeginMixerLock)
            {
                return;
            }

            // Every unwanted object gets a red outline. If any exist, the main lamp shows the
            // warning colour for BUTTON_HIGHLIGHT_DURATION seconds, and CanMix below also refuses.
            HighlightAllUnwantedMovables(out var canContinueProcess);

            if (!canContinueProcess)
            {
                ControlIndicatorSetActiveEmission(mainButtonControlLampRenderer, controlIndicatorSecondColor, true);
                StartCoroutine(MainButtonControlLampSetActiveEmissionCoroutine());
            }
            else
            {
                ControlIndicatorSetActiveEmission(mainButtonControlLampRenderer, controlIndicatorFirstColor, true);
            }

            if (CanMix())
            {
                MachineState = PizzaDoughMachineState.Blocked | PizzaDoughMachineState.Mixing;

                MasterAudio.PlaySound3DAtTransform(mixerSound, transform);

                ControlIndicatorSetActiveEmission(mixingControlLampRenderer, controlIndicatorFirstColor, true);

                machineElementsAnimator?.SetBool(mixingAnimationKey, true);
                machineElementsAnimator?.SetTrigger(startButtonAnimationKey);
                mixerContainer.SetDoughActive(true);

                StopCoroutine(MixingProcessTimerCoroutine());
                // StartCoroutine runs the timer up to its first yield straight away, so the
                // CurrentTimerValue read below is already one second under the mixing time: a full
                // 15 s run passes 14 s as the delay.
                StartCoroutine(MixingProcessTimerCoroutine());

                // Ingredients are resolved now, so a later reassignment of DoughIngredients does
                // not change this batch. IncludeDangerousObjects is read only when the delay ends.
                var doughIngredients = GetDoughIngredientsToProcess();

                Game.Coroutines.StartWaitForSeconds(() =>
                {
                    ControlIndicatorSetActiveEmission(mixingControlLampRenderer, controlIndicatorFirstColor, false);
                    machineElementsAnimator?.SetBool(mixingAnimationKey, false);
                    mixerContainer.SetDoughActive(false);

                    BeginProcessOfDividingDough(doughIngredients, IncludeDangerousObjects);
                    mixerContainer.Clear();

                    MasterAudio.StopSoundGroupOfTransform(transform, mixerSound);
                }, CurrentTimerValue);
            }
        }

        /// <summary>
        /// If an override is pending and the ingredients match no dough recipe or a different one,
        /// returns the override recipe scaled by the total ingredient quantity; otherwise returns
        /// DoughIngredients itself. Example: quantities 2 and 1 give a total of 3, so a recipe of
        /// 0.5 and 0.5 becomes 1.5 and 1.5.
        /// </summary>
        private Dictionary<int, float> GetDoughIngredientsToProcess()
        {
            OverriddenCurrentDoughIngredients = false;

            if (OverrideCreateDoughID)
            {
                if (PizzaHelpers.EvaluateIngredientsWithRecipes(DoughIngredients,
                    PizzaRecipeType.DoughRecipe, out int recipeID, out string name))
                {
                    if (recipeID != OverriddenCreateDoughID)
                    {
                        OverriddenCurrentDoughIngredients = true;
                    }
                }
                else
                {
                    OverriddenCurrentDoughIngredients = true;
                }

                OverrideCreateDoughID = false;

                if (OverriddenCurrentDoughIngredients)
                {
                    return GetOverriddenPizzaDoughIngredients(DoughIngredients.Sum(x => x.Value));
                }
            }

            return DoughIngredients;
        }

        /// <summary>
        /// Sets canContinueProcess to false when the container holds any unwanted object.
        /// </summary>
        private void HighlightAllUnwantedMovables(out bool canContinueProcess)
        {
            foreach (var unwantedMovable in mixerContainer.GetAllUnwantedMovable().Cast<Clickable>())
            {
                unwantedMovable.ShowRedOutline();
            }

            canContinueProcess = !mixerContainer.ContainAnyUnwantedMovable();
        }

        /// <summary>
        /// Counts down in whole seconds from GetMixingProcessTime, updating the timer text at each
        /// step. From 7.5 the values run 6.5, 5.5 and so on to 0.5, then -0.5 ends the loop and 0
        /// is written, so the next run starts from the full time.
        /// </summary>
        private IEnumerator MixingProcessTimerCoroutine()
        {
            CurrentTimerValue = GetMixingProcessTime();

            while (CurrentTimerValue > 0.0f)
            {
                CurrentTimerValue -= 1.0f;

                yield return new WaitForSeconds(1.0f);
            }

            CurrentTimerValue = 0.0f;
        }

        /// <summary>
        /// A positive remaining time is reused as it stands; otherwise the configured time is used,
        /// halved by the perk (15 s becomes 7.5 s).
        /// </summary>
        private float GetMixingProcessTime()
        {
            if (CurrentTimerValue > 0.0f)
            {
                return CurrentTimerValue;
            }
            else if (InstantMachinesPerkEnabled())
            {
                return mixingIngredientsProcessTime / 2;
            }

            return mixingIngredientsProcessTime;
        }

        /// <summary>
        /// Runs only when Blocked and Mixing are both set, so a second call after dividing has
        /// begun does nothing.
        /// </summary>
        public void BeginProcessOfDividingDough(Dictionary<int, float> doughIngredients, bool includeDangerousObjects)
        {
            if (MachineState.HasFlag(PizzaDoughMachineState.Blocked | PizzaDoughMachineState.Mixing))
            {
                MachineState = PizzaDoughMachineState.Blocked | PizzaDoughMachineState.Dividing;
                LoadPizzaDough();
                BeginDividingLoop(doughIngredients, includeDangerousObjects);
            }
        }

        /// <summary>
        /// Takes the recipe's per-unit quantities and multiplies each one in place by
        /// quantityUnits. The keys are copied first so that values can be written during the loop.
        /// </summary>
        private Dictionary<int, float> GetOverriddenPizzaDoughIngredients(float quantityUnits)
        {
            var processRecipe = Game.Configurations.Pizza.Recipes.GetRecipe(OverriddenCreateDoughID, PizzaRecipeType.DoughRecipe)
               .GetIngredients();

            foreach (var ingredientID in new List<int>(processRecipe.Keys))
            {
                processRecipe[ingredientID] *= quantityUnits;
            }

            return processRecipe;
        }

        /// <summary>
        /// Splits the container's total mass into dough sizes greedily, taking the largest level
        /// that still fits until the rest is below the smallest level; that rest is dropped. With
        /// levels of mass 2 and 1 and a total of 5.5, the load is 2, 2, 1, and 0.5 is left over. An
        /// existing non-empty load is kept unchanged.
        /// </summary>
        private void LoadPizzaDough()
        {
            if (CurrentLoadWithVolume?.Any() == true)
            {
                return;
            }

            CurrentLoadWithVolume = new List<int>();

            var totalMass = mixerContainer.FluidsMass + mixerContainer.PartsTotalMass;
            var doughVolumes = Game.Configurations?.Pizza?.PizzaDoughInfo?.doughVolumeLevelToMass?.ToList();

            // Zero-mass levels must be removed: the loop stops only when the rest falls below the
            // smallest mass, which a zero entry would never allow.
            if (doughVolumes.Any(x => x.Value == 0.0f))
            {
                doughVolumes.RemoveAll(x => x.Value == 0.0f);
            }

            doughVolumes = doughVolumes.OrderByDescending(x => x.Value).ToList();

            while (totalMass >= doughVolumes.Last().Value)
            {
                var properVolume = doughVolumes.First(x => x.Value <= totalMass);

                CurrentLoadWithVolume.Add(properVolume.Key);
                totalMass -= properVolume.Value;
            }
        }

        /// <summary>
        /// Copies the ingredients, so clearing them in EndDividing does not touch the caller's
        /// dictionary.
        /// </summary>
        public void BeginDividingLoop(Dictionary<int, float> doughIngredients, bool includeDangerousObjects)
        {
            DoughIngredients = new Dictionary<int, float>(doughIngredients);
            IncludeDangerousObjects = includeDangerousObjects;

            StartCoroutine(DividingLoop(DoughIngredients, IncludeDangerousObjects, CurrentLoadWithVolume, EndDividing));
        }

        /// <summary>
        /// Spawns one dough per entry of a copy of doughToCreate, because CurrentLoadWithVolume,
        /// usually the same list, loses its first entry as each piece is made. DoughMade fires for
        /// every entry, even when the generator returns null; null pieces are not placed and skip
        /// the spawn wait. After the last piece the belt runs for an extra delay, then the load
        /// list is cleared and the callback runs.
        /// </summary>
        public IEnumerator DividingLoop(Dictionary<int, float> doughIngriedients, bool includeDangerousObjects, List<int> doughToCreate, Action callback)
        {
            var doughToCreateCopy = new List<int>(doughToCreate);

            ControlIndicatorSetActiveEmission(dividingControlLampRenderer, controlIndicatorFirstColor, true);
            conveyorBelt.Switch(true);

            for (int i = 0; i < doughToCreateCopy.Count; i++)
            {
                var generatedDough = Game.Services.GetService<PizzaService>().PizzaGenerator
                   .GenerateDough(doughIngriedients, doughToCreateCopy[i], includeDangerousObjects);

                DoughMade?.Invoke(generatedDough);
                CurrentLoadWithVolume?.RemoveAt(0);

                if (generatedDough == null)
                {
                    continue;
                }

                generatedDough.transform.position = doughStartTransform.transform.position;
                generatedDough.transform.rotation = doughStartTransform.transform.rotation;

                yield return new WaitForSeconds(InstantMachinesPerkEnabled() ? frequencyOfDoughSpawn / 2 : frequencyOfDoughSpawn);
            }

            yield return new WaitForSeconds(timeOfWorkingConveyorBeltAfterFinishDividingProcess);

            ControlIndicatorSetActiveEmission(dividingControlLampRenderer, controlIndicatorFirstColor, false);
            conveyorBelt.Switch(false);

            CurrentLoadWithVolume?.Clear();
            callback?.Invoke();
        }

        /// <summary>
        /// Returns to Idle and keeps whichever cage state is current, since the cage may have been
        /// opened during dividing.
        /// </summary>
        private void EndDividing()
        {
            if (MachineState.HasFlag(PizzaDoughMachineState.Blocked))
            {
                MachineState = PizzaDoughMachineState.Idle | PizzaDoughMachineState.Blocked;
            }
            else if (MachineState.HasFlag(PizzaDoughMachineState.Unblocked))
            {
                MachineState = PizzaDoughMachineState.Idle | PizzaDoughMachineState.Unblocked;
            }

            DoughIngredients.Clear();
            IncludeDangerousObjects = false;
        }

        /// <summary>
        /// Renderer.material gives this renderer its own material instance, so the colour change
        /// stays on this lamp.
        /// </summary>
        private void ControlIndicatorSetActiveEmission(MeshRenderer meshRenderer, Color color, bool active)
        {
            meshRenderer.material.SetColor("_EmissionColor", color);
            ControlIndicatorSetActiveEmission(meshRenderer, active);
        }

        /// <summary>
        /// Emission is switched with the _EMISSION shader keyword; the emission colour stays as
        /// last set.
        /// </summary>
        private void ControlIndicatorSetActiveEmission(MeshRenderer meshRenderer, bool active)
        {
            if (active)
            {
                meshRenderer.material.EnableKeyword("_EMISSION");
            }
            else
            {
                meshRenderer.material.DisableKeyword("_EMISSION");
            }
        }

        /// <summary>
        /// Returns false when the perk is not registered.
        /// </summary>
        private bool InstantMachinesPerkEnabled()
        {
            if (SkillSystem.TryGetPerkStatic<InstantMachinesPizzaPerk>(out var instantMachinesPerk))
            {
                return instantMachinesPerk.IsUnlock;
            }

            return false;
        }

        /// <summary>
        /// Turns the main lamp off after BUTTON_HIGHLIGHT_DURATION seconds, ending the warning
        /// shown when unwanted objects are found.
        /// </summary>
        private IEnumerator MainButtonControlLampSetActiveEmissionCoroutine()
        {
            yield return new WaitForSeconds(BUTTON_HIGHLIGHT_DURATION);

            ControlIndicatorSetActiveEmission(mainButtonControlLampRenderer, controlIndicatorFirstColor, false);
        }

        public ISavePack Save()
        {
            return new PizzaDoughMachineSave();
        }
    }
}
