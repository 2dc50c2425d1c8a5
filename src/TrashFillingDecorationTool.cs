using Baking;

using LanleTix;

/// <summary>
/// Context strategy that moves the current movable to the trash spawn point, if the filling decoration tool is not empty,
/// it instead empties its contents. Then completes the strategy and closes the current context.
/// </summary>
public class TrashFillingDecorationTool : BaseContextStrategy
{
    private TrashSpawnPoint TrashSpawnPoint { get; set; }
    private FillingDecorationTool FillingDecorationTool { get; set; }


    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        TrashSpawnPoint = srcData.GetComponent<TrashSpawnPoint>();
        FillingDecorationTool = destData.GetComponent<FillingDecorationTool>();

        // Both components are required; if either is missing the callback still fires and the
        // controller falls back to the default strategy, without completing this one.
        if ((TrashSpawnPoint == null) || (FillingDecorationTool == null))
        {
            callback?.Invoke();
            ContextStrategyController.Me.ReturnToDefaultStrategy();
            return this;
        }

        // An empty tool is itself thrown away; a filled one only loses its contents and stays in
        // the player's hand.
        if (FillingDecorationTool.IsEmpty) ActionsManager.Me.Move(Player.Me.ActiveMovable, TrashSpawnPoint);
        else FillingDecorationTool.EmptyContent();

        Strategy.Complete();
        ContextStrategyController.Me.CloseCurrentContext(callback);
        return this;
    }
}
