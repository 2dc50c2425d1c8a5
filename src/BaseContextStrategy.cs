/*
 * StrategyData pairs a context behaviour with the strategy it serves and an update flag, and
 * BaseContextStrategy is the MonoBehaviour base for behaviours driven by a ContextStrategies
 * asset. ExecuteContext stores the source and destination objects, the strategy and a callback,
 * caches the strategy's input names and subscribes OnComplete to the strategy's completion event.
 * A subclass later calls Initialize, which marks the behaviour ready, runs the callback and can
 * complete the strategy. CanExecuteContext gates work on the blocked flag, the controller, open
 * GUI windows and whether this instance owns the controller's current strategy.
 */
using System;
using CS.GUI;
using UnityEngine;

public class StrategyData
{
    public BaseContextStrategy Context;
    public ContextStrategies Strategy;
    public bool IsUpdate;

    public StrategyData(BaseContextStrategy context, ContextStrategies strategy, bool isUpdate)
    {
        Context = context;
        Strategy = strategy;
        IsUpdate = isUpdate;
    }
}

public abstract class BaseContextStrategy : MonoBehaviour
{
    /// <summary>
    /// Checked first by CanExecuteContext; while true the context never executes, whatever the
    /// other state.
    /// </summary>
    public bool IsBlocked { get; set; }
    public bool IsInitialized { get; set; }

    public ContextObjectData SrcData { get; private set; }
    public ContextObjectData DestData { get; private set; }
    public ContextStrategies Strategy { get; private set; }
    public Action Callback { get; private set; }

    public string EnterInput { get; private set; }
    public string ExitInput { get; private set; }

    public bool IsDestData { get { return DestData != null; } }
    public bool IsSrcData { get { return SrcData != null; } }
    /// <summary>
    /// True when ExecuteContext received a strategy; SrcData and DestData can each be null
    /// independently of it.
    /// </summary>
    public bool IsCS { get { return Strategy != null; } }

    /// <summary>
    /// Returns this so callers can chain. It does not set IsInitialized; that waits for Initialize.
    /// </summary>
    public virtual BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        SrcData = srcData;
        DestData = destData;
        Strategy = strategy;
        Callback = callback;

        if (strategy != null)
        {
            // Input and ExitInput are kept as strings; with a null strategy the earlier EnterInput
            // and ExitInput values stay as they were.
            EnterInput = strategy.Input.ToString();
            ExitInput = strategy.ExitInput.ToString();

            strategy.OnComplete += OnComplete;
        }
        return this;
    }

    /// <summary>
    /// IsInitialized is set before the callback runs, so the callback already sees the context as
    /// ready, and the strategy is completed last. Pass false to leave the strategy running after
    /// initialisation.
    /// </summary>
    protected void Initialize(bool setComplete = true)
    {
        IsInitialized = true;
        if (Callback != null)
        {
            Callback();
        }
        if (setComplete && Strategy != null)
        {
            Strategy.Complete();
        }
    }

    /// <summary>
    /// Overrides should call the base so this handler is removed from the strategy's event and is
    /// not run again on a later completion.
    /// </summary>
    protected virtual void OnComplete()
    {
        if (Strategy != null)
        {
            Strategy.OnComplete -= OnComplete;
        }
    }

    protected virtual void Update()
    {
    }

    protected virtual void FixedUpdate()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    public virtual bool CanTryExecuteContext()
    {
        return true;
    }

    /// <summary>
    /// A strategy whose Input is the Empyt input type passes once the blocked, controller,
    /// initialisation and window checks succeed; any other input also needs the controller's
    /// current StrategyData to reference this very instance.
    /// </summary>
    protected bool CanExecuteContext()
    {
        if (IsBlocked)
        {
            return false;
        }

        if (!ContextStrategyController.Me.IsUseContextControll || !IsInitialized)
        {
            return false;
        }

        if (GUIGenericWindow.AnyWindowActive)
        {
            return false;
        }

        if ((InputType)Strategy.Input == InputType.Empyt)
        {
            return true;
        }

        StrategyData strategy = ContextStrategyController.Me.CurrentStrategy;

        if (strategy == null || strategy.Context != this)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Scans every name without stopping early, so when a name repeats the last index wins; a
    /// missing name or null strategy gives 0. Example: names {speed, range, speed} with values {1,
    /// 2, 3} return 3 for speed.
    /// </summary>
    protected float GetFloatPropertyValue(ContextStrategies strategy, string propertyName)
    {
        var index = -1;
        if (strategy != null)
        {
            for (var i = 0; i < strategy.PropertiesNames.Length; i++)
            {
                if (strategy.PropertiesNames[i] == propertyName)
                {
                    index = i;
                }
            }
        }

        if (index >= 0)
        {
            return strategy.PropertiesValues[index];
        }
        return 0;
    }

    /// <summary>
    /// Same lookup as the float version, reading the parallel PropertiesStringValues array and
    /// falling back to an empty string.
    /// </summary>
    protected string GetStringPropertyValue(ContextStrategies strategy, string propertyName)
    {
        int index = -1;
        if (strategy != null)
        {
            for (int i = 0; i < strategy.PropertiesNames.Length; i++)
            {
                if (strategy.PropertiesNames[i] == propertyName)
                {
                    index = i;
                }
            }
        }

        if (index >= 0)
        {
            return strategy.PropertiesStringValues[index];
        }
        return string.Empty;
    }

    /// <summary>
    /// type is assigned on every path: SrcData's type with true, or Blank with false when SrcData
    /// tests false.
    /// </summary>
    public bool GetSrcDataType(out ContextObjectsTypes type)
    {
        if (SrcData)
        {
            type = SrcData.Type;
            return true;
        }
        type = ContextObjectsTypes.Blank;
        return false;
    }

    public bool GetDestDataType(out ContextObjectsTypes type)
    {
        if (DestData)
        {
            type = DestData.Type;
            return true;
        }
        type = ContextObjectsTypes.Blank;
        return false;
    }

    /// <summary>
    /// Logs an error naming the source object when the component is absent, so callers can simply
    /// bail out on false.
    /// </summary>
    protected bool TryFetchRefVerbose<T>(ContextObjectData source, out T variable)
    {
        variable = source.GetComponent<T>();
        if (variable == null)
        {
            Debug.LogError("Failed to fetch component of type T on " + source.name);
            return false;
        }
        return true;
    }
}
