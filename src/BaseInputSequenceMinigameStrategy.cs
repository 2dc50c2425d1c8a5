/*
 * Runs an input-sequence minigame as a context strategy. ExecuteContext asks the subclass whether
 * to start. If so, it builds the minigame from the subclass's config and shows it in the GUI.
 * Update then advances it each frame and closes the current context on too many failures or on
 * completion. Subclasses supply the start check, the config and setup after preparation, and may
 * react to success and failure. OnComplete clears the minigame and ends its GUI before the
 * subclass completion hook runs.
 */
using Sushi.Minigames;
using UnityEngine;
using CS.GUI;
using LanleTix;

public abstract class BaseInputSequenceMinigameStrategy : BaseContextStrategy
{
    protected InputSequenceMinigame minigame;
    private InputSequenceMinigameConfig minigameConfig;

    protected abstract bool OnBeginExecuteContext();

    protected abstract InputSequenceMinigameConfig GetMinigameConfig();

    protected abstract void OnMinigamePrepared();

    /// <summary>
    /// Sealed so the check, prepare and initialize order holds for every subclass. When the start
    /// check fails, no minigame is built, so Update closes the context as soon as it can execute.
    /// </summary>
    public sealed override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        if (OnBeginExecuteContext())
        {
            PrepareMinigame();
            Initialize(false);
        }
        else
        {
            Initialize(true);
        }

        return this;
    }

    private void PrepareMinigame()
    {
        minigameConfig = GetMinigameConfig();
        minigame = new InputSequenceMinigame(
            minigameConfig.Sequence,
            minigameConfig.InputActivationTimeMargin,
            minigameConfig.DirectionInputAngleAccuracy);

        GUIKitchen.Me.sushi.InputSequenceMinigame.OnMinigameStart(minigame);

        OnMinigamePrepared();
    }

    protected sealed override void Update()
    {
        base.Update();

        if (!CanExecuteContext())
        {
            return;
        }

        if (minigame == null)
        {
            Singleton<ContextStrategyController>.Me.CloseCurrentContext();
            return;
        }

        minigame.Update(Time.deltaTime);

        // Failure is checked before completion in the same frame. With AllowedFailCount 2, a third
        // failed element ends the game as a fail even if it was the last element.
        if (minigame.FailedElementCount > minigameConfig.AllowedFailCount)
        {
            OnMinigameFail();
            Singleton<ContextStrategyController>.Me.CloseCurrentContext();
        }
        else if (minigame.IsComplete())
        {
            OnMinigameSuccess();
            Singleton<ContextStrategyController>.Me.CloseCurrentContext();
        }
    }

    protected virtual void OnMinigameSuccess() { }

    protected virtual void OnMinigameFail() { }

    protected sealed override void OnComplete()
    {
        base.OnComplete();

        // The null check keeps OnMinigameEnd from being called when no minigame was prepared.
        if (minigame != null)
        {
            minigame = null;

            GUIKitchen.Me.sushi.InputSequenceMinigame.OnMinigameEnd();
        }

        OnStrategyComplete();
    }

    protected virtual void OnStrategyComplete() {}
}
