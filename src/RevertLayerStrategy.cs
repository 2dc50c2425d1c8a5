using System;

/// <summary>
/// Class to support reverting the layers of context objects
/// </summary>
public class RevertLayerStrategy : BaseContextStrategy
{
    public float Context_RevertSource { get; set; }
    public float Context_RevertDestination { get; set; }

    /// <summary>
    /// Method to execute the instance
    /// </summary>
    /// <param name="srcData">ContextObjectData</param>
    /// <param name="destData">ContextObjectData</param>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        //Set properties according to ProferyData
        Context_RevertSource        = GetFloatPropertyValue(strategy, "Context_RevertSource");
        Context_RevertDestination   = GetFloatPropertyValue(strategy, "Context_RevertDestination");

        callback?.Invoke();
        IsInitialized = true;

        // A value of 1 means revert; the float is truncated, so 1.5 also counts.
        if ((int) Context_RevertSource == 1)
        {
            // The null check covers only the data; a missing MovableBackup throws.
            srcData?.GetComponent<MovableBackup>().RevertLayer();
        }

        if ((int)Context_RevertDestination == 1)
        {
            destData?.GetComponent<MovableBackup>().RevertLayer();
        }

        strategy.Complete();
        return this;
    }
}
