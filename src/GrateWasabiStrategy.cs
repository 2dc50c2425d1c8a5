/*
 * Runs the wasabi grating minigame. Strategy properties set the handle speed, and the grating GUI
 * opens for the grater's context controller. Each frame the movement axes are scaled and passed to
 * that controller. When progress reaches 1, the strategy completes and closes the context.
 * OnComplete then records the grated amount, or clears it if grating stopped early, and closes the
 * GUI.
 */
using CS.GUI;
using Sushi;
using UnityEngine;
using LanleTix;

public class GrateWasabiStrategy : BaseContextStrategy
{
    public const float FULL_PROGRESS = 1f;

    const string GRATE_VERTICAL_LOC_ID = "grate_vertical";
    const string GRATE_HORIZONTAL_LOC_ID = "grate_horizontal";

    public float Context_HandleMoveSpeed { get; set; }
    public float Context_ProgressMultiplier { get; set; }
    
    WasabiGrater wasabiGrater;

    public override BaseContextStrategy ExecuteContext(
        ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);
        
        GetStrategyProps(strategy);
        SetupContext(destData);
        Initialize(false);
        
        return this;
    }

    void GetStrategyProps(ContextStrategies strategy)
    {
        Context_HandleMoveSpeed = GetFloatPropertyValue(strategy, "Context_HandleMoveSpeed");
        Context_ProgressMultiplier = GetFloatPropertyValue(strategy, "Context_ProgressMultiplier");
    }

    void SetupContext(ContextObjectData destData)
    {
        wasabiGrater = destData.GetComponent<WasabiGrater>();

        GUIKitchen.Me.sushi.SushiGrating.Initialize(wasabiGrater.ContextController);
        GUIKitchen.Me.sushi.SushiGrating.OpenWindow();
    }

    protected override void Update()
    {
        base.Update();

        ProcessInput();
        CompleteIfDone();
    }

    void ProcessInput()
    {
        float horizontalAxis = Game.Input.MoveHorizontal.GetAxis(
            true, GRATE_HORIZONTAL_LOC_ID);

        float verticalAxis = Game.Input.MoveVertical.GetAxis(
            true, GRATE_VERTICAL_LOC_ID);

        // Scaling by deltaTime makes the handle speed per second. With speed 2 at 50 fps, each
        // unit of axis input becomes 0.04 per frame.
        float speedCorrection = Time.deltaTime * Context_HandleMoveSpeed;
        Vector2 combinedInput = new Vector2(horizontalAxis, verticalAxis) * speedCorrection;

        wasabiGrater.ContextController.ProcessMinigameInput(combinedInput);
    }

    void CompleteIfDone()
    {
        if (wasabiGrater.ContextController.CurrentProgress01 >= FULL_PROGRESS)
        {
            Strategy.Complete();
            Singleton<ContextStrategyController>.Me.CloseCurrentContext();
        }
    }

    protected override void OnComplete()
    {
        base.OnComplete();
        // The outcome depends on progress, not on how completion was reached, so any completion
        // below 1 counts as cancelled.
        if (wasabiGrater.ContextController.CurrentProgress01 >= FULL_PROGRESS)
        {
            HandleGratingCompleted();
        }
        else
        {
            HandleGratingCancelled();
        }

        GUIKitchen.Me.sushi.SushiGrating.Deinitialize();
        GUIKitchen.Me.sushi.SushiGrating.HideWindow();
    }
    
    void HandleGratingCompleted()
    {
        wasabiGrater.ContainsGratedWasabi = true;
        // The grater is credited with the full quantity of the source product part.
        wasabiGrater.AmountToReceiveForGrating = SrcData.GetComponent<ProductPart>().Quantity;
    }

    void HandleGratingCancelled()
    {
        wasabiGrater.ContainsGratedWasabi = false;
        wasabiGrater.AmountToReceiveForGrating = 0;
    }
}
