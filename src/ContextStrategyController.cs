/*
 * Decides whether an interaction between a source object (usually what the player holds) and a
 * target object (usually what is hovered) is allowed, and then runs it. It matches the pair
 * against the rules in ContextRelationsData, first by the target's type and then by its groups. A
 * match runs as three phases (enter, update, exit). Each phase adds strategy components to this
 * GameObject by type name, and the phase ends when they all report IsComplete.
 * IsUseContextControll is the shared busy flag the flow waits on, and CurrentContext marks a
 * running context. The class also switches the colliders of registered context objects according
 * to whether the player's hand holds something.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;
using Baking;
using Sushi;
using Shelter.Farm;
using Pizza;

public class ContextStrategyController : Singleton<ContextStrategyController>
{
    /// <summary>
    /// If nothing is assigned in the inspector, Init loads this from Resources. GetContextByObject
    /// and GetContextByGroup query its ContextRulesNew.
    /// </summary>
    [SerializeField] private ContextRelationsData _relationsData;

    /// <summary>
    /// Tilt limit in degrees from world up, used by IsAvailableContext. A knife on a SliceContainer
    /// passes at or below 45 or at or above 135, so an upside-down slice container is accepted. Any
    /// other Container must be at or below 45. Example: a tilt of 150 passes for the knife case but
    /// fails for an ordinary container, and 90 fails for both.
    /// </summary>
    [SerializeField] private float ContainersValidAngle = 45f;

    /// <summary>
    /// Fired around each phase of ExecuteStrategiesFlow with (source, target).
    /// OnBeforeUpdateStrategies fires after the update list has been built but before the default
    /// strategy is selected.
    /// </summary>
    public event Action<ContextObjectData, ContextObjectData> OnBeforeEnterStrategies;
    public event Action<ContextObjectData, ContextObjectData> OnAfterEnterStrategies;

    public event Action<ContextObjectData, ContextObjectData> OnBeforeUpdateStrategies;
    public event Action<ContextObjectData, ContextObjectData> OnAfterUpdateStrategies;

    public event Action<ContextObjectData, ContextObjectData> OnBeforeExitStrategies;
    public event Action<ContextObjectData, ContextObjectData> OnAfterExitStrategies;

    /// <summary>
    /// Raised last, after every strategy component is destroyed and kitchen input is enabled again.
    /// </summary>
    public event Action<ContextObjectData, ContextObjectData> OnContextComplete;

    public bool UseUnscaledTime { get; set; }
    public float ContextsSpeedMutlipier = 1f;
    public IMovable CurrentMovable { get; set; }

    /// <summary>
    /// One list per phase, rebuilt on every flow. ClearCurrentContext removes the entries that are
    /// not DestroyAfterAll, and ClearNotDestroyedContexts empties the lists at the very end.
    /// </summary>
    public List<StrategyData> EnterStrategiesToExecute { get; private set; }
    public List<StrategyData> StrategiesToExecute { get; private set; }
    public List<StrategyData> ExitStrategiesToExecute { get; private set; }

    /// <summary>
    /// Busy flag shared by the coroutines. ExecuteContext sets it to true at the start of a phase,
    /// and ClearCurrentContext sets it to false once every strategy in its list is complete.
    /// ExecuteStrategiesFlow polls it to leave each phase.
    /// </summary>
    public bool IsUseContextControll { get; set; }
    /// <summary>
    /// Holds the component returned by the latest ExecuteContext call. While it is non-null,
    /// IsCurrentContextMode is true and both Execute overloads refuse to start.
    /// </summary>
    public BaseContextStrategy CurrentContext { get; set; }
    public List<ContextObjectData> ContextObjects { get; private set; }
    /// <summary>
    /// The active update strategy. The first entry of StrategiesToExecute counts as the default,
    /// and input can only switch away from the default.
    /// </summary>
    public StrategyData CurrentStrategy { get; set; }
    public ContextObjects CurrentContextRelation { get; private set; }
    public bool IsCurrentContextMode => CurrentContext != null;

    /// <summary>
    /// Strategy types that the next CreateStrategiesInstaces call skips. That call then clears the
    /// list, so an entry affects only one phase.
    /// </summary>
    public List<Type> StrategiesToClearOnNextStage { get; set; }

    /// <summary>
    /// The Resources fallback runs only when the serialized reference is null.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        _relationsData = _relationsData ?? Resources.Load("ContextData/ContextRelationsData") as ContextRelationsData;
        ContextObjects = new List<ContextObjectData>();
        StrategiesToClearOnNextStage = new List<Type>(); 
    }

    /// <summary>
    /// Subscribing to the hand events waits for Player.Me, so OnContextControlChange may run before
    /// the handler is attached. It still uses Player.Me directly if the player is already present.
    /// </summary>
    protected override void ReInit()
    {
        base.ReInit();
        StartCoroutine(WaitForPlayer(() =>
        {
            Player.Me.HandSpawnPoint.OnChangePlayerHandMovable += OnChangePlayerHandMovable;
        }));
        OnContextControlChange(true);
    }

    IEnumerator WaitForPlayer(Action callback)
    {
        // WaitUntil checks every frame, and the callback runs once the player exists.
        yield return new WaitUntil(() => Player.Me != null);
        callback.Invoke();
    }

    /// <summary>
    /// Enables the object's colliders at once, whatever the hand state. A later hand change or
    /// OnContextControlChange brings it in line again. The list does not reject duplicates.
    /// </summary>
    public void AddContextObjects(ContextObjectData contextObject)
    {
        ContextObjects.Add(contextObject);
        SetActiveCollider(contextObject, true);
    }

    /// <summary>
    /// Target colliders are clickable only while the hand holds a movable. A null movable or an
    /// unregister disables the normal colliders, and SetActiveCollider then enables the inverted
    /// ones.
    /// </summary>
    private void OnChangePlayerHandMovable(IMovable movable, bool isUnregister)
    {
        if (movable == null || isUnregister)
        {
            ContextObjects.ForEach(value => SetActiveCollider(value, false));
        }
        else
        {
            ContextObjects.ForEach(value => SetActiveCollider(value, true));
        }
    }

    public void RemoveContextObjects(ContextObjectData contextObject)
    {
        // List.Remove removes only the first occurrence, so an object added twice stays registered
        // once.
        ContextObjects.Remove(contextObject);
    }

    /// <summary>
    /// Resets every collider to off, then reapplies the state implied by Player.Me.ActiveMovable.
    /// The result depends only on whether the player holds something. ToList iterates over a
    /// snapshot of the registered objects.
    /// </summary>
    private void OnContextControlChange(bool isOn)
    {
        // Turn off context' colliders
        ContextObjects.ToList().ForEach(value => SetActiveCollider(value, false));

        if (Player.Me != null)
        {
            OnChangePlayerHandMovable(Player.Me.ActiveMovable, false);
        }
    }

    /// <summary>
    /// Null colliders in either array are skipped. Each inverted collider always ends up in the
    /// opposite state to the normal ones.
    /// </summary>
    private void SetActiveCollider(ContextObjectData contextObject, bool value)
    {
        if (contextObject.ClickableCollider != null)
        {
            foreach (Collider collider in contextObject.ClickableCollider.Where(x => x != null))
            {
                collider.enabled = value;
            }
        }

        // Inverted colliders are set to the opposite of the value passed in.
        foreach (Collider collider in contextObject.InvertedClickableCollider.Where(x => x != null))
        {
            collider.enabled = !value;
        }
    }

    /// <summary>
    /// Adds or removes the Clickable's MeshRenderer in its customOutline collection. Nothing
    /// happens when that object has no MeshRenderer.
    /// </summary>
    private void ChangeCustomOutline(ContextObjectData contextObject, bool value)
    {
        var clickable = contextObject.GetComponent<Clickable>();
        var meshRenderer = clickable.GetComponent<MeshRenderer>();
        if (meshRenderer == null)
        {
            return;
        }

        if (value)
        {
            clickable.customOutline.Add(meshRenderer);
        }
        else
        {
            clickable.customOutline.Remove(meshRenderer);
        }
    }

    #region Strategy_Execution

    /// <summary>
    /// Runs an explicitly given relation. Unlike the two-argument overload, it throws instead of
    /// returning quietly, and it skips both CanExecuteAvailableContext and IsAvailableContext.
    /// </summary>
    public void Execute(ContextObjectData srcData, ContextObjectData dstData, ContextObjects contextObjects)
    {
        if (IsCurrentContextMode)
        {
            throw new InvalidOperationException("Can't execute context while another one is running!");
        }

        if (srcData.IsNull())
        {
            throw new ArgumentNullException(nameof(srcData));
        }

        if (dstData.IsNull())
        {
            throw new ArgumentNullException(nameof(dstData));
        }

        if (contextObjects.IsNull())
        {
            throw new ArgumentNullException(nameof(contextObjects));
        }

        // Execute strategies
        StartCoroutine(ExecuteStrategiesFlow(contextObjects, srcData, dstData));
    }

    /// <summary>
    /// Silent path used for ordinary clicks. It does nothing while a context runs or while the
    /// availability checks refuse the pair.
    /// </summary>
    public void Execute(ContextObjectData fromObject, ContextObjectData toObject)
    {
        if (IsCurrentContextMode || !CanExecuteAvailableContext())
        {
            return;
        }

        ContextObjects contextObjects = GetContext(fromObject, toObject);

        // GetContext returns null whenever either side is null, so a null fromObject always ends
        // in the pick branch. Any other pair without a rule becomes a drop.
        if (contextObjects == null)
        {
            if (fromObject == null)
            {
                // A one-shot strategy: the component is added, runs its ExecuteContext, and is
                // destroyed. Unity delays Destroy until the end of the frame, so the call
                // completes first.
                var pickStrategy = gameObject.AddComponent<PickStrategy>();
                pickStrategy.ExecuteContext(null, toObject);
                Destroy(pickStrategy);
            }
            else
            {
                var dropStrategy = gameObject.AddComponent<DropStrategy>();
                dropStrategy.ExecuteContext(fromObject, toObject);
                Destroy(dropStrategy);
            }
        }
        else
        {
            // The relation already found is passed in so IsAvailableContext does not look it up a
            // second time.
            if (IsAvailableContext(fromObject, toObject, contextObjects))
            {
                StartCoroutine(ExecuteStrategiesFlow(contextObjects, fromObject, toObject));
            }
        }
    }

    private IEnumerator ExecuteStrategiesFlow(ContextObjects context, ContextObjectData srcData, ContextObjectData destData)
    {
        // Clicks and player movement stay disabled for the whole flow until EnableKitchenInput
        // runs after the exit phase.
        DisableKitchenInput();

        CurrentContextRelation = context;

        // Enter
        OnBeforeEnterStrategies?.Invoke(srcData, destData);
        EnterStrategiesToExecute = CreateStrategiesInstaces(context.EnterStrategies);
        // StartCoroutine runs ExecuteContext up to its first yield at once, so
        // IsUseContextControll is already true before the loop below checks it. With an empty
        // enter list, ClearCurrentContext finds all of zero strategies complete and sets the flag
        // to false in the same frame, so the wait is skipped.
        StartCoroutine(ExecuteContext(EnterStrategiesToExecute, srcData, destData));
        StartCoroutine(ClearCurrentContext(EnterStrategiesToExecute));
        while (IsUseContextControll)
        {
            yield return null;
        }
        OnAfterEnterStrategies?.Invoke(srcData, destData);

        // The update phase starts no ClearCurrentContext of its own. It ends only through
        // CloseCurrentContext or through the empty-list branch further down.
        StrategiesToExecute = CreateStrategiesInstaces(context.UpdateStrategies, true);
        OnBeforeUpdateStrategies?.Invoke(srcData, destData);
        ReturnToDefaultStrategy();
        StartCoroutine(ExecuteContext(StrategiesToExecute, srcData, destData));
        // Update
        while (IsUseContextControll)
        {
            // The exit check runs once per configured update strategy. One right click can
            // therefore call CloseCurrentContext several times in the same frame unless those
            // strategies set BlockExitInput.
            foreach (var strategy in context.UpdateStrategies)
            {
                if (!strategy.BlockExitInput && Game.Input.RightClick.GetButtonDown(true, "tut_back"))
                {
                    CloseCurrentContext();
                }

                // Only inputs other than LeftClick, RightClick and Throw can switch strategies
                // here. The switch happens only while the default strategy is current and no GUI
                // window is open.
                if (HasStrategyCorrectInputType(strategy))
                {
                    bool isStrategyInvoked = IsStrategyInvoked((InputType)strategy.Input);
                    bool nonWindowIsActive = !CS.GUI.GUIGenericWindow.AnyWindowActive;

                    if (IsCurrentStrategyDefault(StrategiesToExecute) && isStrategyInvoked && nonWindowIsActive)
                    {
                        // Candidates come from the live list, which includes strategies added by
                        // InjectStrategy. With one match it is taken directly. With several, the
                        // first whose context reports CanTryExecuteContext wins, and if none does,
                        // CurrentStrategy stays unchanged.
                        List<StrategyData> strategiesWithSameInput =
                            StrategiesToExecute.Where(value => value.Strategy.Input == strategy.Input).ToList();

                        if (strategiesWithSameInput.Count == 1)
                        {
                            CurrentStrategy = strategiesWithSameInput.First();
                        }
                        else
                        {
                            foreach (StrategyData strategyData in strategiesWithSameInput)
                            {
                                if (strategyData.Context.CanTryExecuteContext())
                                {
                                    CurrentStrategy = strategyData;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // A relation with no update strategies finishes this phase at once: the empty list
            // counts as complete, and the flag is cleared on the first pass.
            if (!context.UpdateStrategies.Any())
            {
                StrategiesToExecute.ForEach(value => value.Strategy.Complete());
                StartCoroutine(ClearCurrentContext(StrategiesToExecute));
                CurrentStrategy = null;
            }

            yield return null;
        }
        OnAfterUpdateStrategies?.Invoke(srcData, destData);

        // Exit
        OnBeforeExitStrategies?.Invoke(srcData, destData);
        ExitStrategiesToExecute = CreateStrategiesInstaces(context.ExitStrategies);
        // The exit phase follows the same start-and-wait pattern as the enter phase.
        StartCoroutine(ExecuteContext(ExitStrategiesToExecute, srcData, destData));
        StartCoroutine(ClearCurrentContext(ExitStrategiesToExecute));
        while (IsUseContextControll)
        {
            yield return null;

        }
        OnAfterExitStrategies?.Invoke(srcData, destData);

        // Destroys the components marked DestroyAfterAll, which ClearCurrentContext kept alive,
        // and empties all three lists.
        ClearNotDestroyedContexts(EnterStrategiesToExecute);
        ClearNotDestroyedContexts(StrategiesToExecute);
        ClearNotDestroyedContexts(ExitStrategiesToExecute);
        CurrentContextRelation = null;
        EnableKitchenInput();

        OnContextComplete?.Invoke(srcData, destData);
    }

    /// <summary>
    /// True for inputs that the update loop may use to switch strategies, meaning everything except
    /// LeftClick, RightClick and Throw.
    /// </summary>
    private bool HasStrategyCorrectInputType(ContextStrategies strategy)
    {
        return (InputType)strategy.Input != InputType.LeftClick && (InputType)strategy.Input != InputType.RightClick && (InputType)strategy.Input != InputType.Throw;
    }

    /// <summary>
    /// Adds one more update strategy to the running context. It does nothing if a component of type
    /// T is already on this GameObject. Otherwise the strategy uses the first update entry of the
    /// relation for src and dst. StrategiesToExecute must already exist, which means a flow must
    /// have reached its update phase.
    /// </summary>
    public void InjectStrategy<T>(ContextObjectData src, ContextObjectData dst) where T : BaseContextStrategy
    {
        var instance = GetComponent<T>();
        if(instance != null)
        {
            return;
        }
        instance = gameObject.AddComponent<T>();

        var stategy = GetContext(src, dst)?.UpdateStrategies?.FirstOrDefault();

        if(stategy == null)
        {
            return;
        }

        instance.ExecuteContext(src, dst, stategy);

        // The entry is flagged as an update strategy, so it becomes a candidate for input
        // switching and is completed and cleared together with the rest of the list.
        StrategiesToExecute.Add(new StrategyData(instance, stategy, true));
    }

    /// <summary>
    /// The default is the first entry. A null or empty list never counts as default, which blocks
    /// switching.
    /// </summary>
    private bool IsCurrentStrategyDefault(List<StrategyData> strategies)
    {
        return strategies != null && strategies.Any() && (CurrentStrategy == strategies.First());
    }

    /// <summary>
    /// Maps InputType to the frame the button is pressed. AltClick reads SpecialAction, and
    /// unmapped values return false.
    /// </summary>
    public bool IsStrategyInvoked(InputType type)
    {
        switch (type)
        {
            case InputType.LeftClick:
                return Game.Input.LeftClick.GetButtonDown();
            case InputType.Cancel:
                return Game.Input.Cancel.GetButtonDown();
            case InputType.RightClick:
                return Game.Input.RightClick.GetButtonDown();
            case InputType.AltClick:
                return Game.Input.SpecialAction.GetButtonDown();
            case InputType.Throw:
                return Game.Input.Throw.GetButtonDown();
            default:
                return false;
        }
    }

    /// <summary>
    /// Same mapping as IsStrategyInvoked, but for the frame the button is released.
    /// </summary>
    public bool IsStrategyExited(InputType type)
    {
        switch (type)
        {
            case InputType.LeftClick:
                return Game.Input.LeftClick.GetButtonUp();
            case InputType.Cancel:
                return Game.Input.Cancel.GetButtonUp();
            case InputType.RightClick:
                return Game.Input.RightClick.GetButtonUp();
            case InputType.AltClick:
                return Game.Input.SpecialAction.GetButtonUp();
            case InputType.Throw:
                return Game.Input.Throw.GetButtonUp();
            default:
                return false;
        }
    }

    #endregion 

    /// <summary>
    /// Leaves CurrentStrategy unchanged when the list is empty.
    /// </summary>
    public void ReturnToDefaultStrategy()
    {
        if (StrategiesToExecute.Any())
        {
            CurrentStrategy = StrategiesToExecute.First();
        }
    }

    /// <summary>
    /// Ends the update phase. In photo mode the call returns without doing anything, and the
    /// callback is not invoked.
    /// </summary>
    public void CloseCurrentContext(Action callback = null)
    {
        if (PhotoModeEffects.Me.PhotoModeEnabled)
            return;

        // Without a list there is nothing to wait for. State is reset synchronously, the callback
        // runs, and the busy flag is cleared here instead of in ClearCurrentContext.
        if (StrategiesToExecute.IsNull())
        {
            CurrentStrategy = null;
            CurrentContext = null;
            callback?.Invoke();
            IsUseContextControll = false;
            Debug.LogError("StrategiesToExecute is null, early return");
            return;
        }

        // Marks every update strategy complete so that ClearCurrentContext can finish. It then
        // destroys those components, clears the busy flag and invokes the callback.
        StrategiesToExecute.ForEach(value => {
            if (value.IsNotNull() && value.Strategy.IsNotNull())
            {
                value.Strategy.Complete();
            }
        });

        StartCoroutine(ClearCurrentContext(StrategiesToExecute, callback));
        CurrentStrategy = null;
        Game.KitchenServices.KitchenInput.CursorLocked = true;
    }

    /// <summary>
    /// Selects the first update strategy whose component is of type T. If there is none,
    /// CurrentStrategy stays as it was.
    /// </summary>
    public void ChangeCurrentContext<T>() where T : BaseContextStrategy
    {
        var newContext = StrategiesToExecute.Find(value => value.Context is T);
        if(newContext != null && StrategiesToExecute.Contains(newContext))
        {
            CurrentStrategy = newContext;
        }
    }

    #region Data_Initialization

    /// <summary>
    /// Each Name must resolve through Type.GetType to a BaseContextStrategy type that AddComponent
    /// can attach. Names outside the calling assembly and the core library need their
    /// assembly-qualified form.
    /// </summary>
    private List<StrategyData> CreateStrategiesInstaces(IReadOnlyList<ContextStrategies> strategies, bool isUpdate = false)
    {
        var result = new List<StrategyData>();
        foreach (ContextStrategies strategy in strategies)
        {
            Type strategyType = Type.GetType(strategy.Name);

            if(StrategiesToClearOnNextStage.Contains(strategyType))
            {
                continue;
            }

            var component = (BaseContextStrategy)gameObject.AddComponent(strategyType);
            // Resets the per-run members of the rule entry before it is reused for this run.
            strategy.ResetRuntimeMembers();
            result.Add(new StrategyData(component, strategy, isUpdate));
        }

        // Cleared even when nothing matched, so skip requests apply only to the phase being built.
        StrategiesToClearOnNextStage.Clear();

        return result;
    }

    #endregion 

    /// <summary>
    /// The object-type lookup comes first, and groups are tried only if it found no rule. Several
    /// matching entries inside one rule are logged and the first is used. Example: a source of type
    /// Knife and a target whose type appears in that Knife rule's Objects list return that entry,
    /// and group matches are ignored.
    /// </summary>
    public ContextObjects GetContext(ContextObjectData srcData, ContextObjectData destData)
    {
        IEnumerable<ContextObjects> result = null;

        if (srcData == null || destData == null)
        {
            return null;
        }

        result = GetContextByObject(srcData, destData);

        if (result != null)
        {
            if (result.Count() > 1)
            {
                Debug.LogErrorFormat("Found too many object relations: {0} -> {1}", srcData.ToString(), destData.ToString());
                return result.First();
            }

            if (result.Count() == 1)
            {
                return result.First();
            }
        }
        else
        {
            result = GetContextByGroup(srcData, destData);

            if (result != null)
            {
                if (result.Count() > 1)
                {
                    Debug.LogErrorFormat("Found too many group relations: {0} -> {1}", srcData.ToString(), destData.ToString());
                    return result.First();
                }

                if (result.Count() == 1)
                {
                    return result.First();
                }
            }
        }
        return null;
    }

    private IEnumerable<ContextObjects> GetContextByObject(ContextObjectData srcData, ContextObjectData destData)
    {
        // SingleOrDefault returns null when no rule matches and throws when more than one rule for
        // the tool matches. The Any filter ensures a returned sequence is never empty.
        return _relationsData.ContextRulesNew
            .Where(x => x.Tool == srcData.Type && x.Objects.Where(z => z.ContextObject == destData.Type).Any())
             .Select(x => x.Objects.Where(z => z.ContextObject == destData.Type))
             .SingleOrDefault();
    }

    private IEnumerable<ContextObjects> GetContextByGroup(ContextObjectData srcData, ContextObjectData destData)
    {
        // Same shape as the object lookup, but a target matches through
        // destData.Groups.IsGroupCorrect on each group entry.
        return _relationsData.ContextRulesNew
            .Where(x => x.Tool == srcData.Type && x.Groups.Where(z => destData.Groups.IsGroupCorrect(z.ContextGroup)).Any())
            .Select(x => x.Groups.Where(z => destData.Groups.IsGroupCorrect(z.ContextGroup)))
            .SingleOrDefault();
    }

    /// <summary>
    /// Strategies marked ExecuteInstant start immediately. Each other strategy waits for the
    /// previous non-instant one to call onExecuted. Example: for [A instant, B, C instant, D], A
    /// and B start at once, C starts immediately while B is still running, and D waits for B's
    /// callback.
    /// </summary>
    private IEnumerator ExecuteContext(List<StrategyData> strategies, ContextObjectData srcData,
        ContextObjectData destData)
    {
        bool strategyExecuted = true;
        IsUseContextControll = true;

        foreach (var item in strategies)
        {
            if (item.Strategy.ExecuteInstant)
            {
                InvokeExecuteContext(srcData, destData, item);
                continue;
            }

            while (!strategyExecuted)
            {
                yield return null;
            }

            strategyExecuted = false;
            InvokeExecuteContext(srcData, destData, item, () => strategyExecuted = true);
        }

        yield return null;
    }

    private void InvokeExecuteContext(ContextObjectData srcData, ContextObjectData destData, StrategyData strategyData, Action onExecuted = null)
    {
        // CurrentContext ends up as the component of the last strategy started.
        CurrentContext = strategyData.Context.ExecuteContext(srcData, destData, strategyData.Strategy, onExecuted);
    }

    /// <summary>
    /// Checks completion every frame. Components without DestroyAfterAll are destroyed and removed
    /// from the list, while the others stay for ClearNotDestroyedContexts. ToList takes a copy so
    /// that the list is not enumerated while RemoveAll changes it.
    /// </summary>
    public IEnumerator ClearCurrentContext(List<StrategyData> strategies, Action callback = null)
    {
        while (!strategies.All(value => value.Strategy.IsComplete))
        {
            yield return null;
        }

        CurrentContext = null;
        strategies
            .Where(value => !value.Strategy.DestroyAfterAll)
            .ToList()
            .ForEach(value => Destroy(value.Context));
        strategies.RemoveAll(value => !value.Strategy.DestroyAfterAll);
        IsUseContextControll = false;
        callback?.Invoke();
    }

    /// <summary>
    /// Called once after the exit phase, so components marked DestroyAfterAll can live across all
    /// three phases.
    /// </summary>
    public void ClearNotDestroyedContexts(List<StrategyData> strategies)
    {
        strategies
            .Where(value => value.Strategy.DestroyAfterAll)
            .ToList()
            .ForEach(value => Destroy(value.Context));
        strategies.Clear();
    }

    #region KitchenInput_Control

    private void EnableKitchenInput()
    {
        Game.KitchenServices.KitchenInput.EnableClick();
        Game.KitchenServices.KitchenInput.SetCursor(true, false);
        Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
    }

    /// <summary>
    /// The cursor call is identical in both methods, so only clicking and movement differ between
    /// the disabled and enabled states.
    /// </summary>
    private void DisableKitchenInput()
    {
        Game.KitchenServices.KitchenInput.DisableClick();
        Game.KitchenServices.KitchenInput.SetCursor(true, false);
        Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
    }

    #endregion
    /// <summary>
    /// Missing arguments are filled in from the held movable and the hovered object, and the call
    /// returns false if either is still missing. Type-specific rules for spoons, cakes and
    /// containers can decide before the relation lookup. Otherwise the result is whether GetContext
    /// finds a relation.
    /// </summary>
    public bool IsAvailableContext(ContextObjectData srcData = null, ContextObjectData destData = null,
        ContextObjects context = null)
    {
        if (srcData == null && Player.Me.ActiveMovable != null)
        {
            srcData = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
        }
        if (destData == null && Game.KitchenServices.KitchenInput.CurrentHovered != null)
        {
            destData = Game.KitchenServices.KitchenInput.CurrentHovered.gameObject.GetComponent<ContextObjectData>();
        }
        if (srcData == null || destData == null)
        {
            return false;
        }

        if (Player.Me.ActiveMovable is SushiMixingSpoon spoon)
        {
            if (Game.KitchenServices.KitchenInput.CurrentHovered is SushiOke oke)
            {
                return SushiRiceMixStrategy.CanExecute(spoon, oke);
            }
        }

        if (destData != null)
        {
            IMovable destDataMovable = destData.GetComponent<IMovable>();
            Cake cake = destData.GetComponent<Cake>();

            // A stacked cake whose bottom cake sits on a spawn point is refused when the hovered
            // cake's own spawn point blocks context.
            if (cake != null && cake.StackingComponent.StackBottomCake != null &&
                cake.StackingComponent.StackBottomCake.OwnerSpawnPoint != null &&
                destDataMovable.OwnerSpawnPoint != null && destDataMovable.OwnerSpawnPoint.BlockContext == true)
            {
                return false;
            }
            if (destDataMovable != null && destDataMovable.OwnerSpawnPoint != null &&
                destDataMovable.OwnerSpawnPoint.BlockContext == true)
            {
                return false;
            }
            // A SliceContainer decides without a relation lookup. A knife passes if the container
            // is upright or upside down, and its spawn point becomes the start position. A
            // ProductPart source always passes.
            if (destDataMovable is SliceContainer)
            {
                if (srcData.GetComponent<KnifeBetter>())
                {
                    float tiltAngle = Vector3.Angle(Vector3.up, destData.transform.up);
                    if (tiltAngle > ContainersValidAngle && tiltAngle < 180 - ContainersValidAngle)
                    {
                        return false;
                    }

                    destData.StartObjectPosition = destData.GetComponent<SliceContainer>().MainSpawnPoint.transform;
                    return true;
                }
                else
                {
                    IMovable srcMovable = srcData.GetComponent<IMovable>();
                    if (srcMovable != null)
                    {
                        if (srcMovable is ProductPart)
                        {
                            return true;
                        }
                    }
                }
            }

            // Other containers must be within ContainersValidAngle of upright, so a container
            // tipped past 45 degrees cannot receive anything.
            if (destDataMovable != null && destDataMovable is Container && !(destDataMovable is SliceContainer))
            {
                float tiltAngle = Vector3.Angle(Vector3.up, destData.transform.up);
                if (tiltAngle > ContainersValidAngle)
                {
                    return false;
                }
            }
        }
        if (context == null)
        {
            context = GetContext(srcData, destData);
        }

        if ((context != null) || (context == null && srcData == null))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first update-phase component of type T, or null. Unity's implicit bool
    /// conversion treats a null cast or a destroyed component as false.
    /// </summary>
    public BaseContextStrategy GetContext<T>() where T: BaseContextStrategy
    {
        var stategy = StrategiesToExecute
            .Where(value => value.Context as T);
        
        if(stategy != null && stategy.Any())
        {
            return stategy.First().Context;
        }
        return null;
    }

    #region Context_Modules_Utils

    /// <summary>
    /// Returns false when standard actions are locked, and decoration items may not target a spawn
    /// point. When both sides carry ContextObjectData, the first matching source and target type
    /// pair returns the result. Otherwise the pizza, Bemar, cutter and booster checks run, and each
    /// of them can veto.
    /// </summary>
    public bool CanExecuteAvailableContext()
    {
        if (ActionsManager.Me.StandardActionsAreLocked)
        { 
            return false;
        }
        IMovable srcObject = Player.Me.ActiveMovable;
        Clickable destObject = Game.KitchenServices.KitchenInput.CurrentHovered;
        ContextObjectData srcObjectData = null;
        ContextObjectData destObjectData = null;
        if (srcObject != null)
        {
            srcObjectData = srcObject.gameObject.GetComponent<ContextObjectData>();
        }
        if (destObject != null)
        {
            destObjectData = destObject.GetComponent<ContextObjectData>();
        }

        if (srcObjectData != null)
        {
            //BLOCKS DECORATION ITEM DO SPAWN POINT CONTEXT
            if (srcObjectData.Type == ContextObjectsTypes.DecorationItem && destObject as SpawnPoint != null)
            {
                return false;
            }
        }

        if (srcObjectData != null && destObjectData != null)
        {
            if (srcObject is Pipette pipette)
            {
                if (destObject is Container container)
                {
                    // A pipette may dump its fluid into a container that allows dumping, or draw
                    // from a container that has fluid if the pipette would not overflow.
                    return (pipette.dumpOnContainers && pipette.IsAnyFluid) || (container.IsAnyFluid && !pipette.WouldBeFull);
                }
                if (destObject is ProductPart productPart)
                {
                    return pipette.GetFluid() != null;
                }
                if (destObject is Skewer skewer)
                {
                    return pipette.GetFluid() != null && skewer.CanPipetteBeUsed();
                }
                if (destObject is InfiniteFluidProduct infiniteProduct)
                {
                    return !pipette.WouldBeFull;
                }
            }

            if (srcObject is KnifeBetter && destObject is CannedProduct)
            {
                return false;
            }
            if (destObject is ProductPart && srcObject is Skewer)
            {
                return (SkewerExecuteConditions(srcObjectData, destObjectData));
            }

            if (destObject is Skewer && srcObject is ProductPart)
            {
                return (SkewerExecuteConditions(destObjectData, srcObjectData));
            }

            if (srcObject is MeasuringCup measuringCup)
            {
                if (destObject is LooseProductsDispenser dispenser)
                {
                    var dispenserData = Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(dispenser.LooseProductID);

                    // A ratio of 1 or more means the cup is full. The dispenser must hold a true
                    // loose product, and the cup must be empty or already carry the same product.
                    if (measuringCup.ToolGramsCapacityRatio >= 1)
                    {
                        return false;
                    }

                    return dispenserData != null && dispenserData.TrueLooseProduct && (measuringCup.TransferSomething && measuringCup.LooseProductID == dispenser.LooseProductID || !measuringCup.TransferSomething);
                }

                if (destObject is Container container)
                {
                    // A cup that carries something may always pour into a container. An empty cup
                    // needs room and a container that holds loose product or fluid.
                    if (measuringCup.TransferSomething) return true;

                    if (measuringCup.ToolGramsCapacityRatio >= 1)
                    {
                        return false;
                    }

                    return container.parts.Any(p => p.stats.type == ProductType.LooseProduct) || container.IsAnyFluid;
                }

                // A measuring cup never reaches the later checks, so any other target is refused.
                return false;
            }

            var container1 = srcObject as Container;
            var bakingDispenserSrcObject = srcObject as BakingDoughDispenser;
            var bakingDispenserDestObject = destObject as BakingDoughDispenser;
            var toppingTool = srcObject as ToppingDecorationTool;
            var looseDispenser = destObject as LooseProductsDispenser;
            var cake3 = destObject as Cake;

            if (srcObject is SushiMixingSpoon srcSpoon)
            {
                if (destObject is SushiOke okeBowl)
                {
                    return SushiRiceMixStrategy.CanExecute(srcSpoon, okeBowl);
                }
            }

            // Once the target is a ProductPart, this block always returns the result. The sushi
            // knife checks CanCut. In sushi game state, any other knife may only target Maki.
            // Everything else goes through ProductPartExecuteConditions.
            if (destObject is ProductPart prod)
            {
                if (srcObject is KnifeBetter && srcObjectData.Type == ContextObjectsTypes.SushiKnife)
                {
                    if (prod is SushiKnifeCuttableProductPart sushiProd)
                    {
                        return sushiProd.CanCut();
                    }
                }

                if (srcObject is KnifeBetter && GameManager.Me.GameState.HasFlag(GameState.Sushi))
                {
                    return destObjectData.Type == ContextObjectsTypes.Maki;
                }

                return ProductPartExecuteConditions(destObject, srcObjectData);
            }

            if (!PizzaPeel.CheckStrategyContextObjects(srcObjectData, destObjectData))
            {
                return false;
            }

            // Spoon and bowl
            var destContainer = destObject as Container;
            var spoon = srcObject as SushiMixingSpoon;

            if(destContainer != null && spoon != null)
            {
                return SushiSpoonMixStrategy.CanExecute(spoon, destContainer);
            }

            // Fluids and bowl
            if (srcObjectData != null && destObjectData != null && srcObjectData.Type == ContextObjectsTypes.SushiFluids && destObjectData.Type == ContextObjectsTypes.SushiAdditionsBowl)
            {
                var fluidBottle = srcObject as InfiniteFluidProduct;
                return fluidBottle != null && destContainer != null && SushiPourLiquidStrategy.CanExecute(fluidBottle, destContainer);
            }

            // Any source on a Container target returns here, so the container-source checks
            // further down only run for targets that are not containers.
            if (destObject is Container && srcObject != null)
            {
                return CanExecuteContextOnContainer(destObject);
            }

            //Cake decoration items
            if (destObjectData.Type == ContextObjectsTypes.Cake)
            {
                // Both decoration items and product parts placed on a cake use the decoration
                // rule, which needs the source to have an IDecorationItem component.
                if (srcObjectData.Type == ContextObjectsTypes.DecorationItem ||
                    srcObjectData.Type == ContextObjectsTypes.ProductPart)
                {
                    return CanExecuteDecorationItemContextOnCake(srcObjectData.gameObject.GetComponent<IDecorationItem>(), cake3);
                }
            }

            //Bake deepfryer basket
            if (bakingDispenserSrcObject != null)
            {
                if (destObject is BakingDeepFryerBasket basket)
                {
                    return bakingDispenserSrcObject.CanProduceCake() && basket.GetEmptyFillAvailableDoughSlot() != null && basket.IsValidForDoughInsertion;
                }
            }

            //Pouring dough
            if (container1 != null && bakingDispenserDestObject != null)
            {
                // A bowl can pour into a dough dispenser only if the dispenser is not full and the
                // bowl's fluid is the configured batter.
                return !bakingDispenserDestObject.IsFull
                       && container1.GetFluid() != null
                       && container1.GetContainerFluidId() == Game.Configurations.Baking.Common.BatterID;
            }

            //Filling decoration tool
            if (srcObject is FillingDecorationTool fillingDecorationTool)
            {
                if (cake3 != null)
                {
                    return CanExecuteFillingDecorationToolContextOnCake(fillingDecorationTool, cake3);
                }

                if (destObject is Product productTool)
                {
                    var fillingContainerComponent = productTool.gameObject.GetComponent<FillingContainerComponent>();
                    return fillingContainerComponent != null && CanExecuteFillingDecorationToolContextOnFillingContainer(fillingDecorationTool, fillingContainerComponent);
                }
            }

            //Pastry syringe tool
            if (srcObject is ISyringeTool && cake3 != null)
            {
                return CanExecutePastrySyringeToolContext(cake3);
            }

            //Cake covering tool
            if (srcObject is CakeCoveringDecorationTool && cake3 != null)
            {
                return CanExecuteCakeCoveringToolContext(cake3);
            }

            //Cake topping
            if (toppingTool != null && !toppingTool.IsEmpty && cake3 != null)
            {
                return CanExecuteCakeToppingToolContext(cake3);
            }

            //Loose dispenser & topping tool
            if (toppingTool != null && looseDispenser != null)
            {
                return CanExecuteToppingToolDispenserContext(toppingTool, looseDispenser);
            }

            //Loose dispenser & container
            if (container1 != null && looseDispenser != null)
            {
                return CanExecuteContainerLooseDispenserContext(looseDispenser);
            }

            //Rolling pin
            if (srcObject is RollingPin && destObject is PizzaDough)
            {
                return (destObject as PizzaDough).PizzaDoughStats.IsPizzaDough;
            }

            //Sushi: Rice colander
            if (srcObjectData.Type == ContextObjectsTypes.SushiRiceColander && destObjectData.Type == ContextObjectsTypes.Sink)
            {
                return SushiRiceRinseStrategy.CanExecute(srcObjectData, destObjectData);
            }

            //Sushi: Rice cooker
            if (destObject is RiceCooker riceCooker && container1 != null && !riceCooker.IsRunning)
            {
                return container1.parts.Any(riceCooker.CanAddProduct) || riceCooker.HasCookedRice;
            }

            //Sushi: Wasabi grater
            var wasabiGrater = destObject as WasabiGrater ?? srcObject as WasabiGrater;
            var wasabiContainer = container1 ?? srcObject as Container;
            if (wasabiGrater != null && wasabiContainer != null)
            {
                return CollectWasabiStrategy.CanCollectWasabi(wasabiGrater, wasabiContainer);
            }
        }

        //Return pizza context checks
        if (!PizzaSauceMachineStrategyContextCheck.CheckStrategyContextObjects(srcObjectData, destObjectData))
        {
            return false;
        }

        if (!BemarFillProductStrategyContextCheck.CheckStrategyContextObjects(srcObjectData, destObjectData))
        {
            return false;
        }

        if (!CutterMachineStrategyContextCheck.CheckStrategyContextObjects(srcObjectData, destObjectData))
        {
            return false;
        }

        //Booster
        if (!BoosterContextCheck.CheckBoosterContextObjects(srcObjectData, destObjectData))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A container whose spawn point locks transfers refuses everything. A hovered object without a
    /// Container always passes.
    /// </summary>
    public bool CanExecuteContextOnContainer(Clickable currentHovered)
    {
        
        Container container = (currentHovered).GetComponent<Container>();
      
        if (container != null && container.OwnerSpawnPoint != null && container.OwnerSpawnPoint.LockTransferContext == true)
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// The cake must accept decorations and be level within 5 degrees. Items that carry a
    /// JointCorrections component are rejected.
    /// </summary>
    private bool CanExecuteDecorationItemContextOnCake(IDecorationItem decorationItem, Cake cake)
    {
        if (cake != null
            && decorationItem != null
            && !cake.AddingDecorationIsBlocked
            && IsObjectLeveled(cake.gameObject)
            && decorationItem.gameObject.GetComponent<JointCorrections>() == null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The tool needs at least the cake's FillingValue in capacity, the cake must not already be
    /// filling, and no decoration phase may have started.
    /// </summary>
    private bool CanExecuteFillingDecorationToolContextOnCake(FillingDecorationTool fillingDecorationTool, Cake cake)
    {
        return !cake.IsFilling
               && fillingDecorationTool.CurrentCapacity >= cake.FillingValue
               && cake.DecorationPhase == DecorationPhase.None;
    }

    /// <summary>
    /// Needs filling left in the container and free room in the tool.
    /// </summary>
    private bool CanExecuteFillingDecorationToolContextOnFillingContainer(FillingDecorationTool fillingDecorationTool, FillingContainerComponent fillingContainerComponent)
    {
        return fillingContainerComponent.CurrentCapacity > 0f
               && fillingDecorationTool.LeftCapacity > 0f;
    }

    private bool CanExecutePastrySyringeToolContext(Cake cake)
    {
        // The syringe is allowed until the cake's highest reached decoration flag passes
        // WhippedCream.
        return cake.DecorationPhase.GetMaxFlag() <= (int)DecorationPhase.WhippedCream;
    }

    private bool CanExecuteCakeCoveringToolContext(Cake cake)
    {
        return cake.DecorationPhase.GetMaxFlag() <= (int)DecorationPhase.Frosting;
    }

    /// <summary>
    /// The phase is read from the top cake of the stack, not necessarily the hovered one. The
    /// hovered cake must also have interaction enabled.
    /// </summary>
    private bool CanExecuteCakeToppingToolContext(Cake cake)
    {
        return cake.StackingComponent.StackTopCake.DecorationPhase.GetMaxFlag() <= (int)DecorationPhase.Topping
               && cake.InteractionEnabled;
    }

    private bool CanExecuteToppingToolDispenserContext(ToppingDecorationTool toppingDecorationTool, LooseProductsDispenser looseProductsDispenser)
    {
        // The tool must accept this dispenser's product, and the player must be able to buy a
        // positive amount.
        return toppingDecorationTool.CanAddProduct(looseProductsDispenser.LooseProductID) && looseProductsDispenser.GetMaximumQuantityPlayerCanBuy() > 0f;
    }

    private bool CanExecuteContainerLooseDispenserContext(LooseProductsDispenser looseProductsDispenser)
    {
        return looseProductsDispenser.GetMaximumQuantityPlayerCanBuy() > 0f;
    }

    /// <summary>
    /// eulerAngles returns values from 0 to 360, so values above 180 are folded to 360 minus the
    /// value to give the deviation from level. Example: x of 357 becomes 3 and counts as level,
    /// while 10 does not. An upside-down object at 180 is never level.
    /// </summary>
    private bool IsObjectLeveled(GameObject gameObject, float thresholdAngle = 5f)
    {
        // 180 - dziki hack...
        var rotationX = Mathf.Abs(gameObject.transform.rotation.eulerAngles.x);
        if (rotationX > 180f) { rotationX = 360 - rotationX; }
        var rotationZ = Mathf.Abs(gameObject.transform.rotation.eulerAngles.z);
        if (rotationZ > 180f) { rotationZ = 360 - rotationZ; }

        if (Mathf.Abs(rotationX) < thresholdAngle && Mathf.Abs(rotationZ) < thresholdAngle)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A product outside a container always passes. On a locked spawn point, only a held Container
    /// may interact. Knives work only in Slicing utensils, and spatulas only in frying, baking,
    /// grill, plate or slicing utensils.
    /// </summary>
    private bool ProductPartExecuteConditions(Clickable currentHovered, ContextObjectData srcObjectData)
    {
        Container productsParent = (currentHovered as ProductPart).Owner as Container;
        IMovable movable = Player.Me.ActiveMovable;
        if (productsParent == null)
        {
            return true;
        }

        if (productsParent.OwnerSpawnPoint != null && productsParent.OwnerSpawnPoint.LockTransferContext == true && movable != null && !(movable is Container))
        {
            return false;
        }

        if (srcObjectData.Type == ContextObjectsTypes.Knife && productsParent.category != UtensilCategory.Slicing)
        {
            return false;
        }

        if (srcObjectData.Type == ContextObjectsTypes.Spatula && productsParent.category != UtensilCategory.Frying
                && productsParent.category != UtensilCategory.Baking && productsParent.category != UtensilCategory.Grill
                && productsParent.category != UtensilCategory.Plate && productsParent.category != UtensilCategory.Slicing)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// GrillSkewer delegates to its own attach check with the product's group type. Other skewers
    /// need a Sliceable part. A product listed in BlockedWholeProducts must be cut at least once,
    /// while unlisted products need no cut. Without a skewer or product part, the result is false.
    /// </summary>
    public bool SkewerExecuteConditions(ContextObjectData skewerData, ContextObjectData productPartData)
    {
        Skewer skewer = skewerData.GetComponent<Skewer>();
        ProductPart productPart = productPartData.GetComponent<ProductPart>();

        if (skewer != null && productPart != null)
        {
            if (skewer is GrillSkewer grillSkewer)
            {
                return grillSkewer.CanBeAttach(productPart, ProductsManager.Me.GetProductGroup(productPart.ID).type);
            }

            if (productPart.Sliceable.IsNotNull())
            {
                if ((skewer.BlockedWholeProducts.Contains(productPart.ID ) && productPart.Sliceable.CutCount > 0) || !(skewer.BlockedWholeProducts.Contains(productPart.ID)))
                {
                    return skewer.CanBeAttach(null, ProductsManager.Me.GetProductGroup(productPart.ID).type);
                }
            }
        }

        return false;
    }
    #endregion
}
