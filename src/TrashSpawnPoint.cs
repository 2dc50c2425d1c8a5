/*
 * A trash bin spawn point that accepts only movables with CanDump. A left click passes several
 * guards, plays the action animation and forwards the click to any item already spawned here.
 * Failing that, it tries a context strategy in both directions. If none applies, some held items
 * are emptied rather than thrown away, and everything else is moved into the bin between the
 * OpenBin and CloseBin hooks. Registration keeps a copy without payment, plays the bin's sound,
 * raises the trash hint, removes the item and fires OnRegisterMovable.
 */
using System;
using UnityEngine;
using Baking;
using LanleTix;

public class TrashSpawnPoint : SpawnPoint
{
    public float breakDistance = 2f;
    private ContextObjectData contextObjectData;
    private MovableAnimationController animationController;

    /// <summary>
    /// Created lazily: an existing component is reused, and if none exists one is added and marked
    /// as Trash. The result is cached in the field.
    /// </summary>
    public ContextObjectData ContextObjectData
    {
        get
        {
            if (contextObjectData.IsNull())
            {
                contextObjectData = GetComponent<ContextObjectData>();
                if (contextObjectData.IsNull())
                {
                    contextObjectData = gameObject.AddComponent<ContextObjectData>();
                    contextObjectData.Type = ContextObjectsTypes.Trash;
                }
            }

            return contextObjectData;
        }
    }

    /// <summary>
    /// Hover effects apply only while the player holds something dumpable; otherwise the base hover
    /// is never called.
    /// </summary>
    public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
    {
        if (Player.Me.ActiveMovable.IsNotNull() && Player.Me.ActiveMovable.CanDump)
        {
            base.OnHover(over, beforeClick, lookForRange);
        }
    }

    public override void Start()
    {
        base.Start();
        animationController = GetComponent<MovableAnimationController>();
    }

    protected override void TryDisplayHint()
    {
        if (Player.Me.ActiveMovable.IsNotNull() && IsHovered && Player.Me.ActiveMovable.CanDump)
        {
            Game.Input.LeftClick.ShowUIHint("tut_trashit");
        }
    }

    /// <summary>
    /// The default runs the callback at once; overrides can run it later, and the trash move waits
    /// inside that callback.
    /// </summary>
    protected virtual void OpenBin(Action onOpened)
    {
        onOpened?.Invoke();
    }

    /// <summary>
    /// Empty by default; PerformMovableTrash passes it as both callbacks of Move.
    /// </summary>
    protected virtual void CloseBin()
    {
    }

    public override void OnLeftClick()
    {
        if (Player.Me.ActiveMovable.IsNull())
        {
            return;
        }

        if (!Player.Me.ActiveMovable.CanDump)
        {
            return;
        }

        if (Singleton<ContextStrategyController>.Me.IsCurrentContextMode)
        {
            return;
        }
        
        //Check for active strategy
        if (Singleton<RepairMode>.Me.IsActive || Mop.IsActive || Player.Me.ActiveMovable.IsNull())
        {
            return;
        }

        // The animation plays before the branches below, so it also runs when the click only
        // forwards or empties contents.
        animationController?.CrossFade(MovableAnimationType.ACTION, 0);

        // With an item already spawned here, the click goes to that item instead. On bins whose
        // destinations include Containers_Bake, the click does nothing.
        if (spawn != null)
        {
            if (movableDestinations.Contains(MovableDestination.Containers_Bake))
            {
                return;
            }

            spawn.OnLeftClick();
            return;
        }

        if (OwnerDisabled || Player.Me.ActiveMovable.IsNull())
        {
            return;
        }

        ContextObjectData otherContext = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
        // The context strategy is tried with the bin as first argument, then with the held item
        // first. The type-specific cases run only when neither order is available.
        if (Singleton<ContextStrategyController>.Me.IsAvailableContext(ContextObjectData, otherContext, null))
        {
            Singleton<ContextStrategyController>.Me.Execute(ContextObjectData, otherContext);
        }
        else if (Singleton<ContextStrategyController>.Me.IsAvailableContext(otherContext, ContextObjectData, null))
        {
            Singleton<ContextStrategyController>.Me.Execute(otherContext, ContextObjectData);
        }
        else if (Player.Me.ActiveMovable is ToppingDecorationTool topping)
        {
            // A LooseProductID of -1 leads to trashing the tool itself; any other value only
            // clears its content.
            if (topping.LooseProductID != -1)
            {
                topping.ClearContent(1f);
            }
            else
            {
                PerformMovableTrash(Player.Me.ActiveMovable);
            }
        }
        else if (Player.Me.ActiveMovable is Baking.MeasuringCup cup)
        {
            // A cup that holds something is emptied of content and fluid and stays in hand; an
            // empty cup is trashed.
            if (cup.TransferSomething)
            {
                cup.ClearContent(0f);
                cup.ClearContaierFromFluid();
            }
            else
            {
                PerformMovableTrash(Player.Me.ActiveMovable);
            }
        }
        else if (Player.Me.ActiveMovable is Baking.CakeCoveringDecorationTool cakeCoveringDecorator)
        {
            if (cakeCoveringDecorator.CurrentCoveringDefinitionInstance != null)
            {
                cakeCoveringDecorator.ClearCurrentCakeCoveringDefinition();
            }
            else
            {
                PerformMovableTrash(Player.Me.ActiveMovable);
            }
        }
        else if (Player.Me.ActiveMovable is BakingDoughDispenser doughDispenser)
        {
            // An empty dispenser is trashed; one that holds something only has its content
            // emptied.
            if (doughDispenser.IsEmpty)
            {
                PerformMovableTrash(doughDispenser);
            }
            else
            {
                doughDispenser.EmptyContent();
            }
        }
        else if(Player.Me.ActiveMovable is Skewer skewer)
        {
            // Each click detaches the last attached product ([^1]). With three attached, three
            // clicks empty the skewer and the fourth trashes it.
            if (skewer.AttachedProducts.Count == 0)
            {
                PerformMovableTrash(Player.Me.ActiveMovable);
            }
            else
            {
                skewer.DetachProductPart(skewer.AttachedProducts[^1], this);
            }
        }
        else
        {
            PerformMovableTrash(Player.Me.ActiveMovable);
        }
    }

    private void PerformMovableTrash(IMovable movable)
    {
        if (movable.IsNull())
        {
            return;
        }

        // Move reads Player.Me.ActiveMovable at the moment the callback runs; the movable
        // parameter is used only for the null check.
        OpenBin(() => Singleton<ActionsManager>.Me.Move(Player.Me.ActiveMovable, this, CloseBin, CloseBin));
    }

    public virtual void ClearContainer(Container container)
    {
        // Standard actions stay locked while the contents are cleared. If nothing was cleared, the
        // container itself is moved into the bin.
        Singleton<ActionsManager>.Me.StandardActionsAreLocked = true;
        bool cleared = ContainerHelpers.ClearAllContains(container, this);
        Singleton<ActionsManager>.Me.StandardActionsAreLocked = false;
        if (!cleared)
        {
            Singleton<ActionsManager>.Me.Move(container, this, null, null);
        }
    }

    protected override bool CheckMove(IMovable movable)
    {
        return movable.CanDump;
    }

    public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
    {
        // The caller's copy and pay values are ignored: the base always gets copy true and pay
        // false.
        base.RegisterMovable(toRegister, copy: true, pay: false, playSound, fromSave);
        if (playSound && !string.IsNullOrEmpty(onRegisterMovableSound))
        {
            // Plays a fire-and-forget sound at the bin with the configured delay, only when a
            // sound is set and the caller allows sound.
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(onRegisterMovableSound, transform, delaySoundTime: onRegisterMovableSoundDelay);
        }

        // The trash hint is raised on every registration, including those with sound turned off.
        Singleton<Hintorial>.Me.Raise(HintorialType.Trash, new HintorialArgs("hintorial_trash", "hintorial_trash_desc", null));

        // The movable is removed after the base registration, and only then are subscribers to
        // OnRegisterMovable notified.
        Singleton<ActionsManager>.Me.Remove(toRegister);
        this.OnRegisterMovable?.Invoke();
    }

    /// <summary>
    /// Raised at the end of RegisterMovable, after the item has been removed.
    /// </summary>
    public event Action OnRegisterMovable;
}
