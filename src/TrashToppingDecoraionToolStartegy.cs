using Baking;

using LanleTix;

/// <summary>
/// Context strategy that moves the current movable to the trash spawn point if the topping decoration tool's loose product ID is -1,
/// otherwise it clears the decoration tool.
/// </summary>
public class TrashToppingDecoraionToolStartegy : BaseContextStrategy
{
    [ShowWhen(nameof(IsCS), null)]
    private float Context_Duration { get; set; }

    private TrashSpawnPoint TrashSpawnPoint { get; set; }
    private ToppingDecorationTool ToppingDecorationTool { get; set; }


    /// <summary>
    /// Initializes the strategy.
    /// Moves the current movable to the trash spawn point if the decoration tool's loose product ID is -1,
    /// otherwise clears the decoration tool.
    /// </summary>
    /// <param name="srcData">Source of the context. Contain the data of the context object used with this strategy.</param>
    /// <param name="destData">Destination of the context. Contain the data of the context object used with this strategy.</param>
    /// <param name="strategy">Strategy that was used to execute it.</param>
    /// <param name="callback">Action to execute after the strategy complete the execution.</param>
    /// <returns>Complete strategy object that execute the script.</returns>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        // Read before the null checks so the clear duration is set however the branch goes.
        Context_Duration = GetFloatPropertyValue(strategy, nameof(Context_Duration));

        TrashSpawnPoint = srcData.GetComponent<TrashSpawnPoint>();
        ToppingDecorationTool = destData.GetComponent<ToppingDecorationTool>();

        if ((TrashSpawnPoint == null) || (ToppingDecorationTool == null))
        {
            callback?.Invoke();
            ContextStrategyController.Me.ReturnToDefaultStrategy();
            return this;
        }

        // An ID of -1 marks a tool with no loose product, so the tool itself is trashed; any other
        // ID clears its content over Context_Duration.
        if(ToppingDecorationTool.LooseProductID != -1)
        {
            ToppingDecorationTool.ClearContent(Context_Duration);
        }
        else ActionsManager.Me.Move(Player.Me.ActiveMovable, TrashSpawnPoint);

        Strategy.Complete();
        ContextStrategyController.Me.CloseCurrentContext(callback);
        return this;
    }
}
